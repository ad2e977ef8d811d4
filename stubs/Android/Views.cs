// Stand-in for Android.Views: View and SurfaceView (no screen: a surface is only a holder), MotionEvent (one
// pointer), the gesture detectors (flings found from the events; never a pinch), and the window manager's
// display with the size set in HostEnvironment.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3
	}

	public class MotionEvent : Java.Lang.Object
	{
		readonly float mX, mY;

		MotionEvent(long eventTime, MotionEventActions action, float x, float y)
		{
			EventTime = eventTime;
			Action = action;
			mX = x;
			mY = y;
		}

		public long EventTime { get; private set; }
		public MotionEventActions Action { get; private set; }

		public float GetX() { return mX; }
		public float GetY() { return mY; }

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			// downTime and metaState are dropped here. Android's MotionEvent keeps them for its
			// down time and meta state.
			return new MotionEvent(eventTime, action, x, y);
		}
	}

	public class View : Java.Lang.Object
	{
		public interface IOnTouchListener : Android.Runtime.IJavaObject
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public View(Context context)
		{
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
		}

		public ViewStates Visibility { get; set; }

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			return false;
		}

		public virtual void OnWindowFocusChanged(bool hasWindowFocus)
		{
		}

		protected virtual void OnAttachedToWindow()
		{
		}

		protected virtual void OnDetachedFromWindow()
		{
		}

		internal void DispatchAttachedToWindow()
		{
			OnAttachedToWindow();
		}

		internal void DispatchDetachedFromWindow()
		{
			OnDetachedFromWindow();
		}
	}

	public enum ViewStates
	{
		Visible = 0,
		Gone = 8
	}

	public abstract class ViewGroup : View
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;

			public LayoutParams(int width, int height)
			{
			}
		}

		protected ViewGroup(Context context) : base(context)
		{
		}
	}

	public interface ISurfaceHolder : Android.Runtime.IJavaObject
	{
		void AddCallback(ISurfaceHolderCallback callback);
	}

	public interface ISurfaceHolderCallback : Android.Runtime.IJavaObject
	{
		void SurfaceCreated(ISurfaceHolder holder);
		void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height);
		void SurfaceDestroyed(ISurfaceHolder holder);
	}

	// The holder of a window's surface; with no screen it only stands for the surface. The host plays
	// the window system through the stand-in-only CreateSurface/ChangeSurface/DestroySurface, which
	// call the added callbacks.
	public class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
	{
		readonly List<ISurfaceHolderCallback> mCallbacks = new List<ISurfaceHolderCallback>();

		internal SurfaceHolder()
		{
		}

		public void AddCallback(ISurfaceHolderCallback callback)
		{
			// The same callback added twice is called twice here. Android's SurfaceView holder
			// adds a callback only once.
			mCallbacks.Add(callback);
		}

		public void CreateSurface(int width, int height)
		{
			foreach (var c in mCallbacks)
				c.SurfaceCreated(this);
			ChangeSurface(width, height);
		}

		public void ChangeSurface(int width, int height)
		{
			foreach (var c in mCallbacks)
				c.SurfaceChanged(this, Android.Graphics.Format.Rgb565, width, height);
		}

		public void DestroySurface()
		{
			foreach (var c in mCallbacks)
				c.SurfaceDestroyed(this);
		}
	}

	public class SurfaceView : View
	{
		public SurfaceView(Context context) : base(context)
		{
			Holder = new SurfaceHolder();
		}

		public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Holder = new SurfaceHolder();
		}

		public ISurfaceHolder Holder { get; private set; }
	}

	public class GestureDetector : Java.Lang.Object
	{
		/// <summary>
		/// This is in pixels here. Android takes the minimum from ViewConfiguration, scaled by
		/// screen density.
		/// </summary>
		const float MinimumFlingVelocity = 50f;   // pixels per second

		/// <summary>
		/// Only OnFling is declared here. Android's listener also has OnDown, OnScroll,
		/// OnShowPress, OnSingleTapUp and OnLongPress, and the detector calls them.
		/// </summary>
		public interface IOnGestureListener : Android.Runtime.IJavaObject
		{
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
			{
				return false;
			}
		}

		readonly IOnGestureListener mListener;
		MotionEvent mDown, mLast;

		public GestureDetector(IOnGestureListener listener)
		{
			mListener = listener;
		}

		// A fling: the pointer goes up moving at least MinimumFlingVelocity; the velocity is taken
		// between the last two events.
		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.Action)
			{
				case MotionEventActions.Down:
					mDown = mLast = e;
					return false;
				case MotionEventActions.Move:
					mLast = e;
					return false;
				case MotionEventActions.Up:
					if (mDown == null)
						return false;
					float dt = Math.Max(e.EventTime - mLast.EventTime, 1) / 1000f;
					float vx = (e.GetX() - mLast.GetX()) / dt, vy = (e.GetY() - mLast.GetY()) / dt;
					var down = mDown;
					mDown = mLast = null;
					if (Math.Abs(vx) < MinimumFlingVelocity && Math.Abs(vy) < MinimumFlingVelocity)
						return false;
					return mListener.OnFling(down, e, vx, vy);
				default:
					mDown = mLast = null;
					return false;
			}
		}
	}

	public class ScaleGestureDetector : Java.Lang.Object
	{
		public interface IOnScaleGestureListener : Android.Runtime.IJavaObject
		{
		}

		public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
		{
		}

		public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
		{
		}

		// Events have one pointer here, so no pinch is ever in progress.
		public bool IsInProgress { get { return false; } }
		public float CurrentSpan { get { return 0; } }

		public bool OnTouchEvent(MotionEvent e)
		{
			return true;
		}
	}

	public class Display : Java.Lang.Object
	{
		public void GetMetrics(DisplayMetrics outMetrics)
		{
			outMetrics.WidthPixels = HostEnvironment.DisplayWidth;
			outMetrics.HeightPixels = HostEnvironment.DisplayHeight;
		}
	}

	public interface IWindowManager : Android.Runtime.IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		readonly Display mDisplay = new Display();

		public Display DefaultDisplay { get { return mDisplay; } }
	}
}
