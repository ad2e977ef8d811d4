// Stand-in for Android.Opengl.GLSurfaceView (its renderer interface and debug flags; the code brings its
// own view and GL thread), GLUtils (texture upload from a Bitmap) and GLDebugHelper (GL call logging).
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
		// Gives the texture bound to target the bitmap's image (its size and SourceName; no pixels are kept).
		public static void TexImage2D(int target, int level, Android.Graphics.Bitmap bitmap, int border)
		{
			if (bitmap.IsRecycled)
				throw new Java.Lang.IllegalArgumentException("bitmap is recycled");
			OpenTK.Graphics.ES11.GL.TexImage2D(level, bitmap.SourceName, bitmap.Width, bitmap.Height);
		}
	}

	public static class GLDebugHelper
	{
		public const int ConfigCheckGlError = 1;

		// With a log, every call is written to it before it runs. The stand-in GL raises no errors, so
		// ConfigCheckGlError finds none.
		public static IGL Wrap(IGL gl, int configFlags, Java.IO.Writer log)
		{
			return log == null ? gl : new LoggingGL10((IGL10)gl, log);
		}

		class LoggingGL10 : Java.Lang.Object, IGL10
		{
			readonly IGL10 mGL;
			readonly Java.IO.Writer mLog;

			public LoggingGL10(IGL10 gl, Java.IO.Writer log)
			{
				mGL = gl;
				mLog = log;
			}

			void Log(string call)
			{
				char[] line = (call + "\n").ToCharArray();
				mLog.Write(line, 0, line.Length);
			}

			public void GlBindTexture(int target, int texture)
			{
				Log("glBindTexture(" + target + ", " + texture + ");");
				mGL.GlBindTexture(target, texture);
			}

			public void GlDrawElements(int mode, int count, int type, Java.Nio.Buffer indices)
			{
				Log("glDrawElements(" + mode + ", " + count + ", " + type + ", " + indices + ");");
				mGL.GlDrawElements(mode, count, type, indices);
			}
		}
	}
}
