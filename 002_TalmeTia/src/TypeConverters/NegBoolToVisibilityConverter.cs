/*
 * Inverse mapping: false gives Visible and true gives Collapsed; ConvertBack returns false only
 * for Visible. targetType is ignored in both directions.
 */
using TalmeTia.Common;
using TalmeTia.Elements;
using System;

namespace TalmeTia.TypeConverters
{
	[Serializable]
	public class NegBoolToVisibilityConverter :
		UIElement,
		IValueConverter
	{

		public object Convert(object value, Type targetType)
		{
			var source = !(bool)value;

				return source ? VisibilityType.Visible : VisibilityType.Collapsed;
		}
		public object ConvertBack(object value, Type targetType)
		{
			var source = (VisibilityType)value;

				return source == VisibilityType.Visible ? false : true;
		}

	}
}
