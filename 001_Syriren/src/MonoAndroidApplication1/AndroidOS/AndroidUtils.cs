/*
 * Shared state of the Android layer: the current context, the licence checker and its result, the one GLView
 * that every wallpaper engine draws through, and the window manager that hands it the engines' surfaces.
 */
using Android.Content;
using Syriren;

namespace MonoAndroidApplication1.AndroidOS
{
    public static class AndroidUtils
    {
        private static Vertify mChecker;
        private static GLView mCurrentView;
        private static readonly WindowManager mWindowManager = new WindowManager();

        public static Context Context { get; set; }

        /// <summary>
        /// Created on first use, so Init finds the context that was set before.
        /// </summary>
        public static Vertify Checker
        {
            get
            {
                if (mChecker == null)
                {
                    mChecker = new Vertify();
                }
                return mChecker;
            }
        }

        /// <summary>
        /// Set by the checker when the licence is refused; the renderer then draws the fail image.
        /// </summary>
        public static bool AppFail { get; set; }

        public static GLView GetCurrentView()
        {
            return mCurrentView;
        }

        public static void SetCurrentView(GLView view)
        {
            mCurrentView = view;
        }

        public static WindowManager GetWindowManager()
        {
            return mWindowManager;
        }
    }
}
