/*
 * Exercises the command transport. AbstractCommunicator writes and reads commands on a stream,
 * AbstractPieceDataCommunicator sends and pushes them over TCP and splits streams into pieces, and
 * objects round-trip through JSON and the binary channel, which accepts only certain types.
 * Channel wraps the inherited TCP send and push helpers with a loopback host and a 5000 timeout.
 * Serve accepts one client on a background task, reads one EchoCommand and can write back an
 * upper-cased copy, so it must be started before the matching send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BaseCommunications.Commands.AbstractLayer;
using BaseCommunications.Json;
using BaseCommunications.TCP.AbstractLayer;
using Xunit;

namespace BaseCommunications.Tests
{
    /// <summary>
    /// Marked serializable so the command can go through the binary channel.
    /// </summary>
    [Serializable]
    public class EchoCommand : AbstractCommand
    {
        public string Text { get; set; }
    }

    [DataContract]
    public class Sample
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public int Count { get; set; }
    }

    public class Channel : AbstractPieceDataCommunicator
    {
        /// <summary>
        /// Returns the reply read back, or, when the connection fails, a command whose ChannelError
        /// holds the error, as the refused-connection test shows.
        /// </summary>
        public static T Send<T>(T command, int port) where T : AbstractCommand => SendCommandToTcpChannel(command, "127.0.0.1", port, 5000);
        public static void Push<T>(T command, int port) where T : AbstractCommand => PushCommandToTcpChannel(command, "127.0.0.1", port, 5000);
    }

    public class CommunicatorTests
    {
        private static Task<EchoCommand> Serve(TcpListener listener, bool reply)
        {
            return Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    // Blocks until a whole command has arrived on the stream.
                    var received = AbstractCommunicator.CommandFromChannel<EchoCommand>(stream);
                    if (reply)
                        AbstractCommunicator.CommandToChannel(new EchoCommand { Text = received.Text.ToUpper() }, stream);
                    return received;
                }
            });
        }

        [Fact]
        public void SendReadsTheReplyAndPushOnlyDelivers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 41000);
            listener.Start();
            try
            {
                var server = Serve(listener, true);
                // Serve is already waiting on the listener, so the reply "PING" comes straight
                // back.
                var answer = Channel.Send(new EchoCommand { Text = "ping" }, 41000);
                Assert.Null(answer.ChannelError);
                Assert.Equal("PING", answer.Text);

                server = Serve(listener, false);
                var pushed = new EchoCommand { Text = "note" };
                // Push gets no reply; waiting on the server task shows what was delivered.
                Channel.Push(pushed, 41000);
                Assert.True(server.Wait(5000));
                Assert.Equal("note", server.Result.Text);
                Assert.Null(pushed.ChannelError);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void RefusedConnectionIsStoredAndExplained()
        {
            // Nothing listens on 41001; the SocketException is stored in ChannelError instead of
            // being thrown, and ErrorConvert turns it into a message about the stopped service.
            var command = Channel.Send(new EchoCommand { Text = "x" }, 41001);
            Assert.IsType<SocketException>(command.ChannelError);
            Assert.Contains("UO Service is stopped", AbstractCommunicator.ErrorConvert(command.ChannelError).Message);
        }

        [Fact]
        public void StreamIsSplitIntoPiecesAndJoinedAgain()
        {
            var data = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            // 2500 bytes with a piece size of 1000 give pieces 0, 1 and 2 of 1000, 1000 and 500
            // bytes, which join back to the input.
            var pieces = AbstractPieceDataCommunicator.SplitStreamToPieceData("d1", new MemoryStream(data), 1000).ToList();

            Assert.Equal(new[] { 0, 1, 2 }, pieces.Select(p => p.PieceId));
            Assert.Equal(new[] { 1000, 1000, 500 }, pieces.Select(p => p.Data.Length));
            Assert.Equal(data, pieces.SelectMany(p => p.Data));
            // 2000 bytes split into exactly two pieces, with no empty third piece.
            Assert.Equal(2, AbstractPieceDataCommunicator.SplitStreamToPieceData("d2", new MemoryStream(new byte[2000]), 1000).Count());
        }

        [Fact]
        public void JsonAndByteArrayRoundTrip()
        {
            // The non-ASCII "Zoë" checks that such characters survive the JSON round trip.
            var json = JsonSerialiser<Sample>.ObjectToJson(new Sample { Name = "Zoë", Count = 3 });
            var back = JsonSerialiser<Sample>.ObjectFromJson(json);
            Assert.Equal("Zoë", back.Name);
            Assert.Equal(3, back.Count);

            Assert.Equal("abc", AbstractCommunicator.ObjectFromByteArray(AbstractCommunicator.ObjectToByteArray("abc")));
            // null survives the byte array round trip as null.
            Assert.Null(AbstractCommunicator.ObjectFromByteArray(AbstractCommunicator.ObjectToByteArray(null)));
        }

        [Fact]
        public void ChannelReadsTheTypesCommandsCarryAndRefusesOthers()
        {
            // Types the channel must read back: commands with nested exceptions (an
            // AggregateException of a SocketException and an IOException), dictionaries,
            // FileSystemInfo arrays, Version and DateTime.
            var carried = new object[]
            {
                new List<EchoCommand> { new EchoCommand { Text = "a", ChannelError = new AggregateException(new SocketException(10061), new IOException("io")) } },
                new Dictionary<string, int> { ["a"] = 1 }, new FileSystemInfo[] { new FileInfo("a.txt") }, new Version(1, 2), new DateTime(2020, 1, 2)
            };
            foreach (var item in carried)
                Assert.Equal(item.GetType(), AbstractCommunicator.ObjectFromByteArray(AbstractCommunicator.ObjectToByteArray(item)).GetType());

            // A Uri is not among them and is refused on reading with SerializationException.
            Assert.Throws<SerializationException>(() => AbstractCommunicator.ObjectFromByteArray(AbstractCommunicator.ObjectToByteArray(new Uri("http://localhost/"))));
            var stream = new MemoryStream();
            // A Uri hidden in an exception's Data inside a command is refused too, so the check
            // reaches nested objects.
            AbstractCommunicator.CommandToChannel(new EchoCommand { Text = "x", ChannelError = new Exception("e") { Data = { ["at"] = new Uri("http://localhost/") } } }, stream);
            stream.Position = 0;
            Assert.Throws<SerializationException>(() => AbstractCommunicator.CommandFromChannel<EchoCommand>(stream));
        }
    }
}
