/*
 * Runs the wallpaper: the service hands the system a GLEngine, and each engine passes lifecycle,
 * surface, visibility, offset and touch callbacks to the window manager and to one GLView shared
 * through AndroidUtils. Scrolling comes from the launcher's offset callbacks. While those stay at
 * 0 or 0.5, touch gestures drive it instead, fed through a static GestureDetector to the scroll
 * manager. The EGL classes below pick a config, create one context shared by all helpers, create
 * window surfaces with retries, swap buffers and tear down. LogWriter sends GL call logs to the
 * Android log one line at a time.
 */
using System;
using Android.App;
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Service.Wallpaper;
using Android.Util;
using Android.Preferences;

using Java.IO;

using Javax.Microedition.Khronos.Egl;
using Javax.Microedition.Khronos.Opengles;

using MonoAndroidApplication1.AndroidOS;

namespace Syriren
{
	// http://stackoverflow.com/questions/7086054/specifying-a-wallpaper-preview-image-for-android
	[Service(Permission = "android.permission.BIND_WALLPAPER", Label = "Tiny Phone People", Icon = "@drawable/Icon")]
	[IntentFilter(new []{"android.service.wallpaper.WallpaperService"}, Icon = "@drawable/Icon")]
	[MetaData("android.service.wallpaper", Resource = "@xml/glwallpaperservice")]
	public class GLWallpaperService : WallpaperService
	{
		
		
		static string TAG = "GLWallpaperService";
		// Static counter shared by all service instances; each OnCreateEngine copies it into myid
		// and then increments it, so ids in the log run 0, 1, 2 in creation order.
		static int classid = 0;
		
		int myid;
		
		// False while OnCreateEngine is building an engine, and true once it has returned one.
		public bool enginecreated = false;
		
		void showid()
		{
			Utils.Log(" my id = " + myid);
			
		}
		
		// Each call builds a new GLEngine, which may create the shared GLView, and then runs
		// AndroidUtils.Checker.Init before the engine is returned.
		public override Android.Service.Wallpaper.WallpaperService.Engine OnCreateEngine ()
		{
			enginecreated = false;
			myid = classid;
			classid++;
			
			showid();
			Utils.Log(TAG, "onCreateEngine() " + this);
			var engine = new GLEngine(this);
			
			Utils.Log(TAG, "Created: " + engine);
			
			var checker = AndroidUtils.Checker;
			checker.Init();
			
			enginecreated = true;
			return engine;
		}
		
		public override void OnDestroy()
		{
			showid();
			Utils.Log(TAG, "OnDestroy: " + this);
			// The shared view and its GL thread end with the service; a later engine makes a new one.
			var view = AndroidUtils.GetCurrentView();
			if (view != null)
			{
				view.Shutdown();
				AndroidUtils.SetCurrentView(null);
			}
			base.OnDestroy();
		}
		
		
		// http://stackoverflow.com/questions/4725412/approach-to-android-opengl-wallpaper

		public class GLEngine : Android.Service.Wallpaper.WallpaperService.Engine
		{
			static string TAG = "GLEngine";
			
			/// <summary>
			/// Static, so every MyListener uses the detector of the most recently constructed
			/// engine, and that detector drives that engine's ScrollManager.
			/// </summary>
			public static GestureDetector gestureDetector;
			
			View.IOnTouchListener gestureListener;
			
			
			
			private int myid;
			/// <summary>
			/// Static engine counter, separate from the service's counter; the constructor copies
			/// it into myid for the log lines.
			/// </summary>
			private static int classid = 0;
			
			/// <summary>
			/// Touch listener that ignores the view and passes every event straight to the static
			/// gestureDetector, so it can be called with a null view.
			/// </summary>
			private class MyListener : Android.Views.View.IOnTouchListener, IJavaObject, IDisposable
			{
				public bool OnTouch(View v, MotionEvent e)
				{
					return gestureDetector.OnTouchEvent(e);
				}
				
				public void Dispose()
				{
				}
				
				public IntPtr Handle { get; private set; }
			}
			
			public override string ToString()
			{
				string re = "Wallpaper engine ";
				re += " ID " + myid;
				
				return re;
			}
			
			void showid()
			{
				Utils.Log(" my id = " + myid);
				
			}
			
			private float mOffset = 0.5f;
			
			/// <summary>
			/// Set once the launcher reports an x offset other than 0 or 0.5, and nothing in this
			/// class clears it; while it is false, touch gestures may drive scrolling.
			/// </summary>
			private bool OffsetsWorking = false;
			
