/*
 * Turns a number into a bool by comparing it with the number in the converter parameter, where a
 * leading '!' inverts the result, and maps a bool back to that number or 0.
 */
using System;
using System.Globalization;
using System.Windows;

namespace CustomElements.Converters
{
    public class NumberToBooleanConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is parsed with the current culture; a missing or unparsable parameter
            // gives false.
            if (parameter is not string param || !double.TryParse(param.TrimStart('!'), out double number))
                return false;
            bool result = System.Convert.ToDouble(value) == number;
            return param.IndexOf('!') == 0 ? !result : result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is not string param || !double.TryParse(param.TrimStart('!'), out double number))
                return 0.0;
            double result = (bool)value ? number : 0;
            if (param.IndexOf('!') == 0)
                result = result != 0 ? 0 : number;
            return result;
        }
    }
}
