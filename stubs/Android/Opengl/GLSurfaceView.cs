// Stand-in for Android.Opengl.GLSurfaceView (its renderer interface and debug flags; the code brings its
// own view and GL thread), GLUtils (texture upload from a Bitmap) and GLDebugHelper (which wraps nothing).
// The GL behind them is the GL stand-in (OpenTK.Graphics.ES11.GLStandIn).
using Javax.Microedition.Khronos.Egl;
using Javax.Microedition.Khronos.Opengles;

namespace Android.Opengl
{
	public class GLSurfaceView
	{
		public const int DebugCheckGlError = 1;
		public const int DebugLogGlCalls = 2;

		public interface IRenderer
		{
			void OnDrawFrame(IGL10 gl);
			void OnSurfaceChanged(IGL10 gl, int width, int height);
			void OnSurfaceCreated(IGL10 gl, EGLConfig config);
		}
	}

	public static class GLUtils
	{
		// Gives the texture bound to target the bitmap's image (its SourceName; no pixels are kept).
		public static void TexImage2D(int target, int level, Android.Graphics.Bitmap bitmap, int border)
		{
			if (bitmap.IsRecycled)
				throw new Java.Lang.IllegalArgumentException("bitmap is recycled");
			OpenTK.Graphics.ES11.GL.TexImage2D(level, bitmap.SourceName);
		}
	}

	public static class GLDebugHelper
	{
		public const int ConfigCheckGlError = 1;

		// Only debug flags call it, and the code sets none: the GL is handed back unwrapped.
		public static IGL Wrap(IGL gl, int configFlags, Java.IO.Writer log)
		{
			return gl;
		}
	}
}
