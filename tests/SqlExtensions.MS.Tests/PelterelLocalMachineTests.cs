/*
 * Runs PelterelLocalMachine's server search on a machine with no installed server. It checks that
 * the failure arrives through the ServerSearchError event and LastException instead of as a thrown
 * exception, and that no change event is raised. ServerPresent must stay null afterwards.
 */
using System.IO;
using System.Threading.Tasks;
using SqlExtensions.MS;
using Xunit;

namespace SqlExtensions.MS.Tests
{
    public class PelterelLocalMachineTests
    {
        [Fact]
        public async Task SetServerPresent_WithoutInstalledServer_ReportsErrorInsteadOfThrowing()
        {
            // This machine has no SQL Server registry key: the search must end in ServerSearchError.
            var machine = new PelterelLocalMachine();
            ErrorEventArgs reported = null;
            var changed = false;
            machine.ServerSearchError += (s, e) => reported = e;
            machine.ServerPresentChanged += (s, e) => changed = true;

            var search = Task.Run(() => machine.SetServerPresent());
            // The 30-second delay bounds the wait: if the search hangs, the delay task finishes
            // first and Assert.Same fails.
            Assert.Same(search, await Task.WhenAny(search, Task.Delay(30000)));

            Assert.False(changed);
            Assert.Null(machine.ServerPresent);
            Assert.NotNull(reported);
            Assert.Same(machine.LastException, reported.GetException());
            Assert.Equal("MS SQL Server is not installed", machine.LastException.Message);
            Assert.False(machine.RestartSqlServerInstance());
        }
    }
}
