// Stand-in for Android.Content.ISharedPreferences: string and boolean settings kept in an XML file
// in the files folder, so they survive a restart; one instance per file, listeners told on Commit.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
	public interface ISharedPreferences : Android.Runtime.IJavaObject
	{
		string GetString(string key, string defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
		void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
		void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
	}

	public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		bool Commit();
	}

	public interface ISharedPreferencesOnSharedPreferenceChangeListener
	{
		void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
	}

	class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> sFiles = new Dictionary<string, SharedPreferences>();

		readonly string mPath;
		readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> mListeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

		public static SharedPreferences Get(string path)
		{
			lock (sFiles)
			{
				SharedPreferences prefs;
				if (!sFiles.TryGetValue(path, out prefs))
					sFiles[path] = prefs = new SharedPreferences(path);
				return prefs;
			}
		}

		SharedPreferences(string path)
		{
			mPath = path;
			if (!File.Exists(path))
				return;
			foreach (var e in XDocument.Load(path).Root.Elements())
			{
				string key = (string)e.Attribute("name");
				// Only boolean and string entries are told apart; any other element, such as an
				// int or float entry in Android's format, is read as its text.
				if (e.Name == "boolean")
					mValues[key] = (bool)e.Attribute("value");
				else
					mValues[key] = e.Value;
			}
		}

		object Value(string key)
		{
			lock (mValues)
			{
				object v;
				return mValues.TryGetValue(key, out v) ? v : null;
			}
		}

		public string GetString(string key, string defValue)
		{
			return (string)Value(key) ?? defValue;
		}

		public bool GetBoolean(string key, bool defValue)
		{
			object v = Value(key);
			return v == null ? defValue : (bool)v;
		}

		public ISharedPreferencesEditor Edit()
		{
			return new Editor(this);
		}

		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
		{
			lock (mListeners)
				mListeners.Add(listener);
		}

		public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
		{
			lock (mListeners)
				mListeners.Remove(listener);
		}

		bool Commit(Dictionary<string, object> changes)
		{
			var changed = new List<string>();
			lock (mValues)
			{
				foreach (var kv in changes)
				{
					if (!Equals(Value(kv.Key), kv.Value))
						changed.Add(kv.Key);
					mValues[kv.Key] = kv.Value;
				}
				var root = new XElement("map", mValues.Select(kv => kv.Value is bool
					? new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", (bool)kv.Value ? "true" : "false"))
					: new XElement("string", new XAttribute("name", kv.Key), kv.Value)));
				new XDocument(root).Save(mPath);
			}
			ISharedPreferencesOnSharedPreferenceChangeListener[] listeners;
			lock (mListeners)
				listeners = mListeners.ToArray();
			// Listeners run on the thread that called Commit, whereas Android runs them on the
			// main thread.
			foreach (string key in changed)
				foreach (var l in listeners)
					l.OnSharedPreferenceChanged(this, key);
			// A failed save throws from XDocument.Save instead of returning false as Android's
			// commit does.
			return true;
		}

		class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences mPrefs;
			readonly Dictionary<string, object> mChanges = new Dictionary<string, object>();

			public Editor(SharedPreferences prefs)
			{
				mPrefs = prefs;
			}

			public ISharedPreferencesEditor PutString(string key, string value)
			{
				mChanges[key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value)
			{
				mChanges[key] = value;
				return this;
			}

			public bool Commit()
			{
				return mPrefs.Commit(mChanges);
			}
		}
	}
}
