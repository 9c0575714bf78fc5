/*
 * Saves grid column layouts through DataGridConfiguration and reads them back with fresh
 * instances. The first test checks that a layout is keyed by user, view model and template name
 * and is kept in a datagrids.config file beside the assembly. The second overwrites that file with
 * empty or cut-short text, then checks that it reads as no columns and that the next save writes a
 * readable file again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Client.Base.Utils;
using Xunit;

namespace Client.Base.Tests
{
    public class DataGridConfigurationTests
    {
        /// <summary>
        /// An order of -1 marks the columns below that have no place.
        /// </summary>
        private static DataGridColumnInfo Column(string name, bool visible, int order) => new DataGridColumnInfo { Name = name, Visible = visible, Order = order };

        [Fact]
        public void LayoutIsKeptPerUserViewModelAndTemplate()
        {
            var ann = new DataGridConfiguration("ann", "UsersViewModel", "Users");
            ann.SaveColumnInfos(new List<DataGridColumnInfo> { Column("Staff", true, 1), Column("Name", true, 0), Column("Hidden", false, -1), Column("Unplaced", true, -1) });

            // Read back by a new instance, ordered; a visible column without a place is not kept.
            var read = new DataGridConfiguration("ann", "UsersViewModel", "Users").GetColumnInfos();
            // The result is sorted by Order: Hidden (-1), Name (0), Staff (1). Unplaced is visible
            // with order -1 and is dropped, while the hidden column with -1 is kept.
            Assert.Equal(new[] { "Hidden", "Name", "Staff" }, read.Select(c => c.Name));
            Assert.False(read[0].Visible);
            Assert.True(read[2].Visible);

            // Another user or another template gives an empty list, not null.
            Assert.Empty(new DataGridConfiguration("bob", "UsersViewModel", "Users").GetColumnInfos());
            Assert.Empty(new DataGridConfiguration("ann", "UsersViewModel", "Other").GetColumnInfos());

            var path = Path.Combine(Path.GetDirectoryName(typeof(DataGridColumnInfo).Assembly.Location), "datagrids.config");
            Assert.True(File.Exists(path));
        }

        [Fact]
        public void AnEmptyOrCutShortFileReadsAsNoLayoutAndIsWrittenAnew()
        {
            var path = Path.Combine(Path.GetDirectoryName(typeof(DataGridColumnInfo).Assembly.Location), "datagrids.config");
            // Each text is written over the file in turn, and both cases must read as empty and
            // then accept a fresh save.
            foreach (var text in new[] { "", "<root><ann><UsersViewModel>" })
            {
                File.WriteAllText(path, text);
                var ann = new DataGridConfiguration("ann", "UsersViewModel", "Users");
                Assert.Empty(ann.GetColumnInfos());

                ann.SaveColumnInfos(new List<DataGridColumnInfo> { Column("Name", true, 0) });
                Assert.Equal(new[] { "Name" }, new DataGridConfiguration("ann", "UsersViewModel", "Users").GetColumnInfos().Select(c => c.Name));
            }
        }
    }
}
