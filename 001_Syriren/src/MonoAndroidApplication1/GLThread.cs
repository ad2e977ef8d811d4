/*
 * Drives OpenGL rendering on its own Java thread, which owns an EGL surface and calls a
 * GLSurfaceView renderer. Methods called from other threads only change flags under the
 * GLThreadManager monitor and pulse it. The loop in guardedRun wakes and reads those flags under
 * the same lock. With the lock released, it then either drains queued events or rebuilds the
 * window surface as needed, tells the renderer and draws one frame. The right to hold an EGL
 * surface passes through the manager's try-acquire and release calls, and requestExitAndWait stops
 * the loop, joins the thread and disposes the renderer.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;

using Android.Graphics;
using Android.Opengl;

using Javax.Microedition.Khronos.Egl;
using Javax.Microedition.Khronos.Opengles;

using Android.Runtime;
using Android.Views;
using Syriren;
using System.Collections.Generic;
using System.Linq;


namespace MonoAndroidApplication1
{

	public class GLThread : Java.Lang.Thread
	{
		/// <summary>
		/// Monitor for every flag below: reads and writes of the m-flags happen while holding it,
		/// and Wait or NotifyAll on it must be called inside lock(sGLThreadManager).
		/// </summary>
		private GLThreadManager sGLThreadManager;
		/// <summary>
		/// Thread currently allowed to hold an EGL surface, or null when free; only GLThreadManager
		/// sets or clears it.
		/// </summary>
		private GLThread mEglOwner;
		private EGLConfigChooser mEGLConfigChooser;
		private EGLContextFactory mEGLContextFactory;
		private EGLWindowSurfaceFactory mEGLWindowSurfaceFactory;
		private GLWrapper mGLWrapper;
		public ISurfaceHolder mHolder;
		public bool mDone;
		private bool mPaused;
		private bool mHasSurface;
		/// <summary>
		/// Becomes true once the loop has torn down EGL after losing the surface; surfaceDestroyed
		/// blocks until it is set.
		/// </summary>
		private bool mWaitingForSurface;
		private bool mHaveEgl;
		private int mWidth;
		private int mHeight;
		private int mRenderMode;
		private bool mRequestRender;
		private bool mEventsWaiting;
		private GLSurfaceView.IRenderer mRenderer;

		public GLThread(GLSurfaceView.IRenderer renderer) : this(renderer, new SimpleEGLConfigChooser(true), new DefaultContextFactory(), new DefaultWindowSurfaceFactory(), null)
		{ }

		public GLThread(GLSurfaceView.IRenderer renderer, EGLConfigChooser chooser, EGLContextFactory contextFactory, EGLWindowSurfaceFactory surfaceFactory, GLWrapper wrapper)
		{
			sGLThreadManager = new GLThreadManager(this);
			mDone = false;
			mWidth = 0;
			mHeight = 0;
			// Starts true so the first frame is drawn as soon as a surface, EGL and a non-zero
			// size are all present, even in when-dirty mode.
			mRequestRender = true;
			mRenderMode = GLRenderEngine.RENDERMODE_WHEN_DIRTY;
			mRenderer = renderer;
			mEGLConfigChooser = chooser;
			mEGLContextFactory = contextFactory;
			mEGLWindowSurfaceFactory = surfaceFactory;
			mGLWrapper = wrapper;
		}

		private void Cleanup()
		{
			Utils.Log("Cleanup\n");
			((IDisposable)this.mRenderer).Dispose();
			stopEglLocked();
			mEglHelper.finish();
		}

		public override void Run()
		{
			this.Name = "GLThread " + Id;
			if (LOG_THREADS)
			{
				Utils.Info("GLThread", "starting tid=" + Id);
			}

			// An interrupt ends the loop like a normal exit; the finally block always marks the
			// thread done and frees its EGL ownership so blocked callers wake.
			try
			{
				guardedRun();
			}
			catch (Java.Lang.InterruptedException)
			{
				// fall thru and exit normally
			}
			finally
			{
				sGLThreadManager.threadExiting(this);
				Utils.Info("GLThread", "Exiting tid=" + Id);
			}
		}

		/// <summary>
		/// Guarded by mHaveEgl, so repeated calls, such as one on every paused pass, destroy the
		/// surface and release ownership only once.
		/// </summary>
		private void stopEglLocked()
		{
			Utils.Log("stopEglLocked - "+mHaveEgl+"\n");
			if (mHaveEgl)
			{
				mHaveEgl = false;
				mEglHelper.destroySurface();
				sGLThreadManager.releaseEglSurface(this);
			}
		}

		private void guardedRun()
		{
			mEglHelper = new EglHelper(mEGLConfigChooser, mEGLContextFactory, mEGLWindowSurfaceFactory, mGLWrapper);
			IGL10 gl = null;
			bool tellRendererSurfaceCreated = true;
			bool tellRendererSurfaceChanged = true;
			// Declared outside both loops so it survives Wait calls inside the inner loop and a pass
			// that only runs queued events; it is cleared once the new surface is made.
			bool needStart = false;
			while (!isDone())
			{
				// Per-pass results copied out of the lock.
				int w = 0;
				int h = 0;
				bool changed = false;
				bool eventsWaiting = false;

				lock (sGLThreadManager)
				{
					// Holding the lock, we now check the state of flags and set state as needed and determine if we are ready to render:
					while (true)
					{
						// Pause/unpause the eglContext as necessary
						if (mPaused)
						{
							// While paused EGL is stopped and not started again, and nothing can
							// render because the render branch requires !mPaused.
							stopEglLocked();
						}

						// We have no surface and we should wait for one
						if (!mHasSurface)
						{
							if (!mWaitingForSurface)
							{
								// Done once per surface loss: tear down EGL first, then flag and
								// pulse so a surfaceDestroyed caller can return.
								stopEglLocked();
								mWaitingForSurface = true;
								sGLThreadManager.NotifyAll();
							}
						}
						// We have no egl so wait for the next doTurn
						else if (!mHaveEgl && !mPaused)
						{
							Utils.Log ("GLThread - !mHaveEgl");
							// Succeeds when no thread owns EGL or this thread already does; on
							// failure the loop simply waits for the next pulse.
							if (sGLThreadManager.tryAcquireEglSurface(this))
							{
								mHaveEgl = true;
								mEglHelper.start();
								mRequestRender = true;
								needStart = true;
							}
						}

						if (mDone)
						{
							return;
						}	
						else if (mEventsWaiting)
						{
							// Queued events win over drawing; the flag is cleared under the lock,
							// so a later queueEvent sets it again and is not lost.
							eventsWaiting = true;
							mEventsWaiting = false;
							break;
						}
						// We have a surface and an egl so we should check for pause/unpause
						else if (!mPaused && mHasSurface && mHaveEgl && mWidth > 0 && mHeight > 0 && (mRequestRender || (mRenderMode == GLRenderEngine.RENDERMODE_CONTINUOUSLY)))
						{
							// Ready to draw: snapshot the size and size-changed flag and consume
							// the render request, so when-dirty mode draws once per request.
							changed = mSizeChanged;
							w = mWidth;
							h = mHeight;
							mSizeChanged = false;
							mRequestRender = false;
							// The surface came back after a loss, so force the window surface to
							// be rebuilt and pulse waiters.
							if (mHasSurface && mWaitingForSurface)
							{
								changed = true;
								mWaitingForSurface = false;
								sGLThreadManager.NotifyAll();
							}

							break;
						}

						// By design, this is the only place in a GLThread  would block.
						if (LOG_THREADS)
						{
							Utils.Info("GLThread", "pause " + mPaused + "hassurface " + mHasSurface + " has egl" + mHaveEgl + " width " + mWidth + " height " + mHeight + " request render " + mRequestRender + " rendermode " + mRenderMode);
							Utils.Info("GLThread", "waiting tid=" + Id);
						}
						// Monitor.Wait releases the lock until one of the setters pulses, then
						// every flag is re-read from the top.
						sGLThreadManager.Wait();
					}
				} // end of lock(sGLThreadManager)
				// Events run outside the manager lock, one at a time in FIFO order; isDone is
				// rechecked after each, and continue skips drawing for this pass.
				if (eventsWaiting)
				{
					while(true)
					{
						Java.Lang.Runnable queuedEvent = getEvent();
						if (queuedEvent == null)
						{
							break;
						}
						queuedEvent.Run();
						if (isDone())
						{
							return;
						}
					}
					continue;
				}

				if (needStart)
				{
					Utils.Log("GLThread - needstart");
					tellRendererSurfaceCreated = true;
					changed = true;
					needStart = false;
				}
				if (changed)
				{
					Utils.Log ("GLThread - changed");
					// Rebuilds the window surface from the holder saved by surfaceCreated; gl
					// stays null until this first runs.
					gl = mEglHelper.CreateSurface(mHolder).JavaCast<IGL10>();
					tellRendererSurfaceChanged = true;
				}
				if (tellRendererSurfaceCreated)
				{
					Utils.Log ("GLThread - tellRendererSurfaceCreated");
					mRenderer.OnSurfaceCreated(gl, mEglHelper.mEglConfig);
					tellRendererSurfaceCreated = false;
				}
				if (tellRendererSurfaceChanged)
				{
					Utils.Log ("GLThread - tellRendererSurfaceChanged");
					mRenderer.OnSurfaceChanged(gl, w, h);
					tellRendererSurfaceChanged = false;

				}
				if ((w > 0) && (h > 0))
				{
					/* draw a frame here */
					mRenderer.OnDrawFrame(gl);
					mEglHelper.swap();
				}
			} // end of while

			/*
			 * clean-up everything...
			 */
			Utils.Info ("GLThread", "Thread done ="+Id);
			// Reached only when isDone ends the outer loop; the return inside the lock bypasses
			// this block.
			lock (sGLThreadManager)
			{
				stopEglLocked();
				mEglHelper.finish();
			}
		}

		private bool isDone()
		{
			lock (sGLThreadManager)
			{
				return mDone;
			}
		}

		public void setRenderMode(int renderMode)
		{
			// Accepts only the inclusive range RENDERMODE_WHEN_DIRTY to RENDERMODE_CONTINUOUSLY;
			// anything else throws.
			if (!(GLRenderEngine.RENDERMODE_WHEN_DIRTY <= renderMode && renderMode <= GLRenderEngine.RENDERMODE_CONTINUOUSLY))
			{
				throw new Java.Lang.IllegalArgumentException("renderMode");
			}
			lock (sGLThreadManager)
			{
				mRenderMode = renderMode;
				// Only a switch to continuous needs to wake the loop; when-dirty just stops frames
				// after the pending request.
				if (renderMode == GLRenderEngine.RENDERMODE_CONTINUOUSLY)
				{
					sGLThreadManager.NotifyAll();
				}
			}
		}

		public int getRenderMode()
		{
			lock (sGLThreadManager)
			{
				return mRenderMode;
			}
		}

		public void RequestRender()
		{
			lock (sGLThreadManager)
			{
				mRequestRender = true;
				sGLThreadManager.NotifyAll();
			}
		}

		public void surfaceCreated(ISurfaceHolder holder)
		{
			mHolder = holder;
			lock (sGLThreadManager)
			{
				if (LOG_THREADS)
				{
					Utils.Info("GLThread", "surfaceCreated tid=" + Id);
				}
				mHasSurface = true;
				sGLThreadManager.NotifyAll();
			}
		}

		public void surfaceDestroyed()
		{
			lock(sGLThreadManager)
			{
				if (LOG_THREADS)
				{
					Utils.Info("GLThread", "surfaceDestroyed tid=" + Id);
				}
				mHasSurface = false;
				sGLThreadManager.NotifyAll();
				// Blocks the caller until the render thread has torn down EGL for this loss, or
				// the thread has died or is finishing.
				while(!mWaitingForSurface && IsAlive && !mDone)
				{
					try
					{
						sGLThreadManager.Wait();
					}
					catch (Java.Lang.InterruptedException) {
						// Ignore
					}
				}
			}
		}

		public void onPause()
		{
			lock (sGLThreadManager)
			{
				Utils.Info ("GLThread", "onpause");
				mPaused = true;
				sGLThreadManager.NotifyAll();
			}
		}

		public void onResume()
		{
			lock(sGLThreadManager)
			{
				mPaused = false;
				mRequestRender = true;
				Utils.Info ("GLThread", "onresume");
				sGLThreadManager.NotifyAll();
			}
		}

		private bool mSizeChanged = true;

		public void onWindowResize(int w, int h)
		{
			lock (sGLThreadManager)
			{
				// A zero width or height keeps the loop waiting instead of drawing.
				mWidth = w;
				mHeight = h;
				mSizeChanged = true;
				sGLThreadManager.NotifyAll();
			}
		}

		public void requestExitAndWait()
		{
			// don't call this from GLThread thread or it is a guaranteed
			// deadlock!
			Utils.Info ("GLThread", "requestExitAndWait tid="+Id);
			lock (sGLThreadManager)
			{
				mDone = true;
				sGLThreadManager.NotifyAll();
			}
			try
			{
				// Join waits for the loop to exit; Cleanup then disposes the renderer and releases
				// any EGL still held.
				this.Join();
			}
			catch (Java.Lang.InterruptedException)
			{
			}
			Cleanup();
		}

		private List<Java.Lang.Runnable> mEventQueue = new List<Java.Lang.Runnable>();

		public void queueEvent(Java.Lang.Runnable r)
		{
			// Lock order is this, then the manager; getEvent takes only this, and the render loop
			// calls it without holding the manager, so the two cannot deadlock.
			lock (this)
			{
				mEventQueue.Add(r);
				lock (sGLThreadManager)
				{
					mEventsWaiting = true;
					sGLThreadManager.NotifyAll();
				}
			}
		}

		/// <summary>
		/// Pops the oldest event, or returns null when the queue is empty, which ends the draining
		/// loop.
		/// </summary>
		private Java.Lang.Runnable getEvent()
		{
			Java.Lang.Runnable r = null;
			lock (this)
			{
				if (mEventQueue.Count > 0)
				{
					r = mEventQueue.ElementAt(0);
					mEventQueue.RemoveAt(0);
				}
			}
			return r;
		}

		private EglHelper mEglHelper;




		public class GLThreadManager {
			public GLThreadManager(GLThread outer)
			{
				_outer = outer;
			}
			/// <summary>
			/// Synchronized locks this manager instance, the same monitor as
			/// lock(sGLThreadManager), and Monitor is reentrant, so these can be called inside that
			/// lock.
			/// </summary>
			[MethodImpl(MethodImplOptions.Synchronized)]
			public void threadExiting(GLThread thread)
			{
				if (GLThread.LOG_THREADS)
				{
					Utils.Info("GLThread", "exiting tid=" + thread.Id);
				}
				thread.mDone = true;
				if (_outer.mEglOwner == thread)
				{
					_outer.mEglOwner = null;
				}
				NotifyAll();
			}

    		/*
     		* Tries once to acquire the right to use an EGL
     		* surface.  Does not block.
     		*
     		* @return true if the right to use an EGL surface was acquired.
     		*/
			[MethodImpl(MethodImplOptions.Synchronized)]
			public bool tryAcquireEglSurface(GLThread thread)
			{
				Utils.Log("tryAcquireEglSurface = "+_outer.mEglOwner+"\n");
				if ((_outer.mEglOwner == thread) || (_outer.mEglOwner == null))
				{
					_outer.mEglOwner = thread;
					NotifyAll();
					Utils.Log("tryAcquireEglSurface success!\n");
					return true;
				}
				Utils.Log("tryAcquireEglSurface failed!\n");
				return false;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			public void releaseEglSurface(GLThread thread)
			{
				if (_outer.mEglOwner == thread)
				{
					_outer.mEglOwner = null;
				}
				NotifyAll();
			}

			public void NotifyAll()
			{
				System.Threading.Monitor.PulseAll(this);
			}

			public void Notify()
			{
				System.Threading.Monitor.Pulse(this);
			}

			public void Wait()
			{
				System.Threading.Monitor.Wait(this);
			}

			private readonly GLThread _outer;

		}

		private static bool LOG_THREADS = false;

		public static int DEBUG_CHECK_GL_ERROR = 1;

		public static int DEBUG_LOG_GL_CALLS = 2;
	}
}
