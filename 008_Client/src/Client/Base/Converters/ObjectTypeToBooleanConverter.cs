using System;
using System.Globalization;
using System.Windows.Data;

namespace Client.Base.Converters
{
    /// <summary>
    /// False when the value's type name equals the parameter, e.g. the menu link of the page that
    /// is already shown; true otherwise.
    /// </summary>
    public class ObjectTypeToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.GetType().Name != parameter?.ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
