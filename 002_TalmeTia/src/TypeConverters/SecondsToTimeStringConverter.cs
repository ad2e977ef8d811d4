/*
 * Converts an integer count of seconds to a TimeSpan string, for example 3665 to "01:01:05", and
 * back again.
 */
using System;
using TalmeTia.Common;

namespace TalmeTia.TypeConverters
{
	[System.Serializable]
	public class SecondsToTimeStringConverter : TalmeTia.Elements.UIElement, IValueConverter
	{
		public object Convert(object value, Type targetType)
		{
			int seconds = (int)value;
			return TimeSpan.FromSeconds(seconds).ToString();
		}
		
		public object ConvertBack(object value, Type targetType)
		{	
			string str = (string)value;
			// Casting the total to int drops any fractional seconds.
			return (int)TimeSpan.Parse(str).TotalSeconds;
		}
	}
}
