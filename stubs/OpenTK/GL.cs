// Stand-in for OpenTK.Graphics.ES11.GL (OpenTK's OpenGL ES 1.1 binding): the calls the renderer makes. No GPU:
// GL keeps in GLStandIn only what the frame count reads (enabled caps, texture names and their images, the
// bound texture), and DrawElements counts what is drawn; the other calls do nothing and nothing is rasterised.
using System;
using S = OpenTK.Graphics.ES11.GLStandIn;

namespace OpenTK.Graphics.ES11
{
	public static class GL
	{
		public static void Enable(All cap) { S.Enabled.Add(cap); }

		public static void Disable(All cap) { S.Enabled.Remove(cap); }

		public static void EnableClientState(All array) { }

		public static void DisableClientState(All array) { }

		public static void MatrixMode(All mode) { }

		public static void LoadIdentity() { }

		public static void LoadMatrix(float[] m) { }

		public static void ShadeModel(All mode) { }

		public static void BlendFunc(All sfactor, All dfactor) { }

		public static void Scissor(int x, int y, int width, int height) { }

		public static void Viewport(int x, int y, int width, int height) { }

		public static void ClearColor(float red, float green, float blue, float alpha) { }

		public static void Clear(uint mask) { }

		public static void Flush() { }

		public static void GenTextures(int n, int[] textures)
		{
			for (int i = 0; i < n; i++)
			{
				textures[i] = S.NextTexture++;
				S.TextureImages[textures[i]] = null;
			}
		}

		public static void DeleteTextures(int n, int[] textures)
		{
			for (int i = 0; i < n; i++)
				S.TextureImages.Remove(textures[i]);
		}

		public static void BindTexture(All target, int texture)
		{
			if (texture != 0 && !S.TextureImages.ContainsKey(texture))
				S.TextureImages[texture] = null;
			S.BoundTexture = texture;
			S.CountBind();
		}

		public static void TexParameter(All target, All pname, int param) { }

		public static void TexEnv(All target, All pname, int param) { }

		public static void ActiveTexture(All texture) { }

		// Buffer names only: nothing reads buffer contents.
		public static void GenBuffers(int n, int[] buffers)
		{
			for (int i = 0; i < n; i++)
				buffers[i] = S.NextBuffer++;
		}

		public static void DeleteBuffers(int n, int[] buffers) { }

		public static void BindBuffer(All target, int buffer) { }

		public static void BufferData(All target, IntPtr size, IntPtr data, All usage) { }

		public static void BufferSubData(All target, IntPtr offset, IntPtr size, IntPtr data) { }

		public static void VertexPointer(int size, All type, int stride, IntPtr pointer) { }

		public static void TexCoordPointer(int size, All type, int stride, IntPtr pointer) { }

		public static void ColorPointer(int size, All type, int stride, IntPtr pointer) { }

		public static void DrawElements(All mode, int count, All type, IntPtr indices) { S.CountDraw(mode, count); }

		// GLUtils.TexImage2D: the bound texture now holds this image (level 0).
		internal static void TexImage2D(int level, string name)
		{
			if (level == 0 && S.TextureImages.ContainsKey(S.BoundTexture))
				S.TextureImages[S.BoundTexture] = name;
		}
	}
}