			private GLWallpaperService _outer;
			
			/// <summary>
			/// Last holder seen from OnCreate or a surface callback; OnVisibilityChanged sends it
			/// to the window manager again when the wallpaper becomes visible.
			/// </summary>
			private ISurfaceHolder mHolder;
			
			/// <summary>
			/// Setting it goes through SetOffset, so the stored value changes only if the renderer
			/// accepts the offset.
			/// </summary>
			public float Offset
			{
				get{return mOffset;}
				set
				{
					SetOffset(value);
				}
			}
			
			MonoAndroidApplication1.Wallpaper.ScrollMovement _autoScroller;
			
			public MonoAndroidApplication1.Wallpaper.WallpaperScrollManager ScrollManager {get;set;}
			
			/// <summary>
			/// Sets shared state: AndroidUtils.Context becomes this service and preferences are
			/// read from it. A GLView is created only when AndroidUtils holds none, so later
			/// engines reuse the first engine's view.
			/// </summary>
			public GLEngine(GLWallpaperService outer) : base(outer)
			{
				ScrollManager = new MonoAndroidApplication1.Wallpaper.WallpaperScrollManager(this);
				
				myid = classid;
				classid++;
				
				AndroidUtils.Context = outer;
				
				MonoAndroidApplication1.Wallpaper.PrefsReader.Init(outer);
				
				if (AndroidUtils.GetCurrentView() == null)
				{
					Utils.Log(TAG, "Create view1 " + this);
					
					var rend = new GLView(AndroidUtils.Context, true);
					Utils.Log(TAG, "Create view2 " + this);
					
					Utils.Log(TAG, "Create view3 " + this);
					AndroidUtils.SetCurrentView(rend);
					
					Utils.Log(TAG, "Create view4 " + this);
				}
						
				showid();
				
				Utils.Log(TAG, "GLEngine ctor() " + this);
				
				_outer = outer;
				
				// Replaces the static detector, so gestures from any engine now reach this
				// engine's scroll manager.
				gestureDetector = new GestureDetector(new MonoAndroidApplication1.Wallpaper.GestureListener(ScrollManager));
				gestureListener = new MyListener();
			}
			
			
			
			/// <summary>
			/// Read from AndroidUtils on every access, so it returns whatever view is current there
			/// rather than one owned by this engine.
			/// </summary>
			private GLView mRenderer
			{
				get{return AndroidUtils.GetCurrentView(); }
			}
			
				
				/// <summary>
				/// Reports the focus change first. When shown, it resumes and announces the stored
				/// holder as a created surface; when hidden, it pauses. Only then does the base
				/// class act.
				/// </summary>
				public override void OnVisibilityChanged (bool visible)
				{
				
					Utils.Log(TAG, "onVisibilityChanged() " + this);
					
					AndroidUtils.GetWindowManager().OnWindowFocusChanged(this, visible);
					
					showid();
					if (visible)
					{
						
						AndroidUtils.GetWindowManager().OnResume(this, mHolder);
						Utils.Log(ToString() + " holder (" + mHolder + ")");
						
						
						
						AndroidUtils.GetWindowManager().OnSurfaceCreated(this, mHolder);
					}
					else
					{
						
						AndroidUtils.GetWindowManager().OnPause(this);
					}
					
					
					
					base.OnVisibilityChanged(visible);
					Utils.Log(TAG, "DONE - onVisibilityChanged() " + this);
				}
				
				
				
