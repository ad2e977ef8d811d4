/*
 * A page root element whose Title, Class and Ignorable strings are copied unchanged from their
 * XAML attributes by the matching setters.
 */
using System;
using TalmeTia.Loaders;

namespace TalmeTia.Elements
{
	[Serializable]
	public class Page : UIElement
	{
		public string Title { get; set; }
		public string Class { get; set; }
		public string Ignorable { get; set; }
		
		/// <summary>
		/// Only Title is cleared here; Class and Ignorable keep their current values.
		/// </summary>
		public override void SetDefaults()
		{
			Title = null;
			base.SetDefaults();
		}
		
		#region XAML Initialisation Helpers
		public void SetTitleFromString(string str)
		{
			Title = str;
		}

		public void SetClassFromString(string str)
		{
			Class = str;
		}

		public void SetIgnorableFromString(string str)
		{
			Ignorable = str;
		}
		#endregion XAML Initialise Helpers

	}	
}
