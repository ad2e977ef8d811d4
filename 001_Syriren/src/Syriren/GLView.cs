/*
 * Hosts the house scene in an Android SurfaceView and renders it on a separate GL thread. init
 * creates a SceneRenderGL that serves as both scene and renderer, starts a thread for it and sets
 * the starting offset to 0.5. Surface, pause, resume, focus and touch events are passed on to the
 * thread or the scene, and Shutdown or detaching ends the thread.
 */
using Android.Content;
using Android.Graphics;
using Android.Opengl;
using Android.Util;
using Android.Views;
using Syriren.AndroidOS;
using Syriren.House;
using Java.Lang;
using System.Threading;
using MonoAndroidApplication1.AndroidOS;
using MonoAndroidApplication1.Wallpaper;
using AGLThread = MonoAndroidApplication1.GLThread;

namespace Syriren 
{
	public class GLView : SurfaceView, ISurfaceHolderCallback
		, IRequestRender  
	{
        private IHouseScene mHousedraw;
		private ISurfaceHolder mHolder;
        private AGLThread mGLThread;
		private float mOffset;
		readonly Context _mycontext;

		/// <summary>
		/// The thread keeps its own copy of the holder, and focus gain later resumes the thread
		/// with that copy.
		/// </summary>
		public void SetSurfaceHolder (ISurfaceHolder holder)
		{
			mHolder = holder;
			mGLThread.mHolder = holder;
		}

        public GLView (Context context, bool runningAsWallpaper) : base (context)
		{
		    Utils.Log("GLView ctor(ctx)\n");
			_mycontext = context;
			init (runningAsWallpaper);
		}
		
		public GLView (Context context, IAttributeSet attrs, bool runningAsWallpaper) : base (context, attrs)
		{
		    Utils.Log("GLView ctor(ctx,attrs)\n");
			_mycontext = context;
			init (runningAsWallpaper);
		}
		
		private void init (bool runningAsWallpaper)
		{
            Utils.Log("GLView init\n");

            var render = new MonoAndroidApplication1.AndroidOS.SceneRenderGL(_mycontext, this, runningAsWallpaper);
			mHousedraw = render;

            lock (mHousedraw)
			{
                mGLThread = new AGLThread(render);
                // setRenderer replaces the thread created just above with a new, started one, so
                // the render mode and every later call reach the started thread.
                setRenderer(render);
                mGLThread.setRenderMode(GLRenderEngine.RENDERMODE_WHEN_DIRTY);
                mOffset = 0.5f;
                mHousedraw.Initialise();
                mHousedraw.SetOffset(mOffset);
				mDragStartPos = -1.0f;
				mViewCount = 0;
			}	
		}
		
		/// <summary>
		/// When the scene rejects the offset, mOffset stays unchanged and no render is requested.
		/// </summary>
		public bool SetOffset(float offset)
		{
			if (mHousedraw.SetOffset(offset) == true)
			{
				mOffset = offset;
				RequestRender();
				return true;
			}
			return false;		
		}

        public void RequestRender()
        {
            mGLThread.RequestRender();
        }

		public void setGLWrapper(GLWrapper glWrapper)
		{
		}

        public void setRenderer(GLSurfaceView.IRenderer renderer)
		{
            mGLThread = new AGLThread(renderer);
			mGLThread.Start();
		}

        static System.Threading.Semaphore sEglSemaphore = new System.Threading.Semaphore(1, 2);
        private float mDragStartPos = -1.0f;
        /// <summary>
        /// Counts surfaces created minus surfaces destroyed; it is only ever logged.
        /// </summary>
        private int mViewCount;

        public void SurfaceCreated (ISurfaceHolder holder)
		{
		    Utils.Log ("GLView::SurfaceCreated "+mViewCount);
			mGLThread.surfaceCreated (holder);
		    mViewCount++;
        }
		
		public void SurfaceDestroyed (ISurfaceHolder holder)
		{
            mViewCount--;
            mGLThread.surfaceDestroyed ();
        }

        public void SurfaceChanged (ISurfaceHolder holder, Format format, int w, int h)
		{
		    mGLThread.onWindowResize (w, h);
		}
		
        public void OnPause()
		{
            mGLThread.onPause();
            mHousedraw.Disable();
		}
		
		public void OnResume (ISurfaceHolder holder)
		{
			mGLThread.mHolder = holder;
            mGLThread.onResume();
            mHousedraw.Enable();
        }

        public override void OnWindowFocusChanged(bool hasFocus)
		{
            Utils.Log("OnWindowFocusChanged " + hasFocus + "\n");
            base.OnWindowFocusChanged(hasFocus);

			// Focus gain resumes the thread with the holder it already has, while focus loss
			// pauses the thread and disables the scene.
			if (hasFocus)
			{
	            OnResume (mGLThread.mHolder);
                mHousedraw.Enable();
			}
			else
			{
				OnPause();
                mHousedraw.Disable();
			}
        }
		
		public override bool OnTouchEvent(MotionEvent e)
		{
		    // Touch handling is left entirely to the scene, and its return value tells Android
		    // whether the event was consumed.
		    return mHousedraw.OnTouchEvent (e);
        }

        public void queueEvent(Runnable r)
        {
            mGLThread.queueEvent(r);
        }

        protected override void OnDetachedFromWindow()
        {
            Utils.Log("GLView - on detached from window\n");
            base.OnDetachedFromWindow();
			// Leaving the window stops the GL thread, the same step Shutdown takes.
			mGLThread.requestExitAndWait();
        }
		
		protected override void OnAttachedToWindow ()
		{
		    Utils.Log("GLView - on attach to window\n");
            base.OnAttachedToWindow();
        }

        public void Shutdown()
		{
            Utils.Log("Shutdown\n");
			mGLThread.requestExitAndWait();
        }
    }
}