				/// <summary>
				/// Keeps the holder and registers a window for this engine before the base call.
				/// The renderer's RequestRender is handed to a new SurfaceViewRequester, and touch
				/// events are enabled so OnTouchEvent is called. Finally the window manager is
				/// resumed with the new holder.
				/// </summary>
				public override void OnCreate(ISurfaceHolder surfaceHolder)
				{
					mHolder = surfaceHolder;
				
					showid();
					AndroidUtils.GetWindowManager().AddWindowView(new MonoAndroidApplication1.AndroidOS.WindowManager.window(this, surfaceHolder));
					Utils.Log("Wallpaper - on create " + this);
					
					Utils.Log(TAG, "done GLEngine.onCreate1() - " + this);
					
					
					
					base.OnCreate(surfaceHolder);
					Utils.Log(TAG, "done GLEngine.onCreate2() - " + this + " mrend " + mRenderer);
					
					
					new Syriren.AndroidOS.SurfaceViewRequester(mRenderer.RequestRender);
					Utils.Log(TAG, "done GLEngine.onCreate3() - " + this);
					
					SetTouchEventsEnabled(true);
					
					Utils.Log(TAG, "done GLEngine.onCreate4() - " + this);
					
					AndroidUtils.GetWindowManager().OnResume(this, surfaceHolder);
				}
				
				
				/// <summary>
				/// The renderer always gets the event. The gesture detector gets it only while
				/// OffsetsWorking is false and PrefsReader.IsTrackCharacter() returns false, so
				/// touch scrolling stops once launcher offsets are seen.
				/// </summary>
				public override void OnTouchEvent(MotionEvent e)
				{
					if (!OffsetsWorking)
					{
						if (!MonoAndroidApplication1.Wallpaper.PrefsReader.IsTrackCharacter())
						{
							gestureListener.OnTouch(null, e);
						}
					}
					mRenderer.OnTouchEvent(e);
					base.OnTouchEvent(e);
				}
				
				/// <summary>
				/// Pauses this engine's window, then removes it from the window manager, before the
				/// base teardown.
				/// </summary>
				public override void OnDestroy()
				{
					AndroidUtils.GetWindowManager().OnPause(this);
					AndroidUtils.GetWindowManager().RemoveWindowView(this);
					
					base.OnDestroy();
				}
				
				
				
				/// <summary>
				/// Each surface callback stores the holder for OnVisibilityChanged and passes the
				/// event, with this engine, to the window manager.
				/// </summary>
				public override void OnSurfaceChanged(ISurfaceHolder holder, Format format, int width, int height) {
					mHolder = holder;
					
					AndroidUtils.GetWindowManager().OnSurfaceChanged(this, holder, format, width, height);
				
					showid();
					Utils.Log("Wallpaper - OnSurfaceChanged");
					
				    Utils.Log(TAG, "onSurfaceChanged()" + this);
				    base.OnSurfaceChanged(holder, format, width, height);
				    Utils.Log(TAG, "onSurfaceChanged() - done");
				}
				
				public override void OnSurfaceCreated( ISurfaceHolder holder) {
					mHolder = holder;
					
					showid();
					Utils.Log("Wallpaper - OnSurfaceCreated (" + holder + ")");
					AndroidUtils.GetWindowManager().OnSurfaceCreated(this, holder);
					
					Utils.Log(TAG, "onSurfaceCreated()" + this);
				    base.OnSurfaceCreated(holder);
				}
				
				public override void OnSurfaceDestroyed (ISurfaceHolder holder)
				{
					mHolder = holder;
					Utils.Log("Wallpaper - OnSurfaceDestroyed (" + holder + ")");
					AndroidUtils.GetWindowManager().OnSurfaceDestroyed(this, holder);
					
					showid();
					Utils.Log(TAG, "onSurfaceDestroyed() " + this);
					
					base.OnSurfaceDestroyed(holder);
				}

				/// <summary>
				/// Asks the renderer to apply the offset and records it in mOffset only when the
				/// renderer returns true, so Offset keeps the last accepted value.
				/// </summary>
				internal void SetOffset (float offset)
				{
					bool done = mRenderer.SetOffset(offset);
					if (done)
					{
						mOffset = offset;
					}
				}
				
				
				/// <summary>
				/// Only the x offset is used. A value other than 0 or 0.5, such as 0.25, marks
				/// offsets as working and from then on stops touch-driven scrolling. 0 and 0.5 are
				/// still applied but don't set the flag.
				/// </summary>
				public override void OnOffsetsChanged (float xOffset, float yOffset, float xStep, float yStep, int xPixels, int yPixels)
				{
					if (xOffset != 0.0f && xOffset != 0.5f)
					{
						OffsetsWorking = true;
					}
					
					SetOffset(xOffset);
				}
				
				
				
				/// <summary>
				/// Forwards the runnable to the queue of the current GLView.
				/// </summary>
				public void queueEvent(Java.Lang.Runnable r)
				{
					mRenderer.queueEvent(r);
				}
				
				public void SetAutoScroller(MonoAndroidApplication1.Wallpaper.ScrollMovement autoScroller)
				{
					_autoScroller = autoScroller;
				}
				
		}
		
	}
	
