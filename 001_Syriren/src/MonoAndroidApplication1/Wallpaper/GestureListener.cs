using Android.Views;
using System;

namespace MonoAndroidApplication1.Wallpaper
{
	internal class GestureListener : GestureDetector.SimpleOnGestureListener
	{
		private readonly WallpaperScrollManager _scrollManager;

		internal GestureListener(WallpaperScrollManager scrolly)
		{
			_scrollManager = scrolly;
		}

		public override bool OnFling(MotionEvent paramMotionEvent1, MotionEvent paramMotionEvent2, float paramFloat1, float paramFloat2)
		{
			try
			{
				if (Math.Abs(paramMotionEvent1.GetY() - paramMotionEvent2.GetY()) > 250f)
				{
					return false;
				}
				if (paramMotionEvent1.GetX() - paramMotionEvent2.GetX() > 25f && Math.Abs(paramFloat1) > 200f)
				{
					_scrollManager.GoRight();
				}
				else if (paramMotionEvent2.GetX() - paramMotionEvent1.GetX() > 25f && Math.Abs(paramFloat1) > 200f)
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
