// Stand-in for Javax.Microedition.Khronos.Egl (EGL 1.0 as Mono for Android binds it). There is no display
// or GPU: EGL hands out display, context and surface objects and its one config, and checks that they are
// alive; EglSwapBuffers presents the frame the GL stand-in counted (one line on standard output).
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

	// The one config there is, the one the code asks for: red 5, green 6, blue 5, no alpha, depth 16, no stencil.
	public class EGLConfig : Java.Lang.Object
	{
		internal static readonly Dictionary<int, int> sAttributes = new Dictionary<int, int>
		{
			{ EGL10.EglRedSize, 5 }, { EGL10.EglGreenSize, 6 }, { EGL10.EglBlueSize, 5 },
			{ EGL10.EglAlphaSize, 0 }, { EGL10.EglDepthSize, 16 }, { EGL10.EglStencilSize, 0 },
		};

		internal EGLConfig() { }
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
		static readonly EGLConfig sConfig = new EGLConfig();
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
				// Always reports EGL 1.4 here. A device reports the version its own EGL
				// implements.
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

		// The one config, whatever the attribute list asks for.
		public bool EglChooseConfig(EGLDisplay display, int[] attribList, EGLConfig[] configs, int configSize, int[] numConfig)
		{
			if (!Check(display))
				return false;
			if (configs != null && configSize > 0)
				configs[0] = sConfig;
			if (numConfig != null)
				numConfig[0] = 1;
			return true;
		}

		public bool EglGetConfigAttrib(EGLDisplay display, EGLConfig config, int attribute, int[] value)
		{
			if (!Check(display))
				return false;
			// An attribute outside the six in the table fails with EglBadConfig here. EGL reports
			// EGL_BAD_ATTRIBUTE for that case.
			if (config == null || !EGLConfig.sAttributes.TryGetValue(attribute, out value[0]))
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
			// Neither config nor nativeWindow is checked here. EGL fails on a bad config or native
			// window.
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
			// Contexts and surfaces keep mAlive here and stay usable. EGL frees those of a
			// terminated display, so their handles stop being valid.
			display.mInitialized = false;
			return true;
		}
	}
}
