/*
 * Orders rows by keys that SortKey.Create builds from sort descriptions. It checks that a dotted
 * property path is followed into a nested object, that a null object on the path sorts first when
 * ascending, and that a descending direction reverses the order.
 */
using System.ComponentModel;
using System.Linq;
using Client.Base.ViewModels.AbstractLayer;
using Xunit;

namespace Client.Base.Tests
{
    public class SortKeyTests
    {
        /// <summary>
        /// These two row types give SortKey a two-step path, Client.Name, to follow.
        /// </summary>
        private class Owner { public string Name { get; set; } }
        private class Row { public Owner Client { get; set; } public int? Number { get; set; } }

        [Fact]
        public void Rows_are_ordered_by_the_column_path_in_its_direction_with_unset_values_first_when_ascending()
        {
            var rows = new[]
            {
                new Row { Client = new Owner { Name = "b" }, Number = 2 },
                new Row { Client = null, Number = 10 },
                new Row { Client = new Owner { Name = "A" }, Number = 1 },
            };

            var ascending = new[] { new SortDescription("Client.Name", ListSortDirection.Ascending) };
            var descending = new[] { new SortDescription("Number", ListSortDirection.Descending) };

            // Ascending by Client.Name: the row with a null Client comes first, then "A", then
            // "b", giving the numbers 10, 1, 2.
            Assert.Equal(new int?[] { 10, 1, 2 }, rows.OrderBy(r => SortKey.Create(r, ascending)).Select(r => r.Number));
            // Descending by Number: 10, 2, 1.
            Assert.Equal(new int?[] { 10, 2, 1 }, rows.OrderBy(r => SortKey.Create(r, descending)).Select(r => r.Number));
        }
    }
}
