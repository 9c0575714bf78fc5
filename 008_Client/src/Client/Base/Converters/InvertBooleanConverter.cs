using System;
using System.Globalization;
using System.Windows.Data;

namespace Client.Base.Converters
{
    /// <summary>
    /// Negates a boolean both ways.
    /// </summary>
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is true);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is true);
    }
}
