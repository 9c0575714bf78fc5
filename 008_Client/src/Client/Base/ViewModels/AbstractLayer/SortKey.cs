/*
 * Builds a comparable key from one row's sorted-column values, so rows can be ordered by several
 * columns at once. Create reads each description's property path from the item and keeps that
 * description's direction beside the value. CompareTo walks the values in description order and
 * returns the first non-zero result, negated for descending columns. It indexes the other key by
 * this key's positions, so both keys need the same description list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Client.Base.ViewModels.AbstractLayer
{
    /// <summary>
    /// The values of the sorted columns of one row, compared column by column in each column's
    /// direction; unset values come first when ascending.
    /// </summary>
    public sealed class SortKey : IComparable<SortKey>, IComparable
    {
        /// <summary>
        /// Parallel arrays: _values[i] was read with the i-th description and is sorted in
        /// _directions[i].
        /// </summary>
        private readonly object[] _values;
        private readonly ListSortDirection[] _directions;

        private SortKey(object[] values, ListSortDirection[] directions)
        {
            _values = values;
            _directions = directions;
        }

        /// <summary>
        /// Reads each description's property path ("Client.Name") from the item.
        /// </summary>
        public static SortKey Create(object item, IList<SortDescription> sortDescriptions) =>
            new SortKey(sortDescriptions.Select(d => ReadPath(item, d.PropertyName)).ToArray(), sortDescriptions.Select(d => d.Direction).ToArray());

        /// <summary>
        /// A property that is missing on the runtime type yields null, and so does a null value
        /// part way along. Example: "Client.Name" on a row whose Client is null returns null at the
        /// next segment.
        /// </summary>
        internal static object ReadPath(object item, string path)
        {
            foreach (var name in path.Split('.'))
            {
                if (item == null)
                    return null;
                item = item.GetType().GetProperty(name)?.GetValue(item);
            }
            return item;
        }

        public int CompareTo(SortKey other)
        {
            for (var i = 0; i < _values.Length; i++)
            {
                // Columns are compared in description order, so a later column only breaks ties
                // left by the earlier ones.
                var result = CompareValues(_values[i], other._values[i]);
                // Negating for descending also moves null values from the front to the end.
                if (result != 0)
                    return _directions[i] == ListSortDirection.Descending ? -result : result;
            }
            return 0;
        }

        int IComparable.CompareTo(object obj) => CompareTo((SortKey)obj);

        private static int CompareValues(object x, object y)
        {
            // Null sorts before any value, and two nulls are equal.
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;
            // Strings, mixed types and values that are not IComparable compare by their ToString
            // text, case-insensitively in the current culture; an int 10 against a long 9 compares
            // "10" with "9" and so sorts first.
            if (x is string || y is string || x.GetType() != y.GetType() || !(x is IComparable))
                return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
            // Only same-typed, comparable, non-string values reach the default comparer.
            return Comparer.Default.Compare(x, y);
        }
    }
}
