/*
 * Keeps one window per wallpaper engine (its holder, format and size) and hands the callbacks of the active
 * engine, the one last resumed or shown, to the GLView that all engines share. Callbacks of other engines
 * are only recorded, so a preview closing does not pause or drop the surface of the engine on screen.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Syriren;

namespace MonoAndroidApplication1.AndroidOS
{
    /// <summary>
    /// Each wallpaper engine registers one window here, and its resume, pause, focus and surface
    /// callbacks arrive keyed by the engine. Find locates the window, and the callback's data is
    /// stored on it. The data is forwarded to the shared view only when that window is mActive.
    /// Activate switches mActive and replays the stored surface, so a window that becomes active
    /// after its surface was created still hands that surface to the view.
    /// </summary>
    public class WindowManager
    {
        /// <summary>
        /// Record of one engine's last known surface: the surface callbacks refresh Holder,
        /// HasSurface, Format and size whether or not the window is active, and Activate replays
        /// them.
        /// </summary>
        public class window
        {
            public window(GLWallpaperService.GLEngine engine, ISurfaceHolder holder)
            {
                Engine = engine;
                Holder = holder;
            }

            public GLWallpaperService.GLEngine Engine { get; private set; }
            public ISurfaceHolder Holder { get; set; }
            /// <summary>
            /// True between OnSurfaceCreated and OnSurfaceDestroyed; Activate replays only a window
            /// that has it.
            /// </summary>
            public bool HasSurface { get; set; }
            public Format Format { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        private readonly List<window> mWindows = new List<window>();
        /// <summary>
        /// The window whose callbacks reach the view; null before the first resume or focus, and
        /// again after that window is removed.
        /// </summary>
        private window mActive;

        /// <summary>
        /// Read from AndroidUtils on every use, not kept, so it follows whichever view is current.
        /// </summary>
        private GLView View
        {
            get { return AndroidUtils.GetCurrentView(); }
        }

        public void AddWindowView(window win)
        {
            mWindows.Add(win);
        }

        public void RemoveWindowView(GLWallpaperService.GLEngine engine)
        {
            // An unregistered engine gives null here; List.Remove then removes nothing, and
            // mActive is cleared only when it was this window.
            var win = Find(engine);
            mWindows.Remove(win);
            if (mActive == win)
            {
                mActive = null;
            }
        }

        public void OnResume(GLWallpaperService.GLEngine engine, ISurfaceHolder holder)
        {
            var win = Find(engine);
            if (win == null)
            {
                return;
            }
            // A null holder keeps the one stored by an earlier surface callback.
            if (holder != null)
            {
                win.Holder = holder;
            }
            // Activated before the view resumes, so on a switch of engine the view already has the
            // new holder and size when it resumes.
            Activate(win);
            View.OnResume(win.Holder);
        }

        public void OnPause(GLWallpaperService.GLEngine engine)
        {
            // An inactive engine pausing, such as a closing preview, leaves the view running for
            // the active one.
            if (IsActive(engine))
            {
                View.OnPause();
            }
        }

        public void OnWindowFocusChanged(GLWallpaperService.GLEngine engine, bool hasFocus)
        {
            var win = Find(engine);
            // Gaining focus makes this window active before the check below, so the view hears the
            // new window's focus; losing focus never changes mActive, and a non-active window
            // losing focus is ignored.
            if (win != null && hasFocus)
            {
                Activate(win);
            }
            if (IsActive(engine))
            {
                View.OnWindowFocusChanged(hasFocus);
            }
        }

        public void OnSurfaceCreated(GLWallpaperService.GLEngine engine, ISurfaceHolder holder)
        {
            var win = Find(engine);
            if (win == null || holder == null)
            {
                return;
            }
            win.Holder = holder;
            // Stored even when inactive, so a later Activate can hand this surface over.
            win.HasSurface = true;
            if (mActive == win)
            {
                View.SetSurfaceHolder(holder);
                View.SurfaceCreated(holder);
            }
        }

        public void OnSurfaceChanged(GLWallpaperService.GLEngine engine, ISurfaceHolder holder, Format format, int width, int height)
        {
            var win = Find(engine);
            if (win == null)
            {
                return;
            }
            win.Holder = holder;
            win.Format = format;
            win.Width = width;
            win.Height = height;
            if (mActive == win)
            {
                View.SurfaceChanged(holder, format, width, height);
            }
        }

        public void OnSurfaceDestroyed(GLWallpaperService.GLEngine engine, ISurfaceHolder holder)
        {
            var win = Find(engine);
            if (win == null)
            {
                return;
            }
            // Cleared first, so Activate does not replay a destroyed surface if this window
            // becomes active before a new one is created.
            win.HasSurface = false;
            if (mActive == win)
            {
                View.SurfaceDestroyed(holder);
            }
        }

        /// <summary>
        /// Makes the window the one the view draws to; its surface and size are handed on again, so the GL
        /// thread rebuilds its surface on the new holder.
        /// </summary>
        private void Activate(window win)
        {
            // Re-activating the same window sends nothing, so repeated focus or resume callbacks
            // do not rebuild the surface.
            if (mActive == win)
            {
                return;
            }
            mActive = win;
            Utils.Log("WindowManager", "active window: " + win.Engine);
            if (win.HasSurface)
            {
                View.SetSurfaceHolder(win.Holder);
                View.SurfaceCreated(win.Holder);
                // A window whose surface exists but has had no OnSurfaceChanged yet (width and
                // height 0) gets only SurfaceCreated; its size follows when OnSurfaceChanged
                // arrives while it is active.
                if (win.Width > 0 && win.Height > 0)
                {
                    View.SurfaceChanged(win.Holder, win.Format, win.Width, win.Height);
                }
            }
        }

        private bool IsActive(GLWallpaperService.GLEngine engine)
        {
            // With mActive null, every engine counts as inactive.
            return mActive != null && mActive.Engine == engine;
        }

        private window Find(GLWallpaperService.GLEngine engine)
        {
            // The first window registered for this engine, or null when it has none; a second
            // AddWindowView for the same engine leaves the later entry unreachable here.
            return mWindows.Find(w => w.Engine == engine);
        }
    }
}
