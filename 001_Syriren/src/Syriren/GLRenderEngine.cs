/*
 * Runs a GL render thread behind surface and visibility callbacks. setRenderer fills in a default
 * EGL config chooser, context factory and window-surface factory where none were set, then builds
 * and starts the AGLThread. Visibility, surface, pause, resume, destroy, render-mode and
 * render-request calls are all forwarded to that thread, so they need setRenderer to have run
 * first. The EGL setters have to come before setRenderer, because checkRenderThreadState throws
 * once the thread exists.
 */
using Android.Opengl;
using Java.Lang;
using Android.Graphics;
using Android.Views;
using MonoAndroidApplication1.Wallpaper;
using MonoAndroidApplication1;
using AGLThread = MonoAndroidApplication1.GLThread;

namespace Syriren 
{
    class GLRenderEngine
    {
        public GLRenderEngine()
        {
        }

        /// <summary>
        /// Becoming visible resumes the render thread and becoming hidden pauses it, so no frames
        /// are drawn while the surface cannot be seen.
        /// </summary>
        public void onVisibilityChanged(bool visible) {
            if (visible) {
                onResume();
            } else {
                onPause();
            }
        }
    
        public void onCreate(ISurfaceHolder surfaceHolder) {
            Utils.Log(TAG, "onCreate()" + this);
        }

        /// <summary>
        /// Blocks the caller until the render thread has exited.
        /// </summary>
        public void onDestroy() {
            Utils.Log(TAG, "onDestroy() "+this);
            mGLThread.requestExitAndWait();
        }

        /// <summary>
        /// Passes the new size to the render thread. Format is not used here.
        /// </summary>
        public void onSurfaceChanged(ISurfaceHolder holder,
                Format format, int width, int height) {
            Utils.Log(TAG, "onSurfaceChanged()");
            mGLThread.onWindowResize(width, height);
        }

        public void onSurfaceCreated(ISurfaceHolder holder) {
            Utils.Log(TAG, "onSurfaceCreated() " + holder);
            mGLThread.surfaceCreated(holder);
        }

        public void onSurfaceDestroyed(ISurfaceHolder holder) {
            Utils.Log(TAG, "onSurfaceDestroyed()");
            mGLThread.surfaceDestroyed();
        }

        /// <summary>
        /// Only takes effect if called before setRenderer, because the wrapper reaches the thread
        /// only when setRenderer constructs it.
        /// </summary>
        public void setGLWrapper(GLWrapper glWrapper) {
            mGLWrapper = glWrapper;
        }

        /// <summary>
        /// The flags are only stored and returned; this class never hands them to the render
        /// thread.
        /// </summary>
        public void setDebugFlags(int debugFlags) {
            mDebugFlags = debugFlags;
        }

        public int getDebugFlags() {
            return mDebugFlags;
        }

        /// <summary>
        /// Calling this a second time throws IllegalStateException, since the thread already
        /// exists.
        /// </summary>
        public void setRenderer(GLSurfaceView.IRenderer renderer) {
            checkRenderThreadState();
            if (mEGLConfigChooser == null) {
                mEGLConfigChooser = new SimpleEGLConfigChooser(true);
            }
            if (mEGLContextFactory == null) {
                mEGLContextFactory = new DefaultContextFactory();
            }
            if (mEGLWindowSurfaceFactory == null) {
                mEGLWindowSurfaceFactory = new DefaultWindowSurfaceFactory();
            }
            mGLThread = new AGLThread(renderer, mEGLConfigChooser,
                    mEGLContextFactory, mEGLWindowSurfaceFactory, mGLWrapper);
            mGLThread.Start();
        }

        public void setEGLContextFactory(EGLContextFactory factory) {
            checkRenderThreadState();
            mEGLContextFactory = factory;
        }

        public void setEGLWindowSurfaceFactory(EGLWindowSurfaceFactory factory) {
            checkRenderThreadState();
            mEGLWindowSurfaceFactory = factory;
        }

        public void setEGLConfigChooser(EGLConfigChooser configChooser) {
            checkRenderThreadState();
            mEGLConfigChooser = configChooser;
        }

        /// <summary>
        /// Shorthand for a SimpleEGLConfigChooser; setRenderer uses the same chooser with depth on
        /// when none has been set.
        /// </summary>
        public void setEGLConfigChooser(bool needDepth) {
            setEGLConfigChooser(new SimpleEGLConfigChooser(needDepth));
        }

        public void setEGLConfigChooser(int redSize, int greenSize, int blueSize,
                int alphaSize, int depthSize, int stencilSize) {
            setEGLConfigChooser(new ComponentSizeChooser(redSize, greenSize,
                blueSize, alphaSize, depthSize, stencilSize));
        }

        /// <summary>
        /// Mode values for setRenderMode and getRenderMode. Both go straight to the render thread,
        /// so they need setRenderer first.
        /// </summary>
        public static int RENDERMODE_WHEN_DIRTY = 0;
        public static int RENDERMODE_CONTINUOUSLY = 1;

        public void setRenderMode(int renderMode) {
            mGLThread.setRenderMode(renderMode);
        }

        public int getRenderMode() {
            return mGLThread.getRenderMode();
        }

        public void requestRender() {
            mGLThread.RequestRender();
        }

        public void onPause() {
            mGLThread.onPause();
        }

        public void onResume() {
            mGLThread.onResume();
        }

        /// <summary>
        /// Wallpaper offset changes are accepted and ignored.
        /// </summary>
        public void onOffsetsChanged(float xOffset, float yOffset, float xStep, float yStep,
                                     int xPixels, int yPixels) {
        }

        /// <summary>
        /// Hands r to the render thread's event queue instead of running it on the caller's thread.
        /// </summary>
        public void queueEvent(Runnable r) {
            mGLThread.queueEvent(r);
        }

        static string TAG = "GLRenderEngine";
        private AGLThread mGLThread;
        private EGLConfigChooser mEGLConfigChooser;
        private EGLContextFactory mEGLContextFactory;
        private EGLWindowSurfaceFactory mEGLWindowSurfaceFactory;
        private GLWrapper mGLWrapper;
        private int mDebugFlags;

        /// <summary>
        /// Guards the configuration setters. Once mGLThread exists, changing the EGL parts would
        /// have no effect, so it throws instead.
        /// </summary>
        private void checkRenderThreadState() {
            if (mGLThread != null) {
                throw new IllegalStateException("setRenderer has already been called for"
                        + " this instance.");
            }
        }
    }
}
