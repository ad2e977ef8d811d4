// Stand-in for what the phone itself provides to the app (folders, screen, location, resources).
// Set by the host example (examples/AndroidHost) or by a test.
using System;

namespace Android
{
	// Stand-in only: what the phone would provide, set by the host example or a test.
	public static class HostEnvironment
	{
		public static string AssetsDir;          // the app's assets folder (001_Syriren/Assets)
		public static string FilesDir;           // the app's private files folder (save game, SharedPreferences files)
		public static int DisplayWidth = 480, DisplayHeight = 800;
		public static Android.Locations.Location LastKnownLocation;   // null: no location known
		public static Type ResourceClass;        // the app's Resource class (MonoAndroidApplication1.Resource), for ids -> names
		public static string ResourcesDir;       // the app's Resources folder (001_Syriren/Resources)
	}
}
