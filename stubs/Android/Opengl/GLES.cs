// Stand-in for Android.Opengl.GLES10 and GLES11 (Android's static OpenGL ES 1.0/1.1 bindings): the calls and
// constants the code uses, forwarded to the one state of the GL stand-in (OpenTK.Graphics.ES11.GL/GLStandIn).
using OpenTK.Graphics.ES11;

namespace Android.Opengl
{
	public class GLES10
	{
		public const int GlOne = 1;
		public const int GlLequal = 0x0203;
		public const int GlSrcAlpha = 0x0302;
		public const int GlDepthTest = 0x0B71;
		public const int GlBlend = 0x0BE2;
		public const int GlTexture2d = 0x0DE1;
		public const int GlModelview = 0x1700;
		public const int GlProjection = 0x1701;
		public const int GlTexture = 0x1702;
		public const int GlLinear = 0x2601;
		public const int GlTextureMagFilter = 0x2800;
		public const int GlTextureMinFilter = 0x2801;
		public const int GlTextureWrapS = 0x2802;
		public const int GlTextureWrapT = 0x2803;
		public const int GlRepeat = 0x2901;
		public const int GlClampToEdge = 0x812F;

		protected GLES10() { }

		public static void GlMatrixMode(int mode) { GL.MatrixMode((All)mode); }

		public static void GlLoadIdentity() { GL.LoadIdentity(); }

		public static void GlTranslatef(float x, float y, float z) { GL.Translate(x, y, z); }

		public static void GlScalef(float x, float y, float z) { GL.Scale(x, y, z); }

		public static void GlColor4f(float red, float green, float blue, float alpha) { GL.Color4(red, green, blue, alpha); }

		public static void GlClearDepthf(float depth) { GL.ClearDepth(depth); }

		public static void GlDepthFunc(int func) { GL.DepthFunc((All)func); }

		public static void GlEnable(int cap) { GL.Enable((All)cap); }

		public static void GlDisable(int cap) { GL.Disable((All)cap); }

		public static void GlEnableClientState(int array) { GL.EnableClientState((All)array); }

		public static void GlDisableClientState(int array) { GL.DisableClientState((All)array); }

		public static void GlViewport(int x, int y, int width, int height) { GL.Viewport(x, y, width, height); }

		public static void GlBlendFunc(int sfactor, int dfactor) { GL.BlendFunc((All)sfactor, (All)dfactor); }

		public static void GlActiveTexture(int texture) { GL.ActiveTexture((All)texture); }

		public static void GlBindTexture(int target, int texture) { GL.BindTexture((All)target, texture); }

		public static void GlGenTextures(int n, int[] textures, int offset) { Names(GL.GenTextures, n, textures, offset); }

		public static void GlDeleteTextures(int n, int[] textures, int offset) { Names(GL.DeleteTextures, n, textures, offset); }

		public static void GlTexParameterf(int target, int pname, float param) { GL.TexParameter((All)target, (All)pname, (int)param); }

		public static void GlTexEnvf(int target, int pname, float param) { GL.TexEnv((All)target, (All)pname, (int)param); }

		// Client-memory arrays: read from the buffer's position.
		public static void GlVertexPointer(int size, int type, int stride, Java.Nio.Buffer pointer) { GLStandIn.VertexPointer = ClientPointer(size, type, stride, pointer); }

		public static void GlTexCoordPointer(int size, int type, int stride, Java.Nio.Buffer pointer) { GLStandIn.TexCoordPointer = ClientPointer(size, type, stride, pointer); }

		static GLStandIn.Pointer ClientPointer(int size, int type, int stride, Java.Nio.Buffer pointer)
		{
			return new GLStandIn.Pointer { Size = size, Type = type, Stride = stride, Buffer = 0, Offset = pointer.PositionAddress() };
		}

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
		protected GLES11() { }

		public static void GlBindBuffer(int target, int buffer) { GL.BindBuffer((All)target, buffer); }

		public static void GlGenBuffers(int n, int[] buffers, int offset) { Names(GL.GenBuffers, n, buffers, offset); }

		public static void GlDeleteBuffers(int n, int[] buffers, int offset) { Names(GL.DeleteBuffers, n, buffers, offset); }

		// The data is read from the buffer's position.
		public static void GlBufferData(int target, int size, Java.Nio.Buffer data, int usage) { GL.BufferData((All)target, (System.IntPtr)size, data.PositionAddress(), (All)usage); }

		// Offsets into the bound buffer objects.
		public static void GlVertexPointer(int size, int type, int stride, int offset) { GL.VertexPointer(size, (All)type, stride, (System.IntPtr)offset); }

		public static void GlTexCoordPointer(int size, int type, int stride, int offset) { GL.TexCoordPointer(size, (All)type, stride, (System.IntPtr)offset); }

		public static void GlDrawElements(int mode, int count, int type, int offset) { GL.DrawElements((All)mode, count, (All)type, (System.IntPtr)offset); }
	}
}
