/*
 * Base class for the objects that screens bind to: raises PropertyChanged for a named property.
 */
using System;
using System.ComponentModel;

namespace TalmeTia.Common
{
	public class DataContextBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Tells every bound element that the named property has a new value.
		/// </summary>
		public void OnPropertyChanged (string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler (this, new PropertyChangedEventArgs (propertyName));
			}
		}
	}
}
