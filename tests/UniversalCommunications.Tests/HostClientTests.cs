/*
 * Starts each kind of host in UniversalCommunications on its own loopback ports and drives it with
 * the matching client. The hosts covered are UniversalTransport request and batch channels,
 * Notifications listeners, Locking, ReliableNotifications, the long operation channel and the data
 * transfer channel. Every test stops its host in finally, so a failed assert does not leave a port
 * bound for later tests. Payloads pass through AbstractCommunicator's object serialization by way
 * of Bytes and Text. WaitFor polls for results that arrive on other threads.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BaseCommunications.TCP.AbstractLayer;
using UniversalCommunications.Errors;
using UniversalCommunications.LongOperationChannel;
using UniversalCommunications.UniversalTransport;
using Xunit;

namespace UniversalCommunications.Tests
{
    /// <summary>
    /// One host and its clients over loopback per job. Ports 41200-41299.
    /// Mono's GetActiveTcpListeners also lists closed (TIME_WAIT) connections, so the hosts that
    /// skip busy ports get their port check switched off, or a wider port range.
    /// </summary>
    public class HostClientTests
    {
        private const string Loopback = "127.0.0.1";

        /// <summary>
        /// Polls every 20 ms until the condition holds or timeout milliseconds pass. It returns
        /// false instead of throwing, so the caller's Assert.True reports the timeout. With the
        /// default 5000, that comes to roughly 250 checks.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int timeout = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(timeout);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Text casts with as, so a payload that is not a string reads as null.
        /// </summary>
        private static byte[] Bytes(string text) => AbstractCommunicator.ObjectToByteArray(text);
        private static string Text(byte[] data) => AbstractCommunicator.ObjectFromByteArray(data) as string;

        [Fact]
        public void UniversalTransport_DistributorItemAnswersOnChannel_AndBehaviourDecidesChannelLife()
        {
            // 41200 is the host port, and the five ports 41201 to 41205 carry the channels.
            var host = new UniversalTransport.Host(41200, Enumerable.Range(41201, 5).ToArray(), portsBusyCheck: false);
            IUniversalTransportManager manager = host;
            manager.AddDistributorItem(new DataDistributorItem("Echo", c =>
                new TransferResponseCommand(c.ChannelId, c.Descriptor, ChannelBehavior.transmitAndResponse, Bytes("echo " + Text(c.Data)))));
            manager.AddDistributorItem(new DataDistributorItem("Last", c =>
                new TransferResponseCommand(c.ChannelId, c.Descriptor, ChannelBehavior.transmitAndClose, Bytes("last"))));
            var disposed = 0;
            // Interlocked is used because WaitFor reads the counter while the host may raise the
            // event on another thread.
            manager.ChannelDisposed += (s, e) => Interlocked.Increment(ref disposed);
            host.Start();
            try
            {
                var client = new UniversalTransport.Client(Loopback, 41200);
                // OpenChannel returns null on success and an error otherwise; most calls in this
                // file follow that convention.
                Assert.Null(client.OpenChannel(5000, 5000));

                // transmitAndResponse keeps the channel for the next command
                Assert.Equal("echo a", Text(client.SendData("Echo", Bytes("a"))));
                Assert.Equal("echo b", Text(client.SendData("Echo", Bytes("b"))));

                // transmitAndClose answers and ends the channel on both sides
                Assert.Equal("last", Text(client.SendData("Last", null)));
                Assert.False(client.IsOpen);
                // One disposed channel and zero used transport ports confirm the host released the
                // channel after transmitAndClose.
                Assert.True(WaitFor(() => disposed == 1 && manager.UsedTransportPorts == 0));

                // an unknown descriptor is answered with an error
                var other = new UniversalTransport.Client(Loopback, 41200);
                Assert.Null(other.OpenChannel(5000, 5000));
                // The client wraps the host's refusal in an InvalidOperationException whose inner
                // message names the descriptor.
                var error = Assert.Throws<InvalidOperationException>(() => other.SendData("Missing", null));
                Assert.Contains("\"Missing\" is not found", error.InnerException.Message);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void UniversalTransport_TransmitAndWaitStreamsABatchUntilClose()
        {
            var host = new UniversalTransport.Host(41206, Enumerable.Range(41207, 3).ToArray(), portsBusyCheck: false);
            // The handler captures step and counts calls with it. The first two calls answer with
            // transmitAndWait and the third with transmitAndClose, so the batch holds item1, item2
            // and item3.
            var step = 0;
            ((IUniversalTransportManager)host).AddDistributorItem(new DataDistributorItem("Batch", c =>
            {
                step++;
                var behavior = step < 3 ? ChannelBehavior.transmitAndWait : ChannelBehavior.transmitAndClose;
                return new TransferResponseCommand(c.ChannelId, c.Descriptor, behavior, Bytes("item" + step));
            }));
            host.Start();
            try
            {
                var client = new UniversalTransport.Client(Loopback, 41206);
                Assert.Null(client.OpenChannel(5000, 5000));
                // PullBatch collects every item the host sends on the channel, up to the one that
                // closes it.
                var items = client.PullBatch("Batch", null, null).Select(Text).ToArray();
                Assert.Equal(new[] { "item1", "item2", "item3" }, items);
                Assert.False(client.IsOpen);

                // the statistics count the calls of the descriptor
                var stats = new UniversalTransport.Client(Loopback, 41206);
                Assert.Null(stats.OpenChannel(5000, 5000));
                Assert.Contains("Batch (3-3)", stats.GetStatistic(null).DescriptorListWithCounters);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void Notifications_ListenerHearsOtherModifiers_NotItsOwn()
        {
            // 41210 is the host port and 41211 to 41213 are the listener ports.
            var host = new Notifications.Host(41210, Enumerable.Range(41211, 3).ToArray(), 8000, 8000);
            host.Start();
            // a port of the range taken by another host is skipped
            var taken = new TcpListener(System.Net.IPAddress.Any, 41211);
            taken.Start();
            var listener = new Notifications.ModificationListener(Loopback, 41210, 50, 5000);
            var other = new Notifications.ModificationListener(Loopback, 41210, 50, 5000);
            try
            {
                var found = new ConcurrentQueue<Notifications.NotificationCommand>();
                listener.ModificationFound += (s, e) => found.Enqueue(e.ModifierCommand);
                Assert.Null(listener.StartListening("me", "folder-1", "pc1", "user1", "app"));
                // 41211 is held by the TcpListener above, so the listener is given the next port
                // in the range, 41212.
                Assert.Equal(41212, listener.ListeningPort);

                // own change: ignored
                Assert.Null(listener.NotifyByInternalNotificationCommand());
                // A sleep is used instead of WaitFor because the check is that nothing arrives.
                Thread.Sleep(300);
                Assert.Empty(found);

                // a change by another client is heard
                Assert.Null(other.Notify("other", "folder-1", "pc2", "user2", "app"));
                Assert.True(WaitFor(() => found.Count == 1));
                // The event carries the other client's command, identified by its modifier id.
                Assert.Equal("other", found.Single().ModifierId);

                // a change by the service itself (INotificationManager) is heard too
                ((INotificationManager)host).Notify("service", "folder-1", "", "app");
                // The host's own Notify takes no machine argument, yet the listener still receives
                // it as a change to folder-1.
                Assert.True(WaitFor(() => found.Count == 2));

                // another object is not heard
                other.Notify("other", "folder-2", "pc2", "user2", "app");
                // Only changes to folder-1, the object the listener registered for, reach it, so
                // the count stays at two.
                Thread.Sleep(300);
                Assert.Equal(2, found.Count);
            }
            finally
            {
                listener.StopListening();
                host.Stop();
                taken.Stop();
            }
        }

        [Fact]
        public void Locking_SecondLockerRefused_UntilUnlocked()
        {
            var host = new Locking.Host(41220, 200, 5000);
            host.Start();
            Thread.Sleep(200); // the host starts listening on a task
            var first = new Locking.Locker(Loopback, 41220, 100, 5000);
            var second = new Locking.Locker(Loopback, 41220, 100, 5000);
            try
            {
                Assert.Null(first.Lock("L1", "invoice-7", "pc1", "user1", "app"));
                // A refusal is returned, not thrown, as a LockingException whose response names
                // the user holding the lock.
                var refused = Assert.IsType<LockingException>(second.Lock("L2", "invoice-7", "pc2", "user2", "app"));
                Assert.Equal("user1", refused.ResponseCommand.UserName);
                Assert.False(second.IsLocked);

                // another object is free
                Assert.Null(second.Lock("L2", "invoice-8", "pc2", "user2", "app"));
                second.Unlock();

                first.Unlock();
                // The second lock is retried through WaitFor until the host accepts it after the
                // first unlock.
                Assert.True(WaitFor(() => second.Lock("L2", "invoice-7", "pc2", "user2", "app") == null));
            }
            finally
            {
                // Both lockers are unlocked again in finally, so a failed assert leaves no lock on
                // the host.
                first.Unlock();
                second.Unlock();
                host.Stop();
            }
        }

        [Fact]
        public void Locking_LockOfAGoneClientExpires()
        {
            var host = new Locking.Host(41221, 100, 400);
            host.Start();
            Thread.Sleep(200); // the host starts listening on a task
            // the first locker never re-locks within the lifetime, as if its client was gone
            var gone = new Locking.Locker(Loopback, 41221, 60000, 5000);
            var second = new Locking.Locker(Loopback, 41221, 100, 5000);
            try
            {
                Assert.Null(gone.Lock("L1", "doc", "pc1", "user1", "app"));
                Assert.IsType<LockingException>(second.Lock("L2", "doc", "pc2", "user2", "app"));
                // Once the host's lock lifetime passes with no re-lock from the first locker, that
                // lock lapses and the retried Lock returns null.
                Assert.True(WaitFor(() => second.Lock("L2", "doc", "pc2", "user2", "app") == null));
            }
            finally
            {
                second.Unlock();
                host.Stop();
            }
        }

        [Fact]
        public void ReliableNotifications_QueuedMessagesDeliveredInOrderOnce()
        {
            // Twenty listener ports, 41231 to 41250.
            var host = new ReliableNotifications.Host(41230, Enumerable.Range(41231, 20).ToArray(), 8000);
            host.Start();
            Thread.Sleep(200); // the host starts listening on a task
            var listener = new ReliableNotifications.ReliableModificationListener(Loopback, 41230, "client-1", 100, 5000);
            try
            {
                var messages = new ConcurrentQueue<string>();
                listener.ModificationFound += (s, e) => messages.Enqueue(e.ModifierMessage);
                Assert.Null(listener.StartListening("folder-1", "pc1", "user1", "app"));

                IReliableNotificationManager manager = host;
                // Notify returns how many registered listeners got the message: one for folder-1,
                // and zero for an object nobody listens on.
                Assert.Equal(1, manager.Notify("m1", "folder-1"));
                Assert.Equal(1, manager.Notify("m2", "folder-1"));
                Assert.Equal(0, manager.Notify("m3", "folder-unknown"));

                Assert.True(WaitFor(() => messages.Count >= 2));
                Thread.Sleep(400); // acknowledged messages are not delivered again
                // Messages must arrive in the order they were sent, each exactly once.
                Assert.Equal(new[] { "m1", "m2" }, messages.ToArray());
            }
            finally
            {
                listener.StopListening(false);
                host.Stop();
            }
        }

        [Fact]
        public void LongOperation_ClientDataHandedToListeningProcess_ResultsStreamedBack()
        {
            // There is only one connection port, so a second request made while it is in use is
            // refused.
            var host = new LongOperationChannel.Host(41260, new[] { 41261 });
            // The handler answers each received character with its upper-case form and then sends
            // stop; these are the three results read below.
            host.ReceivedClientData += (sender, e) =>
            {
                var manager = (ILongOperationManager)sender;
                foreach (var ch in Encoding.UTF8.GetString(e.Data))
                    manager.TransmitDataToClient(e.ConnectionId, Encoding.UTF8.GetBytes(ch.ToString().ToUpper()));
                manager.TransmitDataToClient(e.ConnectionId, Encoding.UTF8.GetBytes("stop"));
            };
            host.Start();
            try
            {
                // Send writes the command to the host port and returns the host's answer, which
                // names the port where the results can be read.
                var response = LongOperationClient.Send(new DeliveryCommand("Claims", Encoding.UTF8.GetBytes("ab")), 41260);
                Assert.Null(response.ChannelError);
                Assert.Equal(41261, response.Port);

                // the only connection port is taken until the client closes
                var refused = LongOperationClient.Send(new DeliveryCommand("Claims", null), 41260);
                Assert.Contains("No free ports", refused.ChannelError.Message);

                // The results are read over a raw TcpClient on the returned port, and
                // ReceiveTimeout keeps a missing result from blocking the test forever.
                using (var client = new TcpClient(Loopback, response.Port) { ReceiveTimeout = 5000 })
                using (var stream = client.GetStream())
                {
                    // Each read takes one DeliveryCommand off the stream; exactly three are
                    // expected.
                    var results = Enumerable.Range(0, 3)
                        .Select(i => AbstractCommunicator.CommandFromChannel<DeliveryCommand>(stream))
                        .ToArray();
                    Assert.All(results, r => Assert.Equal("Claims", r.Descriptor));
                    Assert.Equal(new[] { "A", "B", "stop" }, results.Select(r => Encoding.UTF8.GetString(r.Data)));
                }

                // Once the client has closed, the port is free again, and a new request is
                // accepted as soon as that happens.
                Assert.True(WaitFor(() => LongOperationClient.Send(new DeliveryCommand("Claims", null), 41260).ChannelError == null));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void DataTransferChannel_QueryOfTheHostAnsweredByRegisteredClient()
        {
            var host = new DataTransferChannel.Host(41280, new[] { 41281 }, 50, 0, 5000, 41282);
            host.Start();
            // The handler returns the query's ids with done and the query id as data, or null data
            // when the query text is null.
            var client = new DataTransferChannel.Client(Loopback, 41280, "server-1",
                q => new DataTransferChannel.QueryResultCommand(q.ClientId, q.QueryId, q.Query, q.Query == null ? null : Bytes("done " + q.QueryId)), 5000);
            try
            {
                Assert.Null(client.Register());

                // a second client of the same name is refused
                var twin = new DataTransferChannel.Client(Loopback, 41280, "server-1", q => null, 5000);
                Assert.Contains("already exists", twin.Register().Message);

                var results = new ConcurrentQueue<string>();
                // Two queries are sent, one to the registered server and one to a name nobody
                // registered. Each callback enqueues the error message if there is one, or else
                // the decoded result.
                IDataTransferManagerSend(host, "server-1", (id, query, result, error) => results.Enqueue(error?.Message ?? Text(result)));
                IDataTransferManagerSend(host, "server-2", (id, query, result, error) => results.Enqueue(error?.Message ?? Text(result)));
                Assert.True(WaitFor(() => results.Count == 2));
                // The host numbered this query 1.
                Assert.Contains("done 1", results);
                Assert.Contains(results, r => r.Contains("\"server-2\" is not registered"));
            }
            finally
            {
                client.Unregister();
                host.Stop();
            }
        }

        [Fact]
        public void DataTransferChannel_StartFailsWhileItsPortIsTaken()
        {
            var taken = new TcpListener(System.Net.IPAddress.Any, 41285);
            taken.Start();
            try
            {
                // The last constructor argument is the port that is held above, so Start must
                // throw a SocketException.
                var host = new DataTransferChannel.Host(41283, new[] { 41284 }, 50, 0, 5000, 41285);
                Assert.ThrowsAny<SocketException>(() => host.Start());
            }
            finally
            {
                taken.Stop();
            }
        }

        /// <summary>
        /// SendQuery is called through the IDataTransferManager interface, so the host is passed as
        /// that type.
        /// </summary>
        private static void IDataTransferManagerSend(DataTransferChannel.IDataTransferManager manager, string serverId, DataTransferChannel.SendQueryCallback callback) =>
            manager.SendQuery(serverId, new DataTransferChannel.Query(), callback);

        /// <summary>
        /// Derives from AbstractCommunicator so that SendCommandToTcpChannel can be called
        /// unqualified; it sends one DeliveryCommand to a loopback port and reads back a
        /// DeliveryResponseCommand.
        /// </summary>
        private class LongOperationClient : AbstractCommunicator
        {
            public static DeliveryResponseCommand Send(DeliveryCommand command, int port) =>
                SendCommandToTcpChannel<DeliveryCommand, DeliveryResponseCommand>(command, Loopback, port, 5000);
        }
    }
}