	/// <summary>
	/// Buffers characters until a newline and logs each finished line as a verbose message tagged
	/// GLSurfaceView. For input "ab\ncd" it logs "ab" at once, and "cd" only on Flush or Close.
	/// </summary>
	internal class LogWriter : Java.IO.Writer {
		System.Text.StringBuilder mBuilder = new System.Text.StringBuilder();

		public override void Close() {
		    FlushBuilder();
		}

		public override void Flush() {
		    FlushBuilder();
		}

		public override void Write(char[] buf, int offset, int count) {
		    for(int i = 0; i < count; i++) {
		        char c = buf[offset + i];
		        if ( c == '\n') {
		            FlushBuilder();
		        }
		        else {
		            mBuilder.Append(c);
		        }
		    }
		}

		/// <summary>
		/// An empty buffer is skipped, so blank lines and repeated flushes log nothing; the buffer
		/// is cleared after each message.
		/// </summary>
		private void FlushBuilder() {
		    if (mBuilder.Length > 0) {
		        Android.Util.Log.Verbose("GLSurfaceView", mBuilder.ToString());
		        mBuilder.Remove(0, mBuilder.Length);
		    }
		}
	}
	
	/// <summary>
	/// Creates a context with no shared context and no attribute list, so EGL's default attributes
	/// apply; destroyContext releases it on the same display.
	/// </summary>
	public class DefaultContextFactory : EGLContextFactory {
	    public EGLContext createContext(IEGL10 egl, EGLDisplay display, EGLConfig config) {
	        return egl.EglCreateContext(display, config,
	                   EGL10.EglNoContext, null);
	    }

	    public void destroyContext(IEGL10 egl, EGLDisplay display, EGLContext context) {
	        egl.EglDestroyContext(display, context);
	    }
	}

	/// <summary>
	/// Tries up to 10 times to create the window surface, treating a thrown Java exception like a
	/// null result, and sleeps about 10 ms after each failure. After 10 failures it returns null,
	/// roughly 100 ms later.
	/// </summary>
	public class DefaultWindowSurfaceFactory : EGLWindowSurfaceFactory {
		public EGLSurface createWindowSurface(IEGL10 egl, EGLDisplay display, EGLConfig config, Java.Lang.Object nativeWindow) {
			int tries = 0;
		    EGLSurface result = null;
		    while ( (result == null) && (tries<10) ) {
				tries++;
		        try {
		             result = egl.EglCreateWindowSurface(display, config, nativeWindow, null);
				}
		        catch (Java.Lang.Throwable) {
		        } finally {
		            if (result == null) {
						Utils.Log("Failed to create window surface");
						try
						{
							System.Threading.Thread.Sleep(10);
						}
						catch (Java.Lang.InterruptedException)
						{
						}
					}
				}
			}
		    return result;
		}

		public void destroySurface(IEGL10 egl, EGLDisplay display, EGLSurface surface) {
		    egl.EglDestroySurface(display, surface);
		}
	}

	/// <summary>
	/// Holds the EGL objects used for drawing. The EGL interface and context are static, so every
	/// helper shares one context, while display, config and surface belong to each instance. Call
	/// start, then CreateSurface, then swap once per frame; destroySurface and finish tear down.
	/// </summary>
	class EglHelper {
		private static IEGL10 mEgl; 
	    private EGLDisplay mEglDisplay;
	    private EGLSurface mEglSurface;
	    private static EGLContext mEglContext;
	    public EGLConfig mEglConfig;
	    private EGLConfigChooser mEGLConfigChooser;
		private EGLContextFactory mEGLContextFactory;
		private EGLWindowSurfaceFactory mEGLWindowSurfaceFactory;
		private GLWrapper mGLWrapper;
		private int mDebugFlags;

		public EglHelper(EGLConfigChooser chooser, EGLContextFactory contextFactory, EGLWindowSurfaceFactory surfaceFactory, GLWrapper wrapper)
		{
			mEGLConfigChooser = chooser;
			mEGLContextFactory = contextFactory;
			mEGLWindowSurfaceFactory = surfaceFactory;
			mGLWrapper = wrapper;
		}
		
