/*
 * Formats a DateTime for display as abbreviated month, day and year, and returns an empty string
 * for null, for non-DateTime values and for any year before 2000.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Hcai.Converters
{
    public class Date2DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (!(value is DateTime))
            {
                return string.Empty;
            }

            try
            {
                var date = (DateTime)value;

                // ToString uses the current thread culture, not the culture argument. For example,
                // DateTime.MinValue has year 1 and so yields an empty string.
                return date.Year < 2000 ? string.Empty : date.ToString("MMM d, yyyy");
            }
            catch
            {
                return string.Empty;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
