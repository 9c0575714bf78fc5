/*
 * Tests the universal transport end to end on loopback. A Host listens on port 41300 with twenty
 * more ports, 41301 to 41320. PingDistributor registers handlers for the single and batch ping
 * descriptors, and the process communicators send commands and read the answers. A single command
 * is answered once and its channel closes; a batch passes through AnswerBatch once per command,
 * and the channel waits until the last one. After Stop the unalive handlers answer with the
 * stopped message. Other tests cover descriptor-to-type mapping, command byte round trips, charge
 * status names and how channel errors are reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BaseCommunications.TCP.AbstractLayer;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.EBroadcastProcess;
using UniversalInfrastructure.Communication.OhipProcess.Enums;
using Xunit;

namespace UniversalInfrastructure.Tests
{
    /// <summary>
    /// A process-side distributor as a service process builds one: an alive and an unalive handler per descriptor.
    /// </summary>
    internal class PingDistributor : AbstractDataDistributor
    {
        /// <summary>
        /// Descriptors are the full names of the command types, and the host routes a transfer to a
        /// handler by them.
        /// </summary>
        public static readonly string Single = typeof(PingCommand).FullName;
        public static readonly string Batch = typeof(BatchCommand<PingCommand>).FullName;

        /// <summary>
        /// The text given to the base is the message that UnAliveCommonHandler returns while
        /// stopped, as the stop test checks.
        /// </summary>
        public PingDistributor(IUniversalTransportManager manager) : base(manager, "Ping process is stopped")
        {
            // Each descriptor has a handler in both arrays, so a command of either kind gets an
            // answer whether the process runs or is stopped.
            AliveDataDistributorItems = new[] { new DataDistributorItem(Single, Answer), new DataDistributorItem(Batch, AnswerBatch) };
            UnaliveDataDistributorItems = new[] { new DataDistributorItem(Single, UnAliveCommonHandler), new DataDistributorItem(Batch, UnAliveCommonHandler) };
        }

        /// <summary>
        /// Appends pong to the user name and keeps the connection string, so an answer can be told
        /// apart from its request.
        /// </summary>
        private static PingCommand Pong(AbstractProcessCommand command) => new PingCommand(command.UserName + " pong", command.ConnectionString);

        /// <summary>
        /// Reads the ping from the transfer data and replies on the same channel and descriptor;
        /// transmitAndClose ends the exchange after this one reply.
        /// </summary>
        private TransferResponseCommand Answer(TransferCommand command)
        {
            var ping = AbstractProcessCommunicator.CommandFromByteArray<PingCommand>(command.Data);
            return new TransferResponseCommand(command.ChannelId, command.Descriptor, ChannelBehavior.transmitAndClose,
                AbstractProcessCommunicator.CommandToByteArray(Pong(ping)));
        }

        /// <summary>
        /// Runs once per command of a batch on the same channel, and the batch manager keeps the
        /// position between calls. For a batch of three, CurrentIndex is 1 after the first
        /// GetNextCommand and 2 after the second, so those replies use transmitAndWait. After the
        /// third, CurrentIndex equals Length 3, so that reply closes the channel.
        /// </summary>
        private TransferResponseCommand AnswerBatch(TransferCommand command)
        {
            var manager = GetCommandBatchManager<PingCommand>(command, out _);
            // A null manager means the data could not be read as a batch of pings; the error uses
            // the base class's NotValidBatch text.
            if (manager == null)
                throw new InvalidOperationException(NotValidBatch);
            var next = manager.GetNextCommand();
            var last = manager.CurrentIndex == manager.Commands.Length;
            return new TransferResponseCommand(command.ChannelId, command.Descriptor,
                last ? ChannelBehavior.transmitAndClose : ChannelBehavior.transmitAndWait,
                AbstractCommunicator.ObjectToByteArray(Pong(next)));
        }
    }

    /// <summary>
    /// xUnit creates a new TransportTests for each test, so each test starts its own host and
    /// Dispose stops it before the next one binds the same port.
    /// </summary>
    public class TransportTests : IDisposable
    {
        private const int Port = 41300;
        private readonly Host _host = new Host(Port, Enumerable.Range(41301, 20).ToArray(), false);

        public TransportTests()
        {
            _host.Start();
        }

        public void Dispose()
        {
            _host.Stop();
        }

        [Fact]
        public void CommandsReachTheDistributorAndAnswersComeBack()
        {
            var distributor = new PingDistributor(_host);
            // Start and Stop return null here when they succeed.
            Assert.Null(distributor.Start());

            // Failures come back in the answer's ChannelError rather than as thrown exceptions.
            var answer = AbstractProcessCommunicator.SendCommandToUniversalTransport(new PingCommand("ann", "cs"), "127.0.0.1", Port, 5000);
            Assert.Null(answer.ChannelError);
            Assert.Equal("ann pong", answer.UserName);

            // CommandReceived fires once per answer while the batch runs, so received fills up in
            // batch order.
            var communicator = new Communication.EClaimsProcess.Communicator();
            var received = new List<string>();
            communicator.CommandReceived += (s, e) => received.Add(((PingCommand)e.Argument).UserName);
            // The outer user name and connection string belong to the batch; each inner ping keeps
            // its own user name, and that name is what comes back.
            var batch = new BatchCommand<PingCommand>(new[] { new PingCommand("a", "cs"), new PingCommand("b", "cs"), new PingCommand("c", "cs") }, "u", "cs");
            var answers = communicator.SendBatchToUniversalTransport(batch, "127.0.0.1", Port, 5000);
            Assert.Null(answers.ChannelError);
            Assert.Equal(new[] { "a pong", "b pong", "c pong" }, answers.Commands.Select(c => c.UserName));
            Assert.Equal(new[] { "a pong", "b pong", "c pong" }, received);

            // A stopped process answers every command with its stopped message.
            Assert.Null(distributor.Stop());
            // The unalive handler returns the request's own data with the stopped message as
            // ChannelError, so the user name comes back without pong.
            var refused = AbstractProcessCommunicator.SendCommandToUniversalTransport(new PingCommand("ann", "cs"), "127.0.0.1", Port, 5000);
            Assert.Equal("Ping process is stopped", refused.ChannelError?.Message);
            Assert.Equal("ann", refused.UserName);
        }

        [Fact]
        public void DescriptorsNameTheCommandTypes()
        {
            // A full type name resolves back to its Type, generic batch types included.
            Assert.Equal(typeof(BatchCommand<PingCommand>), AbstractProcessCommunicator.GetCommandTypeFromDescriptor(PingDistributor.Batch));
            // Accepts a batch of the communicator's own request command and rejects a ping batch.
            Assert.True(Communication.EClaimsProcess.Communicator.IsEclaimsDescriptor(typeof(BatchCommand<Communication.EClaimsProcess.RequestCommand>).FullName));
            Assert.False(Communication.EClaimsProcess.Communicator.IsEclaimsDescriptor(PingDistributor.Batch));
        }

        [Fact]
        public void DraftChargeStatusIsNamedAndListed()
        {
            Assert.Equal("Draft", OhipChargeStatusEnum.Draft.ToName());
            // The list holds exactly these two, with Draft ahead of Created.
            Assert.Equal(new[] { "Draft", "Created" }, OhipChargeStatusHelper.CreatedGoodStatuses);
            Assert.Contains("Draft", OhipChargeStatusHelper.CreatedReadyStatuses);
            Assert.Contains("Draft", OhipChargeStatusHelper.CreatedWorkStatuses);
        }

        [Fact]
        public void CommandBytesReadTheCommandAndRefuseTypesNoCommandCarries()
        {
            // The channel error travels inside the command bytes together with the command's
            // fields.
            var ping = new PingCommand("ann", "cs") { ChannelError = new InvalidOperationException("busy") };
            var back = AbstractProcessCommunicator.CommandFromByteArray<PingCommand>(AbstractProcessCommunicator.CommandToByteArray(ping));
            Assert.Equal("ann", back.UserName);
            Assert.Equal("busy", back.ChannelError.Message);

            // Putting a Uri in the exception's Data makes the read throw SerializationException,
            // because the reader refuses a type that no command carries.
            ping.ChannelError.Data["at"] = new Uri("http://localhost/");
            Assert.Throws<SerializationException>(() => AbstractProcessCommunicator.CommandFromByteArray<PingCommand>(AbstractProcessCommunicator.CommandToByteArray(ping)));
        }

        [Fact]
        public void UnreachableHostAndUnknownDescriptorAreReportedInChannelError()
        {
            // Nothing listens on 41399 in this class, whose host uses 41300 to 41320, so the
            // connection fails and the failure is reported in ChannelError.
            var noHost = AbstractProcessCommunicator.SendCommandToUniversalTransport(new PingCommand("x", "cs"), "127.0.0.1", 41399, 2000);
            Assert.NotNull(noHost.ChannelError);

            // Nothing is registered for this descriptor on the host.
            var noHandler = AbstractProcessCommunicator.SendCommandToUniversalTransport(new SendTestSmsCommandProbe(), "127.0.0.1", Port, 5000);
            Assert.NotNull(noHandler.ChannelError);
        }
    }

    /// <summary>
    /// A serializable command whose descriptor, its full type name, has no handler registered on
    /// the host.
    /// </summary>
    [Serializable]
    internal class SendTestSmsCommandProbe : AbstractProcessCommand
    {
    }
}
