// Stand-in for OpenTK.Graphics.ES11.GL (OpenTK's OpenGL ES 1.1 binding): the calls the renderer makes. No GPU:
// each call keeps its state in GLStandIn, and DrawElements counts what is drawn; nothing is rasterised.
using System;
using System.Runtime.InteropServices;
using S = OpenTK.Graphics.ES11.GLStandIn;

namespace OpenTK.Graphics.ES11
{
	public static class GL
	{
		public static void Enable(All cap) { S.Enabled.Add(cap); }

		public static void Disable(All cap) { S.Enabled.Remove(cap); }

		public static void EnableClientState(All array) { S.ClientStates.Add(array); }

		public static void DisableClientState(All array) { S.ClientStates.Remove(array); }

		public static void MatrixMode(All mode) { S.MatrixMode = mode; }

		public static void LoadIdentity()
		{
			float[] m = S.CurrentMatrix;
			for (int i = 0; i < 16; i++)
				m[i] = i % 5 == 0 ? 1 : 0;
		}

		public static void LoadMatrix(float[] m) { Array.Copy(m, S.CurrentMatrix, 16); }

		public static void ShadeModel(All mode) { S.ShadeModel = mode; }

		public static void BlendFunc(All sfactor, All dfactor)
		{
			S.BlendSource = sfactor;
			S.BlendDestination = dfactor;
		}

		public static void Scissor(int x, int y, int width, int height) { S.Scissor = new[] { x, y, width, height }; }

		public static void Viewport(int x, int y, int width, int height) { S.Viewport = new[] { x, y, width, height }; }

		public static void ClearColor(float red, float green, float blue, float alpha) { S.ClearColor = new[] { red, green, blue, alpha }; }

		// Clearing draws nothing that is counted.
		public static void Clear(uint mask) { }

		public static void Flush() { }

		public static void GenTextures(int n, int[] textures)
		{
			for (int i = 0; i < n; i++)
			{
				textures[i] = S.NextTexture++;
				S.TextureObjects[textures[i]] = new S.Texture();
			}
		}

		public static void DeleteTextures(int n, int[] textures)
		{
			for (int i = 0; i < n; i++)
			{
				S.TextureObjects.Remove(textures[i]);
				if (S.BoundTexture == textures[i])
					S.BoundTexture = 0;
			}
		}

		public static void BindTexture(All target, int texture)
		{
			if (texture != 0 && !S.TextureObjects.ContainsKey(texture))
				S.TextureObjects[texture] = new S.Texture();
			S.BoundTexture = texture;
			S.CountBind();
		}

		public static void TexParameter(All target, All pname, int param)
		{
			S.Texture tex;
			if (S.TextureObjects.TryGetValue(S.BoundTexture, out tex))
				tex.Parameters[pname] = param;
		}

		public static void TexEnv(All target, All pname, int param) { S.TexEnvironment[pname] = param; }

		public static void ActiveTexture(All texture) { S.ActiveTexture = texture; }

		public static void GenBuffers(int n, int[] buffers)
		{
			for (int i = 0; i < n; i++)
			{
				buffers[i] = S.NextBuffer++;
				S.BufferObjects[buffers[i]] = new byte[0];
			}
		}

		public static void DeleteBuffers(int n, int[] buffers)
		{
			for (int i = 0; i < n; i++)
			{
				S.BufferObjects.Remove(buffers[i]);
				if (S.ArrayBuffer == buffers[i])
					S.ArrayBuffer = 0;
				if (S.ElementArrayBuffer == buffers[i])
					S.ElementArrayBuffer = 0;
			}
		}

		public static void BindBuffer(All target, int buffer)
		{
			if (buffer != 0 && !S.BufferObjects.ContainsKey(buffer))
				S.BufferObjects[buffer] = new byte[0];
			if (target == All.ElementArrayBuffer)
				S.ElementArrayBuffer = buffer;
			else
				S.ArrayBuffer = buffer;
		}

		// Copies size bytes from data (if any) into the buffer bound to target.
		public static void BufferData(All target, IntPtr size, IntPtr data, All usage)
		{
			int id = target == All.ElementArrayBuffer ? S.ElementArrayBuffer : S.ArrayBuffer;
			if (id == 0)
				return;
			byte[] bytes = new byte[(int)size];
			if (data != IntPtr.Zero)
				Marshal.Copy(data, bytes, 0, bytes.Length);
			S.BufferObjects[id] = bytes;
		}

		// Copies size bytes from data into the bound buffer at offset; a range outside the buffer changes nothing.
		public static void BufferSubData(All target, IntPtr offset, IntPtr size, IntPtr data)
		{
			byte[] bytes;
			int id = target == All.ElementArrayBuffer ? S.ElementArrayBuffer : S.ArrayBuffer;
			if (S.BufferObjects.TryGetValue(id, out bytes) && (long)offset + (long)size <= bytes.Length)
				Marshal.Copy(data, bytes, (int)offset, (int)size);
		}

		public static void VertexPointer(int size, All type, int stride, IntPtr pointer) { S.VertexPointer = MakePointer(size, type, stride, pointer); }

		public static void TexCoordPointer(int size, All type, int stride, IntPtr pointer) { S.TexCoordPointer = MakePointer(size, type, stride, pointer); }

		public static void ColorPointer(int size, All type, int stride, IntPtr pointer) { S.ColorPointer = MakePointer(size, type, stride, pointer); }

		// Draws count indices, from the bound element buffer at offset indices (or from client memory).
		public static void DrawElements(All mode, int count, All type, IntPtr indices) { S.CountDraw(mode, count); }

		// The GLES10-only calls below keep their state in the same place.
		internal static S.Pointer MakePointer(int size, All type, int stride, IntPtr pointer)
		{
			return new S.Pointer { Size = size, Type = (int)type, Stride = stride, Buffer = S.ArrayBuffer, Offset = pointer };
		}

		// Multiplies the current matrix by a translation (column-major, as GL keeps it).
		internal static void Translate(float x, float y, float z)
		{
			float[] m = S.CurrentMatrix;
			for (int i = 0; i < 4; i++)
				m[12 + i] += m[i] * x + m[4 + i] * y + m[8 + i] * z;
		}

		internal static void Scale(float x, float y, float z)
		{
			float[] m = S.CurrentMatrix;
			for (int i = 0; i < 4; i++)
			{
				m[i] *= x;
				m[4 + i] *= y;
				m[8 + i] *= z;
			}
		}

		internal static void Color4(float red, float green, float blue, float alpha) { S.Color = new[] { red, green, blue, alpha }; }

		internal static void ClearDepth(float depth) { S.ClearDepth = depth; }

		internal static void DepthFunc(All func) { S.DepthFunction = func; }

		// GLUtils.TexImage2D: the bound texture now holds this image (level 0).
		internal static void TexImage2D(int level, string name, int width, int height)
		{
			S.Texture tex;
			if (level == 0 && S.TextureObjects.TryGetValue(S.BoundTexture, out tex))
			{
				tex.Image = name;
				tex.Width = width;
				tex.Height = height;
			}
		}
	}
}
