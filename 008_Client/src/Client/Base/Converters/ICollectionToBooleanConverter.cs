using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace Client.Base.Converters
{
    /// <summary>
    /// True when the value is a collection with at least one item.
    /// </summary>
    public class ICollectionToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is IEnumerable items && items.GetEnumerator().MoveNext();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
