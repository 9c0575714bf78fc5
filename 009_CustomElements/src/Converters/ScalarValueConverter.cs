/*
 * Scales a value by the numeric converter parameter and divides by it on the way back, parsing
 * both through their string form with the binding's culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CustomElements.Converters
{
    public class ScalarValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double num = double.Parse(value.ToString(), culture);
            // No parameter means a factor of 1; value "2" with parameter "0.5" gives 1, and
            // converting back gives 2.
            if (parameter != null)
                num *= double.Parse(parameter.ToString(), culture);
            return num;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double num = double.Parse(value.ToString(), culture);
            if (parameter != null)
                num /= double.Parse(parameter.ToString(), culture);
            return num;
        }
    }
}
