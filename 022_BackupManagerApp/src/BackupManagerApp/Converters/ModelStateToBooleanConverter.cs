/*
 * Turns a ViewModelState into a boolean for WPF bindings by checking it against state names given
 * in the converter parameter. Names are split on "||" and parsed without regard to case, and a
 * leading "!" inverts the answer. ConvertBack is not supported.
 */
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
            if (!(parameter is string stateList))
            {
                return false;
            }
            // Every "!" is then removed, not only the leading one. Example: with "!A||B", the list
            // becomes "A||B"; state A gives false and any other state gives true.
            var negation = stateList.IndexOf("!") == 0;
            stateList = stateList.Replace("!", string.Empty);
            var states = stateList.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var s in states)
            {
                var listedState = (ViewModelState)Enum.Parse(typeof(ViewModelState), s, true);
                if (listedState == state)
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