		/// <summary>
		/// Creates only what is still missing, so repeated calls reuse the EGL interface, display,
		/// config and shared context. It throws if the context can't be created, and always ends
		/// with mEglSurface set to null.
		/// </summary>
		public void start()
		{
			int tag = 10;
		    /*
		     * Get an EGL instance
		     */
			Utils.Log("EglHelper" + tag + "start()\n");
		    if (mEgl == null) {
				Utils.Log("EglHelper" + tag + "getting new EGL\n");
		        mEgl = EGLContext.EGL.JavaCast<IEGL10>();
		    } else {
				Utils.Log("EglHelper" + tag + "reusing EGL\n");
			}

		    /*
		     * Get to the default display.
		     */
		    if (mEglDisplay == null) {
				Utils.Log("EglHelper" + tag + "getting new display\n");
				mEglDisplay = mEgl.EglGetDisplay(EGL10.EglDefaultDisplay);
			} else {
				Utils.Log("EglHelper" + tag + "reusing display\n");
			}

		    /*
		     * We can now initialize EGL for that display
		     */
		    if (mEglConfig == null) {
				Utils.Log("EglHelper" + tag + "getting new config\n");
			    int[] version = new int[2];
			    // EglInitialize runs only while no config has been chosen yet; version receives
			    // the major and minor EGL version numbers.
			    mEgl.EglInitialize(mEglDisplay, version);
			    mEglConfig = mEGLConfigChooser.chooseConfig(mEgl, mEglDisplay);
			} else {
				Utils.Log("EglHelper" + tag + "reusing config\n");
			}

		    /*
		    * Create an OpenGL ES context. This must be done only once, an OpenGL
		    * context is a somewhat heavy object.
		    */
		    if (mEglContext == null) {
				Utils.Log("EglHelper" + tag + "creating new context\n");
				// The field is static, so the first helper's context serves every later helper; a
				// null or EglNoContext result becomes a RuntimeException.
				mEglContext = mEGLContextFactory.createContext(mEgl, mEglDisplay, mEglConfig);
				if ((mEglContext == null) || (mEglContext == EGL10.EglNoContext)) {
					Utils.Log("EglHelper" + tag + " context failed!\n");
					throw new Java.Lang.RuntimeException("createContext failed\n");
				}
				Utils.Log("EglHelper" + tag + " context created!\n");
			} else {
				Utils.Log("EglHelper" + tag + "reusing context\n");
			}
		
		    mEglSurface = null;
		    
		}
		
		
		
		
		/// <summary>
		/// Replaces any existing surface: the old one is unbound and destroyed, a new one is made
		/// for the holder, and the shared context is made current on it. Returns null if the
		/// surface can't be created and throws if it can't be made current. Otherwise it returns
		/// the context's GL, wrapped by the GLWrapper and, when debug flags are set, by
		/// GLDebugHelper.
		/// </summary>
		public IGL CreateSurface(ISurfaceHolder holder)
		{
			Utils.Log("CreateSurface (holder: " + holder + ")\n");
		    /*
		     *  The window size has changed, so we need to create a new
		     *  surface.
		     */
		    if ((mEglSurface != null) && (mEglSurface != EGL10.EglNoSurface)) {
				Utils.Log("CreateSurface - destroy old surface\n");
		        /*
		         * Unbind and destroy the old EGL surface, if
		         * there is one.
		         */
		        mEgl.EglMakeCurrent(mEglDisplay, EGL10.EglNoSurface, EGL10.EglNoSurface, 
			    EGL10.EglNoContext);
		        mEGLWindowSurfaceFactory.destroySurface(mEgl, mEglDisplay, mEglSurface);
		    }
			
			Utils.Log("CreateSurface - createWindowSurface\n");
			mEglSurface = mEGLWindowSurfaceFactory.createWindowSurface(mEgl, mEglDisplay, mEglConfig, holder.JavaCast<Java.Lang.Object>());
			if ((mEglSurface == null) || (mEglSurface == EGL10.EglNoSurface)) {
				Utils.Log("CreateSurface - createWindowSurface FAILED\n");
		        return null;
		    }

		    /*
		     * Before we can issue GL commands, we need to make sure 
		     * the context is current and bound to a surface.
		     */
			Utils.Log("CreateSurface - EglMakeCurrent\n");
			
			Utils.Log("egl" + mEgl);
				Utils.Log("display " + mEglDisplay + " surface " + mEglSurface + " surface " + mEglSurface + " context " + mEglContext);
			
			if (!mEgl.EglMakeCurrent(mEglDisplay, mEglSurface, mEglSurface, mEglContext)) {
				Utils.Log("CreateSurface - EglMakeCurrent FAILED.\n");
				Utils.Log("display " + mEglDisplay + " surface " + mEglSurface + " surface " + mEglSurface + " context " + mEglContext);
				throw new Java.Lang.RuntimeException("eglMakeCurrent failed.");
			}
			

			IGL gl = mEglContext.GL;
			if (mGLWrapper != null) {
			    gl = mGLWrapper.wrap(gl);
			}

			// DebugCheckGlError adds error checking to GL calls, and DebugLogGlCalls logs each
			// call through a LogWriter; with neither flag set, gl is returned unchanged.
			if ((mDebugFlags & (Android.Opengl.GLSurfaceView.DebugCheckGlError | Android.Opengl.GLSurfaceView.DebugLogGlCalls)) != 0) {
			    int configFlags = 0;
			    Writer log = null;
			    if ((mDebugFlags & Android.Opengl.GLSurfaceView.DebugCheckGlError) != 0) {
				configFlags |= Android.Opengl.GLDebugHelper.ConfigCheckGlError;
			    }
			    if ((mDebugFlags & Android.Opengl.GLSurfaceView.DebugLogGlCalls) != 0) {
				log = new LogWriter();
			    }
			    gl = Android.Opengl.GLDebugHelper.Wrap(gl, configFlags, log);
			}
			return gl;
		}


