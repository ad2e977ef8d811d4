/*
 * Turns horizontal flings into wallpaper page changes: a leftward fling calls GoRight and a
 * rightward one calls GoLeft, if vertical drift is at most 250 pixels and horizontal speed exceeds
 * 200.
 */
using Android.Views;
using System;

namespace MonoAndroidApplication1.Wallpaper
{
	internal class GestureListener : GestureDetector.SimpleOnGestureListener
	{
		private readonly WallpaperScrollManager _scrollManager;

		internal GestureListener(WallpaperScrollManager scrollManager)
		{
			_scrollManager = scrollManager;
		}

		public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			try
			{
				// Every path returns false, so the fling is never reported as consumed, and
				// exceptions from the scroll manager are swallowed.
				if (Math.Abs(e1.GetY() - e2.GetY()) > 250f)
				{
					return false;
				}
				if (e1.GetX() - e2.GetX() > 25f && Math.Abs(velocityX) > 200f)
				{
					_scrollManager.GoRight();
				}
				else if (e2.GetX() - e1.GetX() > 25f && Math.Abs(velocityX) > 200f)
				{
					_scrollManager.GoLeft();
				}
				return false;
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
