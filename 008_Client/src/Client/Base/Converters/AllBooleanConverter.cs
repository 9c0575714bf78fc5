using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Client.Base.Converters
{
    /// <summary>
    /// True when every bound value is true; an unset or non-boolean value counts as false.
    /// </summary>
    public class AllBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => values.All(value => value is true);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
