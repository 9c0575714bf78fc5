using System;
using System.Globalization;
using System.Windows.Data;

namespace Client.Base.Converters
{
    /// <summary>
    /// True when the value's text is neither null nor empty; the parameter "invert" turns it
    /// round, so an empty text gives true.
    /// </summary>
    public class NullAndEmptyToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hasText = !string.IsNullOrEmpty(value?.ToString());
            return string.Equals(parameter as string, "invert", StringComparison.OrdinalIgnoreCase) ? !hasText : hasText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
