// Stand-in for Android.Opengl.GLES10 and GLES11 (Android's static OpenGL ES 1.0/1.1 bindings): the calls and
// constants the code uses, forwarded to the GL stand-in (OpenTK.Graphics.ES11.GL/GLStandIn); the calls whose
// state the frame count does not read do nothing.
using OpenTK.Graphics.ES11;

namespace Android.Opengl
{
	public class GLES10
	{
		public const int GlOne = 1;
		public const int GlTriangleStrip = 0x0005;
		public const int GlLequal = 0x0203;
		public const int GlSrcAlpha = 0x0302;
		public const int GlColorMaterial = 0x0B57;
		public const int GlDepthTest = 0x0B71;
		public const int GlBlend = 0x0BE2;
		public const int GlTexture2d = 0x0DE1;
		public const int GlUnsignedShort = 0x1403;
		public const int GlFloat = 0x1406;
		public const int GlModelview = 0x1700;
		public const int GlProjection = 0x1701;
		public const int GlTexture = 0x1702;
		public const int GlModulate = 0x2100;
		public const int GlTextureEnvMode = 0x2200;
		public const int GlTextureEnv = 0x2300;
		public const int GlLinear = 0x2601;
		public const int GlTextureMagFilter = 0x2800;
		public const int GlTextureMinFilter = 0x2801;
		public const int GlTextureWrapS = 0x2802;
		public const int GlTextureWrapT = 0x2803;
		public const int GlRepeat = 0x2901;
		public const int GlVertexArray = 0x8074;
		public const int GlTextureCoordArray = 0x8078;
		public const int GlClampToEdge = 0x812F;
		public const int GlTexture0 = 0x84C0;

		protected GLES10() { }

		public static void GlMatrixMode(int mode) { }

		public static void GlLoadIdentity() { }

		public static void GlTranslatef(float x, float y, float z) { }

		public static void GlScalef(float x, float y, float z) { }

		public static void GlColor4f(float red, float green, float blue, float alpha) { }

		public static void GlClearDepthf(float depth) { }

		public static void GlDepthFunc(int func) { }

		public static void GlEnable(int cap) { GL.Enable((All)cap); }

		public static void GlDisable(int cap) { GL.Disable((All)cap); }

		public static void GlEnableClientState(int array) { }

		public static void GlDisableClientState(int array) { }

		public static void GlViewport(int x, int y, int width, int height) { }

		public static void GlBlendFunc(int sfactor, int dfactor) { }

		public static void GlActiveTexture(int texture) { }

		public static void GlBindTexture(int target, int texture) { GL.BindTexture((All)target, texture); }

		public static void GlGenTextures(int n, int[] textures, int offset) { Names(GL.GenTextures, n, textures, offset); }

		public static void GlDeleteTextures(int n, int[] textures, int offset) { Names(GL.DeleteTextures, n, textures, offset); }

		public static void GlTexParameterf(int target, int pname, float param) { }

		public static void GlTexEnvf(int target, int pname, float param) { }

		public static void GlVertexPointer(int size, int type, int stride, Java.Nio.Buffer pointer) { }

		public static void GlTexCoordPointer(int size, int type, int stride, Java.Nio.Buffer pointer) { }

		// Calls the OpenTK form on the n names that start at offset.
		internal static void Names(System.Action<int, int[]> call, int n, int[] array, int offset)
		{
			int[] names = new int[n];
			System.Array.Copy(array, offset, names, 0, n);
			call(n, names);
			System.Array.Copy(names, 0, array, offset, n);
		}
	}

	public class GLES11 : GLES10
	{
		public const int GlArrayBuffer = 0x8892;
		public const int GlElementArrayBuffer = 0x8893;
		public const int GlStaticDraw = 0x88E4;

		protected GLES11() { }

		/// <summary>
		/// Binds nothing here. On Android, GLES11 makes the buffer current, so the later
		/// GlBufferData and offset pointer calls act on it.
		/// </summary>
		public static void GlBindBuffer(int target, int buffer) { }

		public static void GlGenBuffers(int n, int[] buffers, int offset) { Names(GL.GenBuffers, n, buffers, offset); }

		public static void GlDeleteBuffers(int n, int[] buffers, int offset) { }

		/// <summary>
		/// Copies nothing here. On Android it copies size bytes of data into the bound buffer.
		/// </summary>
		public static void GlBufferData(int target, int size, Java.Nio.Buffer data, int usage) { }

		public static void GlVertexPointer(int size, int type, int stride, int offset) { }

		public static void GlTexCoordPointer(int size, int type, int stride, int offset) { }

		public static void GlDrawElements(int mode, int count, int type, int offset) { GL.DrawElements((All)mode, count, (All)type, (System.IntPtr)offset); }
	}
}
