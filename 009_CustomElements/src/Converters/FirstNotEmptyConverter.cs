using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CustomElements.Converters
{
    /// <summary>
    /// Gives the first value whose text is not empty, or null when there is none.
    /// </summary>
    public class FirstNotEmptyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values?.Select(item => item as string ?? item?.ToString()).FirstOrDefault(item => !string.IsNullOrEmpty(item));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
