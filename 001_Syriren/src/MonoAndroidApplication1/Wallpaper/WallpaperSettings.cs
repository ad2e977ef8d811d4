/*
 * Presents a preference screen for the wallpaper's settings and keeps a static copy of those
 * settings for the rest of the app to read. On creation the activity calls PrefsReader.Init,
 * points its PreferenceManager at the shared preferences name, loads the preference XML and
 * registers itself as a change listener. Every change then re-reads all four values into
 * PrefsReader. Init must run before ReadPrefs, because ReadPrefs opens the preferences through the
 * context that Init stores.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Preferences;

namespace MonoAndroidApplication1.Wallpaper
{
    [Activity(Label = "Tiny Phone People", Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.Orientation)]
    [IntentFilter(new string[] { "android.intent.action.MAIN" })]
    public class WallpaperSettings : PreferenceActivity, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        public static string SHARED_PREFS_NAME = "TPPPREFS";
        ISharedPreferences mPrefs;
        Android.Preferences.ListPreference mGenderPref;

        protected override void OnCreate(Bundle icicle)
        {
            base.OnCreate(icicle);
            // Opened from the launcher, the screen may run before any wallpaper engine has read the preferences.
            PrefsReader.Init(this);
            // The name is set before the preferences are read and before the XML is loaded, so
            // this screen saves to the same file that PrefsReader reads.
            PreferenceManager.SharedPreferencesName = WallpaperSettings.SHARED_PREFS_NAME;
            mPrefs = PreferenceManager.SharedPreferences;

            // add xml preferences
            AddPreferencesFromResource(Resource.Xml.cube2_settings);
            // Registering here lets edits made on this screen reach PrefsReader at once; OnDestroy
            // undoes it.
            PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this); 
            mGenderPref = (ListPreference)PreferenceManager.FindPreference("selectedscreen");
        }

        protected override void OnResume ()
        {
            base.OnResume ();
        }

        protected override void OnDestroy ()
        {
            // Unregister resource change listener
            PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);

            base.OnDestroy();
        }
       
        // The changed key is ignored, and all four values are read again.
        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            // Read prefs again
            PrefsReader.ReadPrefs();
        }

    }
	/// <summary>
	/// A static class to provide an interface to the preference settings
	/// for the live wallpaper.
	/// </summary>
	public static class PrefsReader
	{
		static Context mCtx;
		static bool Inited = false;
		static string GenderPref = "gender";
		static string DimmerPref = "dimmer";
		static string HousePref = "housefront";
		static string TrackCharacter = "trackcharacter";
		static bool bIsDimmed;
		static bool bHouseFront;
		static bool bTrackCharacter;
		static string Gender;
			
		public static void Init(Context ctx)
		{
			mCtx = ctx;
			// These defaults become the fallbacks for the first ReadPrefs; for example, with no
			// "gender" key stored, Gender stays "male".
			bIsDimmed = false;
			bHouseFront = false;
			Gender = "male";
			bTrackCharacter = false;
			ReadPrefs();
			Inited = true;
		}

		public static void ReadPrefs ()
		{
			var sp = mCtx.GetSharedPreferences (WallpaperSettings.SHARED_PREFS_NAME, FileCreationMode.Private);
			// Each getter passes the cached value as its default, so a missing key keeps the
			// previous value instead of resetting it.
			Gender = sp.GetString (GenderPref, Gender);
			bIsDimmed = sp.GetBoolean (DimmerPref, bIsDimmed);
			bHouseFront = sp.GetBoolean(HousePref, bHouseFront);
			bTrackCharacter = sp.GetBoolean(TrackCharacter, bTrackCharacter);
		}

		private static void WritePrefs() {
			// Writes all four cached values back in a single Commit.
			var sp = mCtx.GetSharedPreferences (WallpaperSettings.SHARED_PREFS_NAME, FileCreationMode.WorldWriteable);
			ISharedPreferencesEditor editor = sp.Edit();
			editor.PutString (GenderPref, Gender);
			editor.PutBoolean(DimmerPref, bIsDimmed);
			editor.PutBoolean(HousePref, bHouseFront);
			editor.PutBoolean(TrackCharacter, bTrackCharacter);
			editor.Commit();
		}
		
		public static bool IsDimmed ()
		{
			return bIsDimmed;
		}
		
		public static bool IsMale ()
		{
			// Exact string match: any other stored value, such as "female", gives false.
			return Gender == "male";
		}

		public static bool ShowHouseFront()
		{
			return bHouseFront;
		}

		public static bool IsTrackCharacter()
		{
			return bTrackCharacter;
		}
	}
}
