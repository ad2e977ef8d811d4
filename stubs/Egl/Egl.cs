// Stand-in for Javax.Microedition.Khronos.Egl (EGL 1.0 as Mono for Android binds it). There is no display
// or GPU: EGL hands out display, config, context and surface objects and checks that they are alive;
// EglSwapBuffers presents the frame the GL stand-in counted (one line on standard output).
using System.Collections.Generic;
using OpenTK.Graphics.ES11;

namespace Javax.Microedition.Khronos.Egl
{
	public interface IEGL : Android.Runtime.IJavaObject
	{
	}

	public interface IEGL10 : IEGL
	{
		EGLDisplay EglGetDisplay(Java.Lang.Object nativeDisplay);
		bool EglInitialize(EGLDisplay display, int[] majorMinor);
		bool EglChooseConfig(EGLDisplay display, int[] attribList, EGLConfig[] configs, int configSize, int[] numConfig);
		bool EglGetConfigAttrib(EGLDisplay display, EGLConfig config, int attribute, int[] value);
		EGLContext EglCreateContext(EGLDisplay display, EGLConfig config, EGLContext shareContext, int[] attribList);
		bool EglDestroyContext(EGLDisplay display, EGLContext context);
		EGLSurface EglCreateWindowSurface(EGLDisplay display, EGLConfig config, Java.Lang.Object nativeWindow, int[] attribList);
		bool EglDestroySurface(EGLDisplay display, EGLSurface surface);
		bool EglMakeCurrent(EGLDisplay display, EGLSurface draw, EGLSurface read, EGLContext context);
		bool EglSwapBuffers(EGLDisplay display, EGLSurface surface);
		int EglGetError();
		bool EglTerminate(EGLDisplay display);
	}

	public static class EGL10
	{
		public const int EglSuccess = 0x3000;
		public const int EglNotInitialized = 0x3001;
		public const int EglBadConfig = 0x3005;
		public const int EglBadContext = 0x3006;
		public const int EglBadDisplay = 0x3008;
		public const int EglBadSurface = 0x300D;
		public const int EglAlphaSize = 0x3021;
		public const int EglBlueSize = 0x3022;
		public const int EglGreenSize = 0x3023;
		public const int EglRedSize = 0x3024;
		public const int EglDepthSize = 0x3025;
		public const int EglStencilSize = 0x3026;
		public const int EglNone = 0x3038;

		public static readonly Java.Lang.Object EglDefaultDisplay = new Java.Lang.Object();
		public static readonly EGLDisplay EglNoDisplay = new EGLDisplay();
		public static readonly EGLContext EglNoContext = new EGLContext();
		public static readonly EGLSurface EglNoSurface = new EGLSurface();
	}

	public class EGLDisplay : Java.Lang.Object
	{
		internal bool mInitialized;
		internal EGLDisplay() { }
	}

	public class EGLSurface : Java.Lang.Object
	{
		internal bool mAlive;
		internal EGLSurface() { }
	}

	public class EGLConfig : Java.Lang.Object
	{
		// Red, green, blue, alpha, depth and stencil sizes, as the EGL*Size attributes name them.
		internal readonly Dictionary<int, int> mAttributes = new Dictionary<int, int>();

		internal EGLConfig(int r, int g, int b, int a, int depth, int stencil)
		{
			mAttributes[EGL10.EglRedSize] = r;
			mAttributes[EGL10.EglGreenSize] = g;
			mAttributes[EGL10.EglBlueSize] = b;
			mAttributes[EGL10.EglAlphaSize] = a;
			mAttributes[EGL10.EglDepthSize] = depth;
			mAttributes[EGL10.EglStencilSize] = stencil;
		}

		public override string ToString()
		{
			return "EGLConfig " + mAttributes[EGL10.EglRedSize] + mAttributes[EGL10.EglGreenSize] + mAttributes[EGL10.EglBlueSize]
				+ mAttributes[EGL10.EglAlphaSize] + " depth " + mAttributes[EGL10.EglDepthSize] + " stencil " + mAttributes[EGL10.EglStencilSize];
		}
	}

	public class EGLContext : Java.Lang.Object
	{
		static readonly StandInEgl sEgl = new StandInEgl();
		static readonly Javax.Microedition.Khronos.Opengles.IGL sGL = new Javax.Microedition.Khronos.Opengles.StandInGL10();
		internal bool mAlive;

		internal EGLContext() { }

		public static IEGL EGL { get { return sEgl; } }

		// The one GL ES 1.1 state of the GL stand-in.
		public Javax.Microedition.Khronos.Opengles.IGL GL { get { return sGL; } }
	}