		/// <summary>
		/// Shows the drawn frame. Returns EglSuccess, or the EGL error code when the swap fails,
		/// and leaves recovery to the caller.
		/// </summary>
		public int swap() {
			if (! mEgl.EglSwapBuffers(mEglDisplay, mEglSurface)) {
			    return mEgl.EglGetError();
			}
			return EGL10.EglSuccess;
		}

		/// <summary>
		/// Unbinds the context first so the surface is no longer current when destroyed, and nulls
		/// the field so a second call does nothing.
		/// </summary>
		public void destroySurface() {
			if ((mEglSurface != null) && (mEglSurface != EGL10.EglNoSurface)) {
				Utils.Log("EglHelper, destroy surface, unbinding surface, egl.\n");
			    mEgl.EglMakeCurrent(mEglDisplay, EGL10.EglNoSurface, EGL10.EglNoSurface, 
	        	    EGL10.EglNoContext);
			    mEGLWindowSurfaceFactory.destroySurface(mEgl, mEglDisplay, mEglSurface);
			    mEglSurface = null;
			}
		}

		/// <summary>
		/// Destroys the static context, which every helper shares, and terminates this helper's
		/// display; both fields and the display's config are nulled so a later start creates and
		/// initialises them again.
		/// </summary>
		public void finish() {
			Utils.Log("EglHelper - finish.\n");
		    if (mEglContext != null) {
		       mEGLContextFactory.destroyContext(mEgl, mEglDisplay, mEglContext);
		       mEglContext = null;
		    }
		    if (mEglDisplay != null) {
		        mEgl.EglTerminate(mEglDisplay);
		        mEglDisplay = null;
		        mEglConfig = null;
		    }
		}
		
		public static void logEglErrorAsWarning(string tag, string function, int error) {
		    Log.Warn(tag, formatEglError(function, error));
		}
		
		/// <summary>
		/// Builds the warning text, e.g. formatEglError("eglSwapBuffers", 5) gives "eglSwapBuffers
		/// failed: 5".
		/// </summary>
		public static string formatEglError(string function, int error) {
		    return function + " failed: " + error;
		}
		

		/// <summary>
		/// Returns the shared context's GL with the same wrapping as CreateSurface but without
		/// touching any surface; start must have created the context first.
		/// </summary>
		public IGL10 createGL() {

			IGL gl = mEglContext.GL;
			if (mGLWrapper != null) {
			    gl = mGLWrapper.wrap(gl);
			}
	
			if ((mDebugFlags & (Android.Opengl.GLSurfaceView.DebugCheckGlError | Android.Opengl.GLSurfaceView.DebugLogGlCalls)) != 0) {
				int configFlags = 0;
				Writer log = null;
				if ((mDebugFlags & Android.Opengl.GLSurfaceView.DebugCheckGlError) != 0) {
				configFlags |= Android.Opengl.GLDebugHelper.ConfigCheckGlError;
				}
				if ((mDebugFlags & Android.Opengl.GLSurfaceView.DebugLogGlCalls) != 0) {
				log = new LogWriter();
				}
				gl = Android.Opengl.GLDebugHelper.Wrap(gl, configFlags, log);
			}
			
			return gl.JavaCast<IGL10>();
		}
		
	}
}
