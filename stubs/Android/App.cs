// Stand-in for Android.App: the manifest attributes, Activity (lifecycle run by the host through the
// Perform* methods; a layout's onClick handlers called by name), Service and NotificationManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public string Permission { get; set; }
		public string Label { get; set; }
		public string Icon { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		/// <summary>
		/// The actions are dropped in this stub, whereas the Xamarin attribute keeps them in its
		/// Actions property.
		/// </summary>
		public IntentFilterAttribute(string[] actions)
		{
		}

		public string Icon { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public string Resource { get; set; }
	}

	public class Activity : Context
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		XElement mLayout;

		public bool IsFinishing { get; private set; }
		// Stand-in only: the views of the window, the content view first.
		public List<View> ContentViews { get; private set; }

		public Activity()
		{
			ContentViews = new List<View>();
		}

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnDestroy() { }

		// Stand-in only: what the system calls, in this order, for the activity's life.
		public void PerformCreate(Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
		}

		public void PerformResume()
		{
			OnResume();
			foreach (var v in ContentViews)
				v.OnWindowFocusChanged(true);
		}

		public void PerformPause()
		{
			foreach (var v in ContentViews)
				v.OnWindowFocusChanged(false);
			OnPause();
		}

		public void PerformDestroy()
		{
			OnDestroy();
			foreach (var v in ContentViews)
				v.DispatchDetachedFromWindow();
			ContentViews.Clear();
		}

		public void SetContentView(int layoutResID)
		{
			// Only the layout XML is kept, for PerformClick; no views are built from it, unlike
			// Android, which inflates the layout into views that become the window's content.
			mLayout = XDocument.Load(Resources.GetResourceFile(layoutResID)).Root;
		}

		public void SetContentView(View view)
		{
			ContentViews.Clear();
			AddContentView(view, null);
		}

		public void AddContentView(View view, ViewGroup.LayoutParams layoutParams)
		{
			ContentViews.Add(view);
			view.DispatchAttachedToWindow();
		}

		// Stand-in only: a tap on the view of the content layout whose onClick handler (or id) is
		// 'name': calls the activity's method exported under the handler's name.
		public void PerformClick(string name)
		{
			var view = mLayout == null ? null : mLayout.DescendantsAndSelf().FirstOrDefault(e =>
				(string)e.Attribute(AndroidNs + "onClick") == name || ((string)e.Attribute(AndroidNs + "id") ?? "").EndsWith("/" + name));
			string handler = view == null ? null : (string)view.Attribute(AndroidNs + "onClick");
			if (handler == null)
				throw new InvalidOperationException("no view with onClick " + name + " in the content layout");
			var method = GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault(m =>
				m.GetCustomAttributes<Java.Interop.ExportAttribute>().Any(a => a.Name == handler));
			if (method == null)
				throw new InvalidOperationException("no method exported as " + handler);
			Android.Util.Log.Info("View", "click " + handler);
			method.Invoke(this, new object[] { new View(this) });
		}

		public void Finish()
		{
			// Only marks the activity as finishing; Android would also go on to pause and destroy
			// it.
			IsFinishing = true;
		}
	}

	public enum StartCommandResult
	{
		Sticky = 1
	}

	[Flags]
	public enum StartCommandFlags
	{
	}

	public abstract class Service : Context
	{
		public virtual void OnCreate() { }
		public virtual void OnDestroy() { }

		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			return StartCommandResult.Sticky;
		}

		public abstract IBinder OnBind(Intent intent);
	}

	public class NotificationManager : Java.Lang.Object
	{
		public void Cancel(int id)
		{
			// Only logs the id; no notification is ever shown here, so nothing is removed.
			Android.Util.Log.Info("NotificationManager", "cancel " + id);
		}
	}
}
