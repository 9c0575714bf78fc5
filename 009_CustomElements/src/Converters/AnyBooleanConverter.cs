using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CustomElements.Converters
{
    /// <summary>
    /// Multi-binding converter: true when at least one of the bound values is true.
    /// </summary>
    public class AnyBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values != null && values.OfType<bool>().Any(value => value);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
