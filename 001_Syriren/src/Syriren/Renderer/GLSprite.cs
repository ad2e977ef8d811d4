/*
 * Draws one textured unit quad with OpenGL ES 1.x. The constructor fills direct buffers with four
 * corner positions, texture coordinates and strip indices, then uploads them into GPU buffer
 * objects. Callers bind state with SetStates, call the parameterless draw, then call UnsetStates;
 * the other draw overload binds the given texture and passes the client-side index buffer.
 * freeHardwareBuffers deletes the GPU buffers, and generateHardwareBuffers recreates them whenever
 * the vertex handle is zero.
 */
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

		/// <summary>
		/// Four corners drawn as a triangle strip give two triangles.
		/// </summary>
		private static int _nrOfVertices = 4;

		public GLSprite(IGL10 gl)
		{
			init(gl);
		}

		/// <summary>
		/// GL reads this memory directly, so it is allocated as a direct buffer in the device's
		/// native byte order.
		/// </summary>
		private ByteBuffer allocDirect(int iBytes)
		{
			ByteBuffer byteBuffer = ByteBuffer.AllocateDirect(iBytes);
			byteBuffer.Order(ByteOrder.NativeOrder());
			return byteBuffer;
		}

		private void init(IGL10 gl)
		{
			// Sizes in bytes: 4 vertices × 3 floats × 4 = 48, texture coordinates 4 × 2 × 4 = 32,
			// indices 4 shorts × 2 = 8.
			_vertexBuffer = allocDirect(_nrOfVertices * 3 * 4).AsFloatBuffer();
			_texCoordBuffer = allocDirect(_nrOfVertices * 2 * 4).AsFloatBuffer();
			_indexBuffer = allocDirect(_nrOfVertices * 2).AsShortBuffer();
			// Corners in strip order are (0,0), (1,0), (0,1), (1,1), so triangles 0-1-2 and 1-2-3
			// cover the unit square at z = 0.
			float[] vertices = new float[]
			{
				0f,
				0f,
				0f,
				1f,
				0f,
				0f,
				0f,
				1f,
				0f,
				1f,
				1f,
				0f
			};
			// v runs opposite to y: corners at y = 0 take v = 1, and corners at y = 1 take v = 0.
			float[] texCoords = new float[]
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
			short[] indices = new short[]
			{
				0,
				1,
				2,
				3
			};
			_vertexBuffer.Put(vertices);
			_texCoordBuffer.Put(texCoords);
			_indexBuffer.Put(indices);
			// Put advances each buffer's position; rewinding to 0 makes GL and GlBufferData read
			// from the first element.
			_vertexBuffer.Position(0);
			_indexBuffer.Position(0);
			_texCoordBuffer.Position(0);
			generateHardwareBuffers(gl);
		}

		public void draw(IGL10 gl, int iTextureID)
		{
			gl.GlBindTexture(GLES10.GlTexture2d, iTextureID);
			gl.GlDrawElements(GLES10.GlTriangleStrip, _nrOfVertices, GLES10.GlUnsignedShort, _indexBuffer);
		}

		public void draw()
		{
			// Offset 0 reads indices from the bound element array buffer, so SetStates must run
			// first and a texture must already be bound.
			GLES11.GlDrawElements(GLES10.GlTriangleStrip, _nrOfVertices, GLES10.GlUnsignedShort, 0);
		}

		public void SetStates()
		{
			GLES10.GlEnable(GLES10.GlTexture2d);
			GLES10.GlEnable(GLES10.GlColorMaterial);
			GLES10.GlActiveTexture(GLES10.GlTexture0);
			GLES10.GlTexEnvf(GLES10.GlTextureEnv, GLES10.GlTextureEnvMode, GLES10.GlModulate);
			GLES10.GlEnableClientState(GLES10.GlVertexArray);
			GLES10.GlEnableClientState(GLES10.GlTextureCoordArray);
			// The client-side pointers are replaced below once each buffer object is bound, after
			// which the last argument is a byte offset into that buffer.
			GLES10.GlVertexPointer(3, GLES10.GlFloat, 0, _vertexBuffer);
			GLES10.GlTexCoordPointer(2, GLES10.GlFloat, 0, _texCoordBuffer);
			GLES11.GlBindBuffer(GLES11.GlArrayBuffer, mVertBufferIndex);
			GLES11.GlVertexPointer(3, GLES10.GlFloat, 0, 0);
			GLES11.GlBindBuffer(GLES11.GlArrayBuffer, mTextureCoordBufferIndex);
			GLES11.GlTexCoordPointer(2, GLES10.GlFloat, 0, 0);
			GLES11.GlBindBuffer(GLES11.GlElementArrayBuffer, mIndexBufferIndex);
		}

		public void UnsetStates()
		{
			// Releasing the bound buffers makes later pointer calls refer to client memory again.
			GLES11.GlBindBuffer(GLES11.GlArrayBuffer, 0);
			GLES11.GlBindBuffer(GLES11.GlElementArrayBuffer, 0);
			GLES10.GlDisableClientState(GLES10.GlTextureCoordArray);
			GLES10.GlDisableClientState(GLES10.GlVertexArray);
			GLES10.GlDisable(GLES10.GlColorMaterial);
			GLES10.GlDisable(GLES10.GlTexture2d);
		}

		/// <summary>
		/// Zeroes the handles without deleting the GPU buffers, so the next generateHardwareBuffers
		/// call creates new ones.
		/// </summary>
		public void forgetHardwareBuffers()
		{
			mVertBufferIndex = 0;
			mIndexBufferIndex = 0;
			mTextureCoordBufferIndex = 0;
		}

		public void freeHardwareBuffers(IGL10 gl)
		{
			// The vertex handle stands for all three, since they are created and cleared together.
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
				GLES11.GlBindBuffer(GLES11.GlArrayBuffer, mVertBufferIndex);
				// Capacity counts elements, so it is scaled by 4 bytes per float here and by 2 per
				// short for the indices.
				GLES11.GlBufferData(GLES11.GlArrayBuffer, _vertexBuffer.Capacity() * 4, _vertexBuffer, GLES11.GlStaticDraw);
				GLES11.GlGenBuffers(1, array, 0);
				mTextureCoordBufferIndex = array[0];
				GLES11.GlBindBuffer(GLES11.GlArrayBuffer, mTextureCoordBufferIndex);
				GLES11.GlBufferData(GLES11.GlArrayBuffer, _texCoordBuffer.Capacity() * 4, _texCoordBuffer, GLES11.GlStaticDraw);
				GLES11.GlBindBuffer(GLES11.GlArrayBuffer, 0);
				GLES11.GlGenBuffers(1, array, 0);
				mIndexBufferIndex = array[0];
				GLES11.GlBindBuffer(GLES11.GlElementArrayBuffer, mIndexBufferIndex);
				GLES11.GlBufferData(GLES11.GlElementArrayBuffer, _indexBuffer.Capacity() * 2, _indexBuffer, GLES11.GlStaticDraw);
				GLES11.GlBindBuffer(GLES11.GlElementArrayBuffer, 0);
			}
		}
	}
}
