// Stand-in for Android.Service.Wallpaper.WallpaperService: the system (here the host) creates engines
// through OnCreateEngine and calls their callbacks with the engine's surface holder.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Service.Wallpaper
{
	public abstract class WallpaperService : Android.App.Service
	{
		public abstract Engine OnCreateEngine();

		public override IBinder OnBind(Intent intent)
		{
			return new Binder();
		}

		public class Engine : Java.Lang.Object
		{
			public Engine(WallpaperService service)
			{
				SurfaceHolder = new SurfaceView(service).Holder;
			}

			public ISurfaceHolder SurfaceHolder { get; private set; }
			// Stand-in only: set by SetTouchEventsEnabled; the host sends touches only while it is true.
			public bool TouchEventsEnabled { get; private set; }

			public void SetTouchEventsEnabled(bool enabled)
			{
				TouchEventsEnabled = enabled;
			}

			public virtual void OnCreate(ISurfaceHolder surfaceHolder) { }
			public virtual void OnDestroy() { }
			public virtual void OnVisibilityChanged(bool visible) { }
			public virtual void OnTouchEvent(MotionEvent e) { }
			public virtual void OnOffsetsChanged(float xOffset, float yOffset, float xOffsetStep, float yOffsetStep, int xPixelOffset, int yPixelOffset) { }
			public virtual void OnSurfaceCreated(ISurfaceHolder holder) { }
			public virtual void OnSurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height) { }
			public virtual void OnSurfaceDestroyed(ISurfaceHolder holder) { }
		}
	}
}
