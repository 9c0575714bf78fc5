/*
 * Three WPF value converters for one-way bindings, turning a bool into a Visibility or into its
 * negation. Each one throws NotSupportedException from ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DymoPrint.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // isVisible is true for anything but a boxed true, and true selects Collapsed below:
            // so true gives Visible, while false, null or a non-bool give Collapsed.
            var isVisible = !(value is bool && ((bool)value));

            // An exact, case-sensitive "invert" parameter swaps the two outcomes, e.g. true with
            // "invert" gives Collapsed.
            if ((parameter as string) == "invert")
            {
                isVisible = !isVisible;
            }

            return isVisible ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class BooleanToVisibilityHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same mapping as above, but the hidden case uses Hidden, which keeps the element's
            // layout space.
            var isVisible = !(value is bool && ((bool)value));

            if ((parameter as string) == "invert")
            {
                isVisible = !isVisible;
            }

            return isVisible ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool input counts as false, so it yields true.
            var val = (value is bool) && (bool)value;
            return !val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
