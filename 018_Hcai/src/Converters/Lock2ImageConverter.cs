/*
 * Turns a boolean binding value into a pack URI string for a lock image: the locked icon for true,
 * the unlocked icon for false. ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Hcai.Converters
{
    public class Lock2ImageConverter : IValueConverter
    {
        private const string StateResource = @"/Hcai;component/Resources/Images";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing fails for a null or non-bool value.
            if (!((bool)value))
                return @"/Hcai;component/Resources/Images/Unlock-icon.png";
            else
                return @"/Hcai;component/Resources/Images/Lock-icon.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
