using System;
using System.Globalization;
using System.Windows.Data;
using BackupManagerApp.ViewModels;

namespace BackupManagerApp.Converters
{
    public class ModelStateToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = (ViewModelState)value;
            if (!(parameter is string e))
            {
                return false;
            }
            var negation = e.IndexOf("!") == 0;
            e = e.Replace("!", string.Empty);
            var states = e.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var s in states)
            {
                var state1 = (ViewModelState)Enum.Parse(typeof(ViewModelState), s, true);
                if (state1 == state)
                {
                    return !negation;
                }
            }
            return negation;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
