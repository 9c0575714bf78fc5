/*
 * Parses tab-separated server lines with DbDescription.Parse and checks the flag, machine name and
 * display name of each entry. It also checks the list CommonData loads from the program's own
 * file.
 */
using System.Linq;
using Client.Base.Resources;
using Xunit;

namespace Client.Base.Tests
{
    public class ServerListTests
    {
        [Fact]
        public void ServerListLinesBecomeDescriptions_DefaultIsSelected()
        {
            // The blank line between the two entries is skipped, giving two descriptions, and both
            // CRLF and LF line endings are accepted.
            var list = DbDescription.Parse("yes\tHOST\\SQL2019\t10.0.0.5\t15.0\tClinicA\tClinic A\r\n\r\ntrue\tOTHER\t10.0.0.6\t14.0\t\tOther\n");

            Assert.Equal(2, list.Count);
            Assert.False(list[0].IsDefault); // "yes" does not parse as a flag
            Assert.Equal("HOST", list[0].ServerMachineName);
            // TotalName is the full server name followed by the database in parentheses, and
            // ServerMachineName is the part before the backslash.
            Assert.Equal("HOST\\SQL2019 (ClinicA)", list[0].TotalName);
            Assert.True(list[1].IsDefault);
            // When the database field is empty, TotalName is just the server name.
            Assert.Equal("OTHER", list[1].TotalName);

            // The program's own list (SrvDataBases.txt beside the program) selects its default line.
            Assert.Equal("127.0.0.1\\SQLEXPRESS", CommonData.SelectedDbDescription.ServerName);
            Assert.Equal(new[] { "MAIN", "127.0.0.1" }, CommonData.DbDescriptions.Select(d => d.ServerMachineName));
        }
    }
}
