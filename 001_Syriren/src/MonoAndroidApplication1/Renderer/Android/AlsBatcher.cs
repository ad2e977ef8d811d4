/*
 * Batches textured, tinted 2D sprites for OpenGL ES 1.1 fixed-function drawing. AddSprite maps a
 * unit quad through a position matrix and a texture matrix into a managed vertex array. Draw,
 * through Flush or End, copies those vertices into native memory, uploads them to a vertex buffer
 * object and draws every sprite with one indexed triangle call. The index buffer it draws from is
 * built once in the constructor. Begin resets the counts and sets GL state, and UnsetStates
 * restores it. A static field records which batcher last bound its buffers, so several batchers
 * can share one context.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using OpenTK.Graphics.ES11;

using Java.Nio;
using System.Security;
using Syriren;

namespace MonoAndroidApplication1.Renderer.Android
{
    internal class AlsBatcher
	{
		private const int VertexElementCount = 5;
		/// <summary>
		/// A vertex is two position floats, two UV floats and one packed colour uint, so size and
		/// stride are both 20 bytes.
		/// </summary>
		private const int VertexSize = VertexElementCount * sizeof(float); //20
		private const int VertexElementStride = sizeof(float) * VertexElementCount; //20
		private const int VertexPosOffset = 0;
		private const int VertexPosCount = 2;
		private const int VertexPosSize = VertexPosCount * sizeof(float); //8
		private const int VertexTexOffset = VertexPosOffset + VertexPosSize; //8
		private const int VertexTexCount = 2;
		private const int VertexTexSize = VertexTexCount * sizeof(float); //8
		/// <summary>
		/// Colour starts at byte 16, after 8 bytes of position and 8 of UV. These offsets must
		/// match the field order of Vertex, because FastCopy copies the struct bytes unchanged.
		/// </summary>
		private const int VertexColourOffset = VertexTexOffset + VertexTexSize; //16
		private const int VertexColourCount = 4;
		private const int VertexColourSize = 2;

		private static int _nrOfIndicesPerSprite = 6;
		private static int _nrOfVerticesPerSprite = 4;
		/// <summary>
		/// Capacity is fixed at 1000 sprites, which is 4000 vertices and 6000 indices, so every
		/// index fits below the 32767 limit of a short.
		/// </summary>
		private static int mNumSprites = 1000;

		/// <summary>
		/// Shared by all instances. GenerateHardwareBuffers uses it to rebind buffers and re-upload
		/// indices only when a different batcher draws.
		/// </summary>
		private static AlsBatcher _lastSetBatcher;
        private Java.Nio.ShortBuffer _indexBuffer;
        private Java.Nio.ByteBuffer _newvertBuffer;
        public int mTextureID = -1;
		
		private Vertex[] _Verts = new Vertex[mNumSprites * _nrOfVerticesPerSprite];

		private short[] _Indices = new short[mNumSprites * _nrOfIndicesPerSprite];
		private int mVertBufferId;
		private int mIndexBufferId;
		private Vector2[] vquad2d;
		private Vector2[] vtexturequad2d;
		/// <summary>
		/// _iVerts is always four times _iSprsAdded. Both are reset only in Begin and Flush.
		/// </summary>
		private int _iVerts;
		private int _iSprsAdded;
		private bool _bHasBegun;

		/// Vertex (float + float) + colour (uint)
		private struct Vertex
		{
			public Vector2 vPos;
			public Vector2 vUV;
			public uint iColour;
		}

		public AlsBatcher ()
		{
			init ();
		}
		// ES1.1        
		public static unsafe void* CopyMemory(void* dest, void* src, ulong count)
		{
			System.Buffer.MemoryCopy(src, dest, count, count);
			return dest;
		}
		
		/// <summary>
		/// Pins the array and copies the raw bytes of count vertices to the start of the direct
		/// buffer's native memory, relying on Vertex being laid out as 20 sequential bytes.
		/// </summary>
		static unsafe void FastCopy(Vertex[] src, Java.Nio.ByteBuffer dst, int count)
		{
			fixed (void* p = src)
			{
				CopyMemory ((void*)dst.GetDirectBufferAddress (), p, (ulong)count * (ulong)sizeof(Vertex));
			}
		}
		
		private ByteBuffer allocDirect (int iBytes)
		{
			Java.Nio.ByteBuffer bb_Temp = ByteBuffer.AllocateDirect (iBytes);
			// Native order matters for _indexBuffer, whose Put writes shorts that GL reads back as
			// native unsigned shorts.
			bb_Temp.Order (ByteOrder.NativeOrder ());
			return bb_Temp;
		}

		private void init ()
		{
			_indexBuffer = allocDirect (mNumSprites * _nrOfIndicesPerSprite * 2).AsShortBuffer ();
			_newvertBuffer = allocDirect (mNumSprites * _nrOfVerticesPerSprite * VertexSize);

			int j = 0;
			// Each quad is two triangles sharing corners j and j+3, which are opposite corners
			// (0,0) and (1,1) in vquad2d. For example, sprite 0 gets 0,1,3 and 0,2,3, and sprite 1
			// gets 4,5,7 and 4,6,7.
			for (int i = 0; i < _Indices.Length; i += 6) {
				_Indices [i] = (short)(j);
				_Indices [i + 1] = (short)(j + 1);
				_Indices [i + 2] = (short)(j + 3);

				_Indices [i + 3] = (short)j;
				_Indices [i + 4] = (short)(j + 2);
				_Indices [i + 5] = (short)(j + 3);
				
				j += 4;
			}
			_indexBuffer.Put (_Indices);
			// Put moved the position to the end, so this rewinds the buffer to be readable from
			// index 0.
			_indexBuffer.Limit (_indexBuffer.Capacity ());
			_indexBuffer.Position (0);

			// VERTEX SET-UP
			vquad2d = new Vector2[]{
				new Microsoft.Xna.Framework.Vector2 (0, 0),
				new Microsoft.Xna.Framework.Vector2 (0, 1),
				new Microsoft.Xna.Framework.Vector2 (1, 0),
				new Microsoft.Xna.Framework.Vector2 (1, 1)};
			//
			vtexturequad2d = new Vector2[]{
				new Microsoft.Xna.Framework.Vector2 (0, 1),
				new Microsoft.Xna.Framework.Vector2 (0, 0),
				new Microsoft.Xna.Framework.Vector2 (1, 1),
				new Microsoft.Xna.Framework.Vector2 (1, 0)};
		}
		
		/// <summary>
		/// Must precede AddSprite. It restarts filling at vertex 0, sets the texture and
		/// client-array state and binds this batcher's buffers.
		/// </summary>
		public void Begin ()
		{
			_iVerts = 0;
			_iSprsAdded = 0;

			_bHasBegun = true;

			SetStates ();
		}
		
		public void End ()
		{
			Flush ();
			_bHasBegun = false;
		}
		
		public void Flush ()
		{
			Draw ();
			//
			_iVerts = 0;
			_iSprsAdded = 0;
		}
        public void EndBatchBuild()
		{
            _bHasBegun = false;
		}
        
		/// <summary>
		/// Applies the 2D affine part of an XNA row-vector matrix, ignoring Z. For example, a
		/// matrix that scales by 32 and translates by (100,50) takes corner (1,1) to (132,82).
		/// </summary>
		public static void Transform (ref Vector2 vOut, ref Vector2 vIn, ref Matrix xform)
		{
			vOut.X = vIn.X * xform.M11 + vIn.Y * xform.M21 + xform.M41;
			vOut.Y = vIn.X * xform.M12 + vIn.Y * xform.M22 + xform.M42;
		}

		/// <summary>
		/// Count of sprites added to the batch so far.
		/// </summary>
		/// <returns></returns>
		public int SpriteCount ()
		{
			return _iSprsAdded;
		}

		/// <summary>
		/// Add a sprite to the current batch.
		/// pos = position in world space.
		/// tex = UV in (texturespace?)
		/// </summary>
		public int AddSprite (ref Matrix pos, ref Matrix tex, ref Vector4 spriteColour)
		{
			// UVs come from vtexturequad2d, which flips V against vquad2d, so position corner
			// (0,0) samples texture (0,1).
			for (int i = 0; i < 4; i++) {
				Transform (ref _Verts [_iVerts].vPos, ref vquad2d [i], ref pos);
				Transform (ref _Verts [_iVerts].vUV, ref vtexturequad2d [i], ref tex);

				uint r = (uint)(spriteColour.X * 255.0f);
				uint g = (uint)(spriteColour.Y * 255.0f);
				uint b = (uint)(spriteColour.Z * 255.0f);
				uint a = (uint)(spriteColour.W * 255.0f);

				// Red goes in the lowest byte and alpha in the highest. On a little-endian device
				// the bytes then read R,G,B,A, as ColorPointer expects. For example, colour
				// (1,0.5,0,1) packs to 0xFF007FFF.
				_Verts [_iVerts].iColour = ((a) << 24) | ((b) << 16) | ((g) << 8) | (r);
				_iVerts++;
				
			}
			return ++_iSprsAdded;
		}
        
		public void Draw ()
		{
			if (_iSprsAdded > 0) {
                // Uploads vertices first, then draws six indices per sprite from offset 0 of the
                // bound index buffer; for example, 3 sprites draw 18 indices.
                GenerateHardwareBuffers ();
                // draw ENTIRE BATCH
                GL.DrawElements ((All)BeginMode.Triangles, _iSprsAdded * _nrOfIndicesPerSprite, (All)DrawElementsType.UnsignedShort, IntPtr.Zero);
			}
		}        
        
		/// <summary>
		/// Prepare for DrawRange calls instead of Draw.
		/// </summary>
		public void PrepareRanges ()
		{
			// Uploads the current vertices, because DrawRange uploads nothing itself.
			GenerateHardwareBuffers ();
		}
        
		/// <summary>
		/// Ranges-function variant of Draw.
		/// </summary>
		/// <param name="iSpriteStart">Index of sprite to begin at.</param>
		/// <param name="iCount">I count of sprites to draw starting from iSpriteStart.</param>
		public void DrawRange (int iSpriteStart, int iCount)
		{
			if (_iSprsAdded > 0) {
				// The last argument is a byte offset into the bound index buffer, at 12 bytes per
				// sprite, so iSpriteStart 10 starts 120 bytes in.
				GL.DrawElements (
                    (All)BeginMode.Triangles, 
                    iCount * _nrOfIndicesPerSprite, 
                    (All)DrawElementsType.UnsignedShort,
                    (IntPtr)(iSpriteStart * _nrOfIndicesPerSprite *2) 
                );
			}
		}


	    public void SetStates ()
		{	
            GL.Enable((All)EnableCap.Texture2D);
            
			GL.ActiveTexture ((All)TextureUnit.Texture0);
            // Modulate multiplies the texture colour by each vertex's packed colour, which is how
            // sprite tint and alpha reach the output.
            GL.TexEnv((All)TextureEnvTarget.TextureEnv, (All)TextureEnvParameter.TextureEnvMode, (int)TextureEnvMode.Modulate );

            GL.EnableClientState((All)EnableCap.VertexArray);
            GL.EnableClientState((All)EnableCap.TextureCoordArray);
            GL.EnableClientState((All)EnableCap.ColorArray);
            
            // Fixed function T L - like ALS - unlike MonogAme
            this.BindBuffers();
		}
        
        private void BindBuffers()
        {
            GL.BindBuffer((All)BufferTarget.ElementArrayBuffer, mIndexBufferId);
            GL.BindBuffer((All)BufferTarget.ArrayBuffer, mVertBufferId);
            
            // With a vertex buffer bound, these pointers are byte offsets into it rather than
            // client addresses.
            GL.VertexPointer(AlsBatcher.VertexPosCount, (All)ArrayType.Float, AlsBatcher.VertexSize, (System.IntPtr)0);
            GL.TexCoordPointer(AlsBatcher.VertexTexCount, (All)ArrayType.Float, AlsBatcher.VertexSize, (IntPtr)VertexTexOffset);
            GL.ColorPointer(AlsBatcher.VertexColourCount, (All)ColorPointerType.UnsignedByte, AlsBatcher.VertexSize, (IntPtr)VertexColourOffset);
        }
        
        public void UnsetStates ()
		{
            GL.BindBuffer((All)BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer((All)BufferTarget.ElementArrayBuffer, 0);
            
            GL.DisableClientState((All)EnableCap.TextureCoordArray);
            GL.DisableClientState((All)EnableCap.VertexArray);
            GL.DisableClientState((All)EnableCap.ColorArray);
            
			GL.Disable((All)EnableCap.ColorMaterial);
            GL.Disable((All)EnableCap.Texture2D);
        }

		public void forgetHardwareBuffers ()
		{
			// Zeroes the ids without calling DeleteBuffers, so the next GenerateHardwareBuffers
			// creates new buffers.
			mVertBufferId = 0;
			mIndexBufferId = 0;
		}

		public void freeHardwareBuffers ()
		{
			if (mVertBufferId != 0) {
				//
				int[] buffers = new int[1];
				buffers [0] = mVertBufferId;
				GL.DeleteBuffers (1, buffers);
				buffers [0] = mIndexBufferId;
				GL.DeleteBuffers (1, buffers);
				forgetHardwareBuffers ();
				// Clearing this makes the next batcher to draw rebind its own buffers.
				_lastSetBatcher = null;
			}
		}

		private void GenerateHardwareBuffers ()
		{
            // Only the filled vertices are copied; for example, 3 sprites are 12 vertices, or 240
            // bytes.
            FastCopy (_Verts, _newvertBuffer, _iVerts);
			// On the first draw it creates a vertex buffer sized for the full 80000-byte capacity
			// and a static index buffer, then points the vertex arrays at them.
			if (mVertBufferId == 0) {
				int[] buffers = new int[1];
				GL.GenBuffers (1, buffers);
				mVertBufferId = buffers [0];
				Syriren.Utils.Log ("Buffer generated = " + mVertBufferId);
				GL.BindBuffer((All)BufferTarget.ArrayBuffer, mVertBufferId);
                GL.BufferData((All)BufferTarget.ArrayBuffer, (IntPtr)(_newvertBuffer.Capacity()), _newvertBuffer.GetDirectBufferAddress(), OpenTK.Graphics.ES11.All.DynamicDraw );

				GL.GenBuffers (1, buffers);
				mIndexBufferId = buffers [0];
				GL.BindBuffer ((All)BufferTarget.ElementArrayBuffer, mIndexBufferId);
				// Capacity() of a ShortBuffer counts shorts, while BufferData takes bytes, so 6000
				// shorts become 12000 bytes.
				int n = _indexBuffer.Capacity () * 2;// Dunno why have to * 2. 'cos Short?
				GL.BufferData ((All)BufferTarget.ElementArrayBuffer, (IntPtr)n, _indexBuffer.GetDirectBufferAddress (), OpenTK.Graphics.ES11.All.StaticDraw );

                BindBuffers();
			}
			
			// If another batcher drew last, its buffers are still bound, so this one binds its own
			// and reloads its indices.
			if (_lastSetBatcher != this) {
				GL.BindBuffer ((All)BufferTarget.ArrayBuffer, mVertBufferId);
				GL.BindBuffer ((All)BufferTarget.ElementArrayBuffer, mIndexBufferId);

				int n = _indexBuffer.Capacity () * 2;// Dunno why have to * 2. 'cos Short?
                GL.BufferData((All)BufferTarget.ElementArrayBuffer, (IntPtr)n, _indexBuffer.GetDirectBufferAddress(), OpenTK.Graphics.ES11.All.StaticDraw );
				_lastSetBatcher = this;
			}
			
			
			// Replaces only the used front of the vertex buffer. Older data past _iVerts*20 bytes
			// is never indexed by the draw count.
			GL.BufferSubData ((All)BufferTarget.ArrayBuffer, (IntPtr)0, (IntPtr)(_iVerts * VertexSize), _newvertBuffer.GetDirectBufferAddress ());
        }
	}
}
