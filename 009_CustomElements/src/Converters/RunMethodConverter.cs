/*
 * Lets a multi-binding run an arbitrary delegate: Convert passes the bound values, target type,
 * parameter and culture to Method and returns its result. Deriving from DependencyObject makes
 * Method a dependency property, so it can be bound or set in XAML.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CustomElements.Converters
{
    public class RunMethodConverter : DependencyObject, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Without a delegate the result is null.
            if(Method == null)
            {
                return null;
            }
            return Method(values, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The conversion is one-way only.
            throw new NotSupportedException();
        }

        public Func<object[], Type, object, CultureInfo, object> Method 
        {
            get { return (Func<object[], Type, object, CultureInfo, object>)GetValue(MethodProperty); }
            set { SetValue(MethodProperty, value); }
        }
        public static readonly DependencyProperty MethodProperty =
            DependencyProperty.Register(nameof(Method), typeof(Func<object[], System.Type, object, CultureInfo, object>), typeof(RunMethodConverter));
    }
}
