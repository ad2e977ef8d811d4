// Stand-in for Android.Content.Context and Intent: the app's assets and private files folders (set
// in HostEnvironment), SharedPreferences, system services and StartActivity (recorded and logged;
// no other app exists to handle an intent).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.Res;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0,
		WorldWriteable = 2
	}

	public class Context : Java.Lang.Object
	{
		public const string WindowService = "window";
		public const string NotificationService = "notification";
		public const string LocationService = "location";

		static readonly Dictionary<string, Java.Lang.Object> sServices = new Dictionary<string, Java.Lang.Object>
		{
			{ WindowService, new Android.Views.WindowManagerImpl() },
			{ NotificationService, new Android.App.NotificationManager() },
			{ LocationService, new Android.Locations.LocationManager() },
		};

		public Context()
		{
			StartedIntents = new List<Intent>();
		}

		public AssetManager Assets { get { return new AssetManager(HostEnvironment.AssetsDir); } }
		public Resources Resources { get { return new Resources(); } }

		public Java.IO.File FilesDir
		{
			get
			{
				if (HostEnvironment.FilesDir == null)
					throw new InvalidOperationException("HostEnvironment.FilesDir is not set");
				Directory.CreateDirectory(HostEnvironment.FilesDir);
				return new Java.IO.File(HostEnvironment.FilesDir);
			}
		}

		// Stand-in only: the intents given to StartActivity, in order.
		public List<Intent> StartedIntents { get; private set; }

		public Stream OpenFileInput(string name)
		{
			return new FileStream(Path.Combine(FilesDir.Path, name), FileMode.Open, FileAccess.Read);
		}

		public Stream OpenFileOutput(string name, FileCreationMode mode)
		{
			// The mode is ignored, so WorldWriteable gives the same file as Private.
			return new FileStream(Path.Combine(FilesDir.Path, name), FileMode.Create, FileAccess.Write);
		}

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			return SharedPreferences.Get(Path.Combine(FilesDir.Path, name + ".xml"));
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			Java.Lang.Object service;
			return sServices.TryGetValue(name, out service) ? service : null;
		}

		public void StartActivity(Intent intent)
		{
			StartedIntents.Add(intent);
			// Never throws ActivityNotFoundException, which Android throws when no installed
			// activity matches the intent.
			Android.Util.Log.Info("ActivityManager", "START " + intent + ": no installed app handles it");
		}
	}

	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionSetWallpaper = "android.intent.action.SET_WALLPAPER";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionChooser = "android.intent.action.CHOOSER";

		public Intent(string action)
		{
			Action = action;
		}

		public string Action { get; private set; }
		public Android.Net.Uri Data { get; private set; }
		// For a chooser: the intent to choose an app for, and the chooser's title.
		public Intent Target { get; private set; }
		public string Title { get; private set; }

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		public static Intent CreateChooser(Intent target, string title)
		{
			return new Intent(ActionChooser) { Target = target, Title = title };
		}

		public override string ToString()
		{
			string s = "Intent { act=" + Action;
			if (Data != null)
				s += " dat=" + Data;
			if (Target != null)
				s += " target=" + Target + " title=" + Title;
			return s + " }";
		}
	}
}
