/*
 * Starts a transport host on one port with ten more ports beside it and attaches the process's
 * command distributor to it. Commands are then sent over the universal transport to check how the
 * distributor answers while it is running and after it has stopped. The host is stopped in
 * finally, so the port is released even when an assertion fails.
 */
using System.Linq;
using BroadcastServiceLib;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.EBroadcastProcess;
using Xunit;

namespace BroadcastServiceLib.Tests
{
    public class ProcessTests
    {
        [Fact]
        public void CommandsAreAnsweredWhileAliveAndRefusedWhenStopped()
        {
            // Enumerable.Range(41910, 10) gives the ports 41910 through 41919.
            var host = new Host(41900, Enumerable.Range(41910, 10).ToArray(), false);
            host.Start();
            try
            {
                var distributor = new Process.CommandDistributor(host, "eBroadcast is stopped");
                // Start returns null when it succeeds, and Stop does the same below.
                Assert.Null(distributor.Start());

                var ping = AbstractProcessCommunicator.SendCommandToUniversalTransport(new PingCommand("ann", "cs"), "127.0.0.1", 41900, 5000);
                Assert.Null(ping.ChannelError);
                Assert.Null(ping.ExceptionMessage);

                // The MailChimp key check runs for real and reports the malformed key.
                var check = AbstractProcessCommunicator.SendCommandToUniversalTransport(
                    new CheckMailChimpSettingsCommand("ann", "cs", "no-dash-key-x"), "127.0.0.1", 41900, 5000);
                Assert.Null(check.ChannelError);
                Assert.Equal("Invalid Api Key.", check.ExceptionMessage);

                Assert.Null(distributor.Stop());
                var refused = AbstractProcessCommunicator.SendCommandToUniversalTransport(new PingCommand("ann", "cs"), "127.0.0.1", 41900, 5000);
                // Once the distributor has stopped, the reply's channel error carries the text
                // given to its constructor. The ?. operator turns a missing error into a failed
                // comparison rather than a NullReferenceException.
                Assert.Equal("eBroadcast is stopped", refused.ChannelError?.Message);
            }
            finally
            {
                host.Stop();
            }
        }
    }
}
