/*
 * Steps the GL engine's offset left or right between five fixed stops from 0 to 1. Each step maps
 * the current offset to a stop index, reinitializes the one shared ScrollMovement to animate from
 * that offset to the neighbouring stop, and installs it as the engine's auto-scroller. At either
 * end a step does nothing.
 */
using GLEngine = Syriren.GLWallpaperService.GLEngine;
using MonoAndroidApplication1.Wallpaper;

namespace MonoAndroidApplication1.Wallpaper
{
    public class WallpaperScrollManager
    {
        readonly GLEngine _glEngine;

        private readonly float[] _Stages = { 0.0f, 0.25f, 0.50f, 0.75f, 1.0f };

        private ScrollMovement Scroller;

        public WallpaperScrollManager(GLEngine glEngine)
        {
            _glEngine = glEngine;

            Scroller = new ScrollMovement();
        }

        public void GoRight()
        {
            int index = DetermineIndexFromOffset();

            if (index == _Stages.Length - 1) { return; }

            Scroller.Init(_glEngine.Offset, _Stages[index + 1], 0.0f, 0.4f, _glEngine.SetOffset);
            _glEngine.SetAutoScroller(Scroller);
        }

        public void GoLeft()
        {
            int index = DetermineIndexFromOffset();

            if (index == 0) { return; }

            Scroller.Init(_glEngine.Offset, _Stages[index - 1], 0.0f, 0.4f, _glEngine.SetOffset);
            _glEngine.SetAutoScroller(Scroller);
        }

        /// <summary>
        /// Each band is 1/5 wide, so the result is the last i with Offset &gt;= 0.2*i. For example,
        /// an Offset of 0.5 gives 2 and an Offset of 0.79 gives 3.
        /// </summary>
        private int DetermineIndexFromOffset()
        {
            int index = 0;

            float size = 1.0f / _Stages.Length;
            float pos = 0.0f;

            for (int i = 0; i < _Stages.Length; i++)
            {
                if (_glEngine.Offset >= pos)
                {
                    index = i;
                }
                
                pos += size;
            }
            
            return index;
        }
    }
}
