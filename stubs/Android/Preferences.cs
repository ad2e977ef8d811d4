// Stand-in for Android.Preferences: a PreferenceActivity whose preference screen (an XML resource) gives
// Preference objects by key; setting a ListPreference's Value or a CheckBoxPreference's Checked stores
// it in the screen's SharedPreferences, as the settings screen does when the user picks a value.
using System.Collections.Generic;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Preferences
{
	public class Preference : Java.Lang.Object
	{
		internal PreferenceManager Manager;

		public string Key { get; internal set; }
	}

	public class ListPreference : Preference
	{
		public string Value
		{
			get { return Manager.SharedPreferences.GetString(Key, null); }
			set { Manager.SharedPreferences.Edit().PutString(Key, value).Commit(); }
		}
	}

	public class CheckBoxPreference : Preference
	{
		public bool Checked
		{
			get { return Manager.SharedPreferences.GetBoolean(Key, false); }
			set { Manager.SharedPreferences.Edit().PutBoolean(Key, value).Commit(); }
		}
	}

	public class PreferenceManager : Java.Lang.Object
	{
		readonly Context mContext;
		internal readonly Dictionary<string, Preference> Preferences = new Dictionary<string, Preference>();

		internal PreferenceManager(Context context)
		{
			mContext = context;
			// Android names the default file after the package, with "_preferences" added. This
			// stub uses a fixed name.
			SharedPreferencesName = "default_preferences";
		}

		public string SharedPreferencesName { get; set; }
		public ISharedPreferences SharedPreferences { get { return mContext.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private); } }

		public Preference FindPreference(string key)
		{
			Preference p;
			return Preferences.TryGetValue(key, out p) ? p : null;
		}
	}

	public class PreferenceActivity : Activity
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		public PreferenceActivity()
		{
			PreferenceManager = new PreferenceManager(this);
		}

		public PreferenceManager PreferenceManager { get; private set; }

		public void AddPreferencesFromResource(int preferencesResId)
		{
			foreach (var e in XDocument.Load(Resources.GetResourceFile(preferencesResId)).Root.DescendantsAndSelf())
			{
				string key = (string)e.Attribute(AndroidNs + "key");
				if (key == null)
					continue;
				// android:defaultValue is not read, so an unset key gives null or false. Android
				// stores the default when the screen loads.
				Preference p = e.Name.LocalName == "ListPreference" ? new ListPreference()
					: e.Name.LocalName == "CheckBoxPreference" ? (Preference)new CheckBoxPreference() : new Preference();
				p.Key = key;
				p.Manager = PreferenceManager;
				PreferenceManager.Preferences[key] = p;
			}
		}
	}
}
