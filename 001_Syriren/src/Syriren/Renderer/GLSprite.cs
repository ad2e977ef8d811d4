using Android.Opengl;
using Java.Nio;
using Javax.Microedition.Khronos.Opengles;

namespace Syriren.Renderer
{
	internal class GLSprite
	{
		private FloatBuffer _vertexBuffer;

		private FloatBuffer _texCoordBuffer;

		private ShortBuffer _indexBuffer;

		private int mVertBufferIndex;

		private int mIndexBufferIndex;

		private int mTextureCoordBufferIndex;

		public int mTextureID = -1;

		private static int _nrOfVertices = 4;

		public GLSprite(IGL10 gl)
		{
			init(gl);
		}

		private ByteBuffer allocDirect(int iBytes)
		{
			ByteBuffer byteBuffer = ByteBuffer.AllocateDirect(iBytes);
			byteBuffer.Order(ByteOrder.NativeOrder());
			return byteBuffer;
		}

		private void init(IGL10 gl)
		{
			_vertexBuffer = allocDirect(_nrOfVertices * 3 * 4).AsFloatBuffer();
			_texCoordBuffer = allocDirect(_nrOfVertices * 2 * 4).AsFloatBuffer();
			_indexBuffer = allocDirect(_nrOfVertices * 2).AsShortBuffer();
			float num = 0f;
			float num2 = 1f;
			float[] src = new float[]
			{
				num,
				num,
				num,
				num2,
				num,
				num,
				num,
				num2,
				num,
				num2,
				num2,
				num
			};
			float[] src2 = new float[]
			{
				0f,
				1f,
				1f,
				1f,
				0f,
				0f,
				1f,
				0f
			};
			short[] src3 = new short[]
			{
				0,
				1,
				2,
				3
			};
			_vertexBuffer.Put(src);
			_texCoordBuffer.Put(src2);
			_indexBuffer.Put(src3);
			_vertexBuffer.Position(0);
			_indexBuffer.Position(0);
			_texCoordBuffer.Position(0);
			generateHardwareBuffers(gl);
		}

		public void draw(IGL10 gl, int iTextureID)
		{
			gl.GlBindTexture(3553, iTextureID);
			gl.GlDrawElements(5, _nrOfVertices, 5123, _indexBuffer);
		}

		public void draw()
		{
			GLES11.GlDrawElements(5, _nrOfVertices, 5123, 0);
		}

		public void SetStates()
		{
			GLES10.GlEnable(3553);
			GLES10.GlEnable(2903);
			GLES10.GlActiveTexture(33984);
			GLES10.GlTexEnvf(8960, 8704, 8448f);
			GLES10.GlEnableClientState(32884);
			GLES10.GlEnableClientState(32888);
			GLES10.GlVertexPointer(3, 5126, 0, _vertexBuffer);
			GLES10.GlTexCoordPointer(2, 5126, 0, _texCoordBuffer);
			GLES11.GlBindBuffer(34962, mVertBufferIndex);
			GLES11.GlVertexPointer(3, 5126, 0, 0);
			GLES11.GlBindBuffer(34962, mTextureCoordBufferIndex);
			GLES11.GlTexCoordPointer(2, 5126, 0, 0);
			GLES11.GlBindBuffer(34963, mIndexBufferIndex);
		}

		public void UnsetStates()
		{
			GLES11.GlBindBuffer(34962, 0);
			GLES11.GlBindBuffer(34963, 0);
			GLES10.GlDisableClientState(32888);
			GLES10.GlDisableClientState(32884);
			GLES10.GlDisable(2903);
			GLES10.GlDisable(3553);
		}

		public void forgetHardwareBuffers()
		{
			mVertBufferIndex = 0;
			mIndexBufferIndex = 0;
			mTextureCoordBufferIndex = 0;
		}

		public void freeHardwareBuffers(IGL10 gl)
		{
			if (mVertBufferIndex != 0)
			{
				int[] array = new int[]
				{
					0
				};
				array[0] = mVertBufferIndex;
				GLES11.GlDeleteBuffers(1, array, 0);
				array[0] = mTextureCoordBufferIndex;
				GLES11.GlDeleteBuffers(1, array, 0);
				array[0] = mIndexBufferIndex;
				GLES11.GlDeleteBuffers(1, array, 0);
				forgetHardwareBuffers();
			}
		}

		public void generateHardwareBuffers(IGL10 gl)
		{
			if (mVertBufferIndex == 0)
			{
				int[] array = new int[1];
				GLES11.GlGenBuffers(1, array, 0);
				mVertBufferIndex = array[0];
				GLES11.GlBindBuffer(34962, mVertBufferIndex);
				int size = _vertexBuffer.Capacity() * 4;
				GLES11.GlBufferData(34962, size, _vertexBuffer, 35044);
				GLES11.GlGenBuffers(1, array, 0);
				mTextureCoordBufferIndex = array[0];
				GLES11.GlBindBuffer(34962, mTextureCoordBufferIndex);
				int size2 = _texCoordBuffer.Capacity() * 4;
				GLES11.GlBufferData(34962, size2, _texCoordBuffer, 35044);
				GLES11.GlBindBuffer(34962, 0);
				GLES11.GlGenBuffers(1, array, 0);
				mIndexBufferIndex = array[0];
				GLES11.GlBindBuffer(34963, mIndexBufferIndex);
				int size3 = _indexBuffer.Capacity() * 2;
				GLES11.GlBufferData(34963, size3, _indexBuffer, 35044);
				GLES11.GlBindBuffer(34963, 0);
			}
		}
	}
}
