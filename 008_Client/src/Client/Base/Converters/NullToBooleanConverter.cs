using System;
using System.Globalization;
using System.Windows.Data;

namespace Client.Base.Converters
{
    /// <summary>
    /// True when the value is set.
    /// </summary>
    public class NullToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
