/*
 * Runs a TCP command listener on a fixed port that hands out per-object notification handlers,
 * each on a port from the configured pool. The listener runs on a background task and serves one
 * connection at a time: a listen command finds or creates the handler for its object id, replies
 * with that handler's port and registers the client, and a cancel command unregisters the client.
 * All access to the shared handler list goes through _locker, including Notify, which forwards a
 * message to the live handler for an object id. Any listener failure is logged, and the listener
 * restarts after CheckInterval milliseconds.
 */
namespace UniversalCommunications.ReliableNotifications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using BaseCommunications.Log.AbstractLayer;
    using BaseCommunications.TCP.AbstractLayer;
    using UniversalCommunications.ReliableNotifications.Commands;
    using UniversalCommunications.ReliableNotifications.Interfaces;

    /// <summary>
    /// The reliable host.
    /// </summary>
    public class Host : AbstractCommunicator, IReliableNotificationHandlersContainer, IReliableNotificationManager
    {
        /// <summary>
        /// The locker.
        /// </summary>
        private readonly object _locker = new object();

        /// <summary>
        /// The error prefix.
        /// </summary>
        private readonly string _errorPrefix;

        /// <summary>
        /// The port.
        /// </summary>
        private readonly int _port;

        /// <summary>
        /// The notification ports.
        /// </summary>
        private readonly int[] _notificationPorts;

        /// <summary>
        /// The notification handlers.
        /// </summary>
        private readonly List<ReliableNotificationsHandler> _notificationHandlers 
            = new List<ReliableNotificationsHandler>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Host"/> class.
        /// </summary>
        /// <param name="port">
        /// The port.
        /// </param>
        /// <param name="notificationPorts">
        /// The notification ports.
        /// </param>
        /// <param name="checkInterval">
        /// The check interval in milliseconds.
        /// </param>
        public Host(int port, int[] notificationPorts, int checkInterval)
        {
            this._port = port;
            this._notificationPorts = notificationPorts;
            this.CheckInterval = checkInterval;
            // Prefixes every logged listener and client error, so entries show which host port
            // failed.
            this._errorPrefix = $"ReliableNotifications Host Port={this._port}:{Environment.NewLine}";
        }

        /// <summary>
        /// Gets a value indicating whether the host listens incoming data.
        /// </summary>
        private bool IsListening { get; set; }

        /// <summary>
        /// Gets the re-verification interval in milliseconds.
        /// </summary>
        public int CheckInterval { get; }

        /// <summary>
        /// Start host listening.
        /// </summary>
        public void Start()
        {
            // The returned task is discarded; failures inside it are caught, logged and lead to a
            // restart rather than reaching the caller.
            _ = this.StartTcpListener();
        }

        /// <summary>
        /// Stop host listening.
        /// </summary>
        public void Stop()
        {
            _ = this.StopTcpListener();
            // The stop request is not awaited, so handlers may be disposed before the listener has
            // actually stopped.
            this.ResetHandlers();
        }

        /// <summary>
        /// The reset handlers.
        /// </summary>
        private void ResetHandlers()
        {
            lock (this._locker)
            {
                // Disposing objects will lead to layout change
                while (this._notificationHandlers.Any())
                {
                    // Each pass disposes the current first handler, so the loop ends only once
                    // disposal has removed it from the list. C# lock is reentrant, so a removal on
                    // this thread that takes _locker again does not block.
                    var item = this._notificationHandlers.First();
                    item.Dispose();
                }
            }
        }

        /// <summary>
        /// The remove notifications handler.
        /// </summary>
        /// <param name="handler">
        /// The handler.
        /// </param>
        public void RemoveNotificationsHandler(ReliableNotificationsHandler handler)
        {
            lock (this._locker)
            {
                // A handler that is not in the list is ignored.
                if (this._notificationHandlers.Contains(handler))
                {
                    this._notificationHandlers.Remove(handler);
                }
            }
        }

        /// <summary>
        /// Start async listener.
        /// </summary>
        private async Task StartTcpListener()
        {
            var task = new Task(() =>
            {
                TcpListener listener = null;
                try
                {
                    listener = new TcpListener(IPAddress.Any, this._port);
                    listener.Start();
                    // Set only after Start succeeds, so StopTcpListener sends nothing while the
                    // listener is not yet up.
                    this.IsListening = true;
                    this.Log?.Info($"ReliableNotifications Host Listener ({this._port}) started.", "Trace");

                    while (this.IsListening)
                    {
                        using (var client = listener.AcceptTcpClient())
                        {
                            // Runs synchronously, so the next connection is accepted only after
                            // this one is answered and closed by the using block.
                            this.WorkWithClient(listener, client);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Stopping releases the port before the retry binds it again.
                    listener?.Stop();
                    this.IsListening = false;
                    this.Log?.WriteToLog(e, this._errorPrefix);
                    
                    // Restart after the check interval
                    System.Threading.Thread.Sleep(Math.Max(this.CheckInterval, 0));
                    // Math.Max above clamps a negative interval to 0, because Thread.Sleep(-1)
                    // would block forever. The retry starts a fresh listener task, and this task
                    // then ends.
                    _ = this.StartTcpListener();
                }
            });

            task.Start();
            await task;
        }

        /// <summary>
        /// The work with client.
        /// </summary>
        /// <param name="listener">
        /// The listener.
        /// </param>
        /// <param name="client">
        /// The client.
        /// </param>
        private void WorkWithClient(TcpListener listener, TcpClient client)
        {
            if (client == null) return;

            try
            {
                using (var stream = client.GetStream())
                {
                    var command = CommandFromChannel<ReliableNotificationCommand>(stream);
                    if (command == null) return;

                    if (command.IsStopHost)
                    {
                        // A stop command is honoured only from a local peer; anything else is
                        // silently dropped.
                        if (!IsLocalPeer(client)) return;

                        listener.Stop();
                        // Clearing the flag makes the accept loop exit once this client is
                        // disposed.
                        this.IsListening = false;
                        this.Log?.Info($"ReliableNotifications Host Listener ({this._port}) stopped.", "Trace");
                        return;
                    }

                    lock (this._locker)
                    {
                        // Disposed handlers still in the list are skipped, so a new handler is
                        // created for that object instead.
                        var handler = this._notificationHandlers.FirstOrDefault(
                            item => item.ObjectId == command.ObjectId && !item.IsDisposed);

                        switch (command.Action)
                        {
                            case ReliableNotificationCommand.Actions.listen:
                                ReliableNotificationResponseCommand rnResponseCommand = null;
                                if (handler == null)
                                {
                                    // get active ports that are currently being used
                                    var activeTcpPorts = IPGlobalProperties.GetIPGlobalProperties()
                                        .GetActiveTcpListeners().Select(item => item.Port);
                                    // Picks the first configured port that no local TCP listener
                                    // is using; for example, with pool {5001, 5002} and 5001 busy,
                                    // it picks 5002.
                                    var findPorts = this._notificationPorts.Except(activeTcpPorts);

                                    var freePort = findPorts.FirstOrDefault();
                                    // FirstOrDefault yields 0 when every pool port is taken, so 0
                                    // means exhausted; a pool entry of 0 would read the same way.
                                    if (freePort == 0)
                                    {
                                        rnResponseCommand = new ReliableNotificationResponseCommand(0)
                                        {
                                            ChannelError =
                                                new Exception("The dynamic port allocation limit is overflowed")
                                        };
                                    }
                                    else
                                    {
                                        handler = new ReliableNotificationsHandler(this, freePort, command.ObjectId);
                                        this._notificationHandlers.Add(handler);
                                    }
                                }

                                // On the error path handler is still null, and the error response
                                // set above keeps handler.Port from being read. Otherwise the
                                // reply carries the existing or newly created handler's port.
                                rnResponseCommand = rnResponseCommand
                                                    ?? new ReliableNotificationResponseCommand(handler.Port);
                                CommandToChannel(rnResponseCommand, stream);
                                // The port reply is written before the client is registered; after
                                // an error, nothing is registered.
                                handler?.AddClient(command.ClientId, command.ClientMachineName);
                                break;

                            case ReliableNotificationCommand.Actions.cancel:
                                // A cancel for an unknown or disposed object id does nothing.
                                handler?.RemoveClient(command.ClientId, false);
                                break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors end only this connection; the accept loop keeps running.
                this.Log?.WriteToLog(e, this._errorPrefix);
            }
        }

        /// <summary>
        /// Determines whether the client is connected from this machine.
        /// </summary>
        /// <param name="client">
        /// The client.
        /// </param>
        /// <returns>
        /// True if the remote address is a loopback address or the local address of the connection.
        /// </returns>
        private static bool IsLocalPeer(TcpClient client)
        {
            var remote = (client.Client?.RemoteEndPoint as IPEndPoint)?.Address;
            var local = (client.Client?.LocalEndPoint as IPEndPoint)?.Address;
            // A missing remote endpoint counts as not local.
            if (remote == null) return false;

            // Matching the local address also admits connections made to the machine's own
            // non-loopback address.
            return IPAddress.IsLoopback(remote) || remote.Equals(local);
        }

        /// <summary>
        /// Stop TCP listener.
        /// </summary>
        private async Task StopTcpListener()
        {
            // If the flag is already clear, no connection is made.
            if (!this.IsListening) return;
            var task = new Task(() =>
            {
                // Connecting to the host's own port unblocks the blocking accept. The loop stops
                // only if the received command has IsStopHost set and arrives from a local peer.
                PushCommandToTcpChannel(new ReliableNotificationCommand(), Environment.MachineName, this._port, 0);
            });

            task.Start();
            await task;
        }

        /// <inheritdoc />
        public int Notify(string modifierMessage, string objectId)
        {
            lock (this._locker)
            {
                var notificationHandler = this._notificationHandlers.FirstOrDefault(
                    item => item.ObjectId == objectId && !item.IsDisposed);
                // Returns 0 when no live handler exists for the object id; otherwise it returns
                // what the handler's Notify returns.
                return notificationHandler?.Notify(modifierMessage) ?? 0;
            }
        }

        /// <inheritdoc />
        AbstractLog IReliableNotificationHandlersContainer.Log => this.Log;
    }
}
