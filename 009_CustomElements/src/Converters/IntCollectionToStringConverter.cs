/*
 * Converts between a sequence of ints and separated text for two-way bindings, writing with "; "
 * and reading back either ';' or ','.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CustomElements.Converters
{
    public class IntCollectionToStringConverter : IValueConverter
    {
        private readonly char[] separator = ";,".ToCharArray();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not an IEnumerable<int>, including null, converts to null.
            if (!(value is IEnumerable<int> ints))
                return null;
            return string.Join($"{separator[0]} ", ints);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<int> res = new();
            string text = value as string ?? string.Empty;
            // int.TryParse tolerates the space Convert adds and rejects bad or empty tokens, which
            // are dropped, so "1; x,3" gives 1 and 3.
            foreach (string numText in text.Split(separator))
            {
                if (int.TryParse(numText, out int num))
                    res.Add(num);
            }
            return res.AsEnumerable();
        }
    }
}