	// The EGL implementation behind EGLContext.EGL.
	internal class StandInEgl : Java.Lang.Object, IEGL10
	{
		static readonly EGLConfig[] sConfigs =
		{
			new EGLConfig(5, 6, 5, 0, 0, 0), new EGLConfig(5, 6, 5, 0, 16, 0), new EGLConfig(5, 6, 5, 0, 24, 8),
			new EGLConfig(8, 8, 8, 8, 0, 0), new EGLConfig(8, 8, 8, 8, 16, 0), new EGLConfig(8, 8, 8, 8, 24, 8),
		};
		readonly EGLDisplay mDisplay = new EGLDisplay();
		int mError = EGL10.EglSuccess;

		bool Fail(int error)
		{
			mError = error;
			return false;
		}

		public EGLDisplay EglGetDisplay(Java.Lang.Object nativeDisplay)
		{
			return nativeDisplay == EGL10.EglDefaultDisplay ? mDisplay : EGL10.EglNoDisplay;
		}

		public bool EglInitialize(EGLDisplay display, int[] majorMinor)
		{
			if (display != mDisplay)
				return Fail(EGL10.EglBadDisplay);
			display.mInitialized = true;
			if (majorMinor != null)
			{
				majorMinor[0] = 1;
				majorMinor[1] = 4;
			}
			return true;
		}

		bool Check(EGLDisplay display)
		{
			if (display != mDisplay)
				return Fail(EGL10.EglBadDisplay);
			return display.mInitialized || Fail(EGL10.EglNotInitialized);
		}

		// Configs whose sizes are at least those asked for (attribute/value pairs ending with EglNone).
		public bool EglChooseConfig(EGLDisplay display, int[] attribList, EGLConfig[] configs, int configSize, int[] numConfig)
		{
			if (!Check(display))
				return false;
			int found = 0;
			foreach (EGLConfig config in sConfigs)
			{
				bool match = true;
				for (int i = 0; attribList != null && i + 1 < attribList.Length && attribList[i] != EGL10.EglNone; i += 2)
				{
					int value;
					if (config.mAttributes.TryGetValue(attribList[i], out value) && value < attribList[i + 1])
						match = false;
				}
				if (!match)
					continue;
				if (configs != null && found < configSize)
					configs[found] = config;
				found++;
			}
			if (numConfig != null)
				numConfig[0] = configs != null ? System.Math.Min(found, configSize) : found;
			return true;
		}

		public bool EglGetConfigAttrib(EGLDisplay display, EGLConfig config, int attribute, int[] value)
		{
			if (!Check(display))
				return false;
			if (config == null || !config.mAttributes.TryGetValue(attribute, out value[0]))
				return Fail(EGL10.EglBadConfig);
			return true;
		}

		public EGLContext EglCreateContext(EGLDisplay display, EGLConfig config, EGLContext shareContext, int[] attribList)
		{
			if (!Check(display))
				return EGL10.EglNoContext;
			if (config == null)
			{
				Fail(EGL10.EglBadConfig);
				return EGL10.EglNoContext;
			}
			return new EGLContext { mAlive = true };
		}

		public bool EglDestroyContext(EGLDisplay display, EGLContext context)
		{
			if (!Check(display))
				return false;
			if (context == null || !context.mAlive)
				return Fail(EGL10.EglBadContext);
			context.mAlive = false;
			return true;
		}

		public EGLSurface EglCreateWindowSurface(EGLDisplay display, EGLConfig config, Java.Lang.Object nativeWindow, int[] attribList)
		{
			if (!Check(display))
				return EGL10.EglNoSurface;
			return new EGLSurface { mAlive = true };
		}

		public bool EglDestroySurface(EGLDisplay display, EGLSurface surface)
		{
			if (!Check(display))
				return false;
			if (surface == null || !surface.mAlive)
				return Fail(EGL10.EglBadSurface);
			surface.mAlive = false;
			return true;
		}

		// EglNoSurface with EglNoContext releases the current context.
		public bool EglMakeCurrent(EGLDisplay display, EGLSurface draw, EGLSurface read, EGLContext context)
		{
			if (!Check(display))
				return false;
			if (draw == EGL10.EglNoSurface && read == EGL10.EglNoSurface && context == EGL10.EglNoContext)
				return true;
			if (context == null || !context.mAlive)
				return Fail(EGL10.EglBadContext);
			if (draw == null || !draw.mAlive || read == null || !read.mAlive)
				return Fail(EGL10.EglBadSurface);
			return true;
		}

		public bool EglSwapBuffers(EGLDisplay display, EGLSurface surface)
		{
			if (!Check(display))
				return false;
			if (surface == null || !surface.mAlive)
				return Fail(EGL10.EglBadSurface);
			GLStandIn.Present();
			return true;
		}

		// The last error, which is then reset to EglSuccess.
		public int EglGetError()
		{
			int error = mError;
			mError = EGL10.EglSuccess;
			return error;
		}

		public bool EglTerminate(EGLDisplay display)
		{
			if (display != mDisplay)
				return Fail(EGL10.EglBadDisplay);
			display.mInitialized = false;
			return true;
		}
	}
}
