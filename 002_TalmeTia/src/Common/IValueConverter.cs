/*
 * Converts a value to a requested target type, and converts it back again.
 */
namespace TalmeTia.Common
{
    public interface IValueConverter
    {
        object Convert(object value, System.Type targetType);
        object ConvertBack(object value, System.Type targetType);
    }
}
