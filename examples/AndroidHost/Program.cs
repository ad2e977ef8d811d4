/*
 * Plays the phone's part for the app in 001_Syriren, and no more: it sets what the phone provides
 * (Android.HostEnvironment), starts one of the app's components the way Android would, runs the main
 * looper on the main thread, and turns commands read from standard input, one a line, into the
 * system's callbacks (touches, launcher offsets, visibility, surface size, clicks, preference changes).
 *
 *   AndroidHost MODE [--assets DIR] [--files DIR] [--size WxH] [--location LAT,LON]
 *   MODE: wallpaper | launcher | settings | service | game
 *   commands: wait SECONDS, tap X Y, fling left|right, offset X, hide, show, resize W H,
 *             preview, endpreview, click NAME, pref KEY VALUE, quit
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Service.Wallpaper;
using Android.Util;
using Android.Views;
using MonoAndroidApplication1;
using MonoAndroidApplication1.AndroidOS;
using MonoAndroidApplication1.Wallpaper;
using Syriren;

namespace AndroidHost
{
	// One component started as Android starts it; Command gets each input line's words on the main thread.
	abstract class Mode
	{
		public abstract void Start();
		public abstract void Command(string[] words);
		public abstract void Stop();
		public bool Finished { get; protected set; }

		protected static float F(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		protected static void Say(string msg)
		{
			Log.Info("host", msg);
		}
	}

	static class Program
	{
		static Mode sMode;

		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				return Usage();
			}
			string root = FindRoot();
			HostEnvironment.AssetsDir = root == null ? null : System.IO.Path.Combine(root, "001_Syriren", "Assets");
			HostEnvironment.ResourcesDir = root == null ? null : System.IO.Path.Combine(root, "001_Syriren", "Resources");
			HostEnvironment.FilesDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "AndroidHost", "files");
			HostEnvironment.ResourceClass = typeof(Resource);
			for (int i = 1; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--assets": HostEnvironment.AssetsDir = System.IO.Path.GetFullPath(args[i + 1]); break;
					case "--files": HostEnvironment.FilesDir = System.IO.Path.GetFullPath(args[i + 1]); break;
					case "--size":
						var wh = args[i + 1].Split('x');
						HostEnvironment.DisplayWidth = int.Parse(wh[0]);
						HostEnvironment.DisplayHeight = int.Parse(wh[1]);
						break;
					case "--location":
						var ll = args[i + 1].Split(',');
						HostEnvironment.LastKnownLocation = new Android.Locations.Location("network")
						{
							Latitude = double.Parse(ll[0], CultureInfo.InvariantCulture),
							Longitude = double.Parse(ll[1], CultureInfo.InvariantCulture)
						};
						break;
					default: return Usage();
				}
			}
			switch (args[0])
			{
				case "wallpaper": sMode = new WallpaperMode(); break;
				case "launcher": sMode = new LauncherMode(); break;
				case "settings": sMode = new SettingsMode(); break;
				case "service": sMode = new ServiceMode(); break;
				case "game": sMode = new GameMode(); break;
				default: return Usage();
			}
			Log.Info("host", args[0] + ": assets " + HostEnvironment.AssetsDir + ", files " + HostEnvironment.FilesDir
				+ ", display " + HostEnvironment.DisplayWidth + "x" + HostEnvironment.DisplayHeight);

			var handler = new Handler();
			handler.Post(new Java.Lang.Runnable(sMode.Start));
			var reader = new System.Threading.Thread(() => ReadCommands(handler)) { IsBackground = true };
			reader.Start();
			Looper.MainLooper.Loop();
			Log.Info("host", "done");
			return 0;
		}

		// Reads the commands; each one runs on the main thread in turn, while 'wait' lets the looper run.
		static void ReadCommands(Handler handler)
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
				{
					continue;
				}
				if (words[0] == "quit")
				{
					break;
				}
				if (words[0] == "wait")
				{
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
					continue;
				}
				string command = line;
				handler.Post(new Java.Lang.Runnable(() =>
				{
					if (sMode.Finished)
					{
						return;
					}
					try
					{
						Log.Info("host", "> " + command);
						sMode.Command(words);
					}
					catch (Exception e)
					{
						Log.Error("host", command + ": " + e.Message);
					}
				}));
			}
			handler.Post(new Java.Lang.Runnable(() =>
			{
				sMode.Stop();
				Looper.MainLooper.Quit();
			}));
		}

		static string FindRoot()
		{
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (File.Exists(System.IO.Path.Combine(dir.FullName, "Syriren.sln")))
					{
						return dir.FullName;
					}
				}
			}
			return null;
		}

		static int Usage()
		{
			Console.Error.WriteLine("usage: AndroidHost wallpaper|launcher|settings|service|game [--assets DIR] [--files DIR] [--size WxH] [--location LAT,LON]");
			Console.Error.WriteLine("commands on stdin: wait S, tap X Y, fling left|right, offset X, hide, show, resize W H, preview, endpreview, click NAME, pref KEY VALUE, quit");
			return 2;
		}
	}

	// The live wallpaper: the system binds the service, asks it for an engine and gives the engine its surface.
	class WallpaperMode : Mode
	{
		GLWallpaperService mService;
		WallpaperService.Engine mEngine;
		WallpaperService.Engine mPreview;
		SettingsMode mSettings;
		int mWidth = HostEnvironment.DisplayWidth, mHeight = HostEnvironment.DisplayHeight;

		public override void Start()
		{
			mService = new GLWallpaperService();
			mService.OnCreate();
			mEngine = Open();
		}

		WallpaperService.Engine Open()
		{
			var engine = mService.OnCreateEngine();
			engine.OnCreate(engine.SurfaceHolder);
			engine.OnSurfaceCreated(engine.SurfaceHolder);
			engine.OnSurfaceChanged(engine.SurfaceHolder, Format.Rgb565, mWidth, mHeight);
			engine.OnVisibilityChanged(true);
			return engine;
		}

		void Close(WallpaperService.Engine engine)
		{
			engine.OnVisibilityChanged(false);
			engine.OnSurfaceDestroyed(engine.SurfaceHolder);
			engine.OnDestroy();
		}

		WallpaperService.Engine Shown
		{
			get { return mPreview ?? mEngine; }
		}

		public override void Command(string[] w)
		{
			switch (w[0])
			{
				case "tap":
					Touch(MotionEventActions.Down, F(w[1]), F(w[2]), 0);
					Touch(MotionEventActions.Up, F(w[1]), F(w[2]), 50);
					break;
				case "fling":
					float from = mWidth * (w[1] == "left" ? 0.75f : 0.25f), to = mWidth - from, y = mHeight / 2;
					Touch(MotionEventActions.Down, from, y, 0);
					Touch(MotionEventActions.Move, (from + to) / 2, y, 50);
					Touch(MotionEventActions.Up, to, y, 100);
					break;
				case "offset":
					Shown.OnOffsetsChanged(F(w[1]), 0, 0.25f, 0, -(int)(F(w[1]) * mWidth), 0);
					break;
				case "hide":
					Shown.OnVisibilityChanged(false);
					break;
				case "show":
					Shown.OnVisibilityChanged(true);
					break;
				case "resize":
					mWidth = HostEnvironment.DisplayWidth = int.Parse(w[1]);
					mHeight = HostEnvironment.DisplayHeight = int.Parse(w[2]);
					Shown.OnSurfaceChanged(Shown.SurfaceHolder, Format.Rgb565, mWidth, mHeight);
					break;
				case "preview":
					// The wallpaper chooser's preview: a second engine over the home screen's.
					mEngine.OnVisibilityChanged(false);
					mPreview = Open();
					break;
				case "endpreview":
					Close(mPreview);
					mPreview = null;
					mEngine.OnVisibilityChanged(true);
					break;
				case "pref":
					// The settings screen, opened from the wallpaper's chooser, in the same process.
					if (mSettings == null)
					{
						mSettings = new SettingsMode();
						mSettings.Start();
					}
					mSettings.Command(w);
					break;
				default:
					throw new ArgumentException("unknown command");
			}
		}

		long mDownTime;

		void Touch(MotionEventActions action, float x, float y, long after)
		{
			if (action == MotionEventActions.Down)
			{
				mDownTime = SystemClock.UptimeMillis();
			}
			if (Shown.TouchEventsEnabled)
			{
				Shown.OnTouchEvent(MotionEvent.Obtain(mDownTime, mDownTime + after, action, x, y, 0));
			}
		}

		public override void Stop()
		{
			if (mSettings != null)
			{
				mSettings.Stop();
			}
			if (mPreview != null)
			{
				Close(mPreview);
			}
			Close(mEngine);
			mService.OnDestroy();
		}
	}

	// The launcher icon's screen: layout Main and its buttons.
	class LauncherMode : Mode
	{
		InfoActivity mActivity;

		public override void Start()
		{
			mActivity = new InfoActivity();
			mActivity.PerformCreate(null);
			mActivity.PerformResume();
		}

		public override void Command(string[] w)
		{
			if (w[0] != "click")
			{
				throw new ArgumentException("unknown command");
			}
			mActivity.PerformClick(w[1]);
			if (mActivity.IsFinishing)
			{
				Say("activity finished");
				Stop();
				Finished = true;
			}
		}

		public override void Stop()
		{
			if (!Finished)
			{
				mActivity.PerformPause();
				mActivity.PerformDestroy();
			}
		}
	}

	// The wallpaper's settings screen: its preference screen, changed as a user would.
	class SettingsMode : Mode
	{
		WallpaperSettings mActivity;

		public override void Start()
		{
			mActivity = new WallpaperSettings();
			mActivity.PerformCreate(null);
			mActivity.PerformResume();
		}

		public override void Command(string[] w)
		{
			if (w[0] != "pref")
			{
				throw new ArgumentException("unknown command");
			}
			// What the preference's widget does when the user picks a value.
			var pref = mActivity.PreferenceManager.FindPreference(w[1]);
			if (pref is CheckBoxPreference)
			{
				((CheckBoxPreference)pref).Checked = bool.Parse(w[2]);
				Say(w[1] + " is " + ((CheckBoxPreference)pref).Checked);
			}
			else if (pref is ListPreference)
			{
				((ListPreference)pref).Value = w[2];
				Say(w[1] + " is " + ((ListPreference)pref).Value);
			}
			else
			{
				throw new ArgumentException("no preference " + w[1] + " on the settings screen");
			}
		}

		public override void Stop()
		{
			mActivity.PerformPause();
			mActivity.PerformDestroy();
		}
	}

	// The house's local service: started, bound by a client that locks and unlocks the simulation, destroyed.
	class ServiceMode : Mode
	{
		LocalService mService;

		public override void Start()
		{
			var intent = new Intent("monoandroidapplication1.androidos.LocalService");
			mService = new LocalService();
			mService.OnCreate();
			mService.OnStartCommand(intent, 0, 1);
			var binder = (LocalService.LocalBinder)mService.OnBind(intent);
			var service = binder.GetService();
			Say("bound: " + service);
			var house = service.LockSimulation();
			Say("locked the simulation: " + house);
			service.UnlockSimulation();
			Say("unlocked the simulation");
		}

		public override void Command(string[] w)
		{
			throw new ArgumentException("unknown command");
		}

		public override void Stop()
		{
			mService.OnDestroy();
			Say("service destroyed");
		}
	}

	// The stand-alone game: Activity1 is created and resumed, and the window system gives its view a
	// surface; taps go to the view as touches, hide and show take the window's focus away and back.
	class GameMode : Mode
	{
		Activity1 mActivity;
		SurfaceHolder mHolder;

		View GameView
		{
			get { return mActivity.ContentViews[0]; }
		}

		public override void Start()
		{
			mActivity = new Activity1();
			mActivity.PerformCreate(null);
			mActivity.PerformResume();
			mHolder = (SurfaceHolder)((SurfaceView)GameView).Holder;
			mHolder.CreateSurface(HostEnvironment.DisplayWidth, HostEnvironment.DisplayHeight);
		}

		public override void Command(string[] w)
		{
			switch (w[0])
			{
				case "tap":
					long down = SystemClock.UptimeMillis();
					GameView.OnTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, F(w[1]), F(w[2]), 0));
					GameView.OnTouchEvent(MotionEvent.Obtain(down, down + 50, MotionEventActions.Up, F(w[1]), F(w[2]), 0));
					break;
				case "hide":
					mActivity.PerformPause();
					break;
				case "show":
					mActivity.PerformResume();
					break;
				case "resize":
					HostEnvironment.DisplayWidth = int.Parse(w[1]);
					HostEnvironment.DisplayHeight = int.Parse(w[2]);
					mHolder.ChangeSurface(HostEnvironment.DisplayWidth, HostEnvironment.DisplayHeight);
					break;
				default:
					throw new ArgumentException("unknown command");
			}
		}

		public override void Stop()
		{
			mActivity.PerformPause();
			mHolder.DestroySurface();
			mActivity.PerformDestroy();
		}
	}
}
