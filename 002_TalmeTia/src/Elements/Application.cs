/*
 * Root of a project's application definition (App.xaml); the loader makes it the parent of
 * every page, so its resources and styles are found from them.
 */
using System;

namespace TalmeTia.Elements
{
	[Serializable]
	public class Application : UIElement
	{
		public string Class { get; set; }
		public string Ignorable { get; set; }

		public void SetClassFromString(string str)
		{
			Class = str;
		}

		public void SetIgnorableFromString(string str)
		{
			Ignorable = str;
		}
	}
}
