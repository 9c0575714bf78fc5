/*
 * Sizes a Grid row or column from a bound collection: a non-empty ICollection gives one star, and
 * anything else, including null, gives zero pixels.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Hcai.Converters
{
    public class GridHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool val = false;
            if (value is ICollection)
                val = ((ICollection)value)?.Count > 0;
            // The string "invert" as the converter parameter swaps the two outcomes, so an empty
            // list then gets one star.
            if (parameter as string == "invert")
                val = !val;
            return val
                ? new GridLength(1, GridUnitType.Star)
                : new GridLength(0, GridUnitType.Pixel);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
