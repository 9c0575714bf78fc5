/*
 * Runs a change-notification service over TCP. Start opens the base port and a loop that reads one
 * command per connection. A notify command bumps the counter of that object's handler. Any other
 * command registers a listener and returns the port and modification number of the object's
 * handler, creating the handler on a free port from the range if needed. Each handler then answers
 * polls on its own port, and Notify does the same bump for changes made on this machine. A timer
 * disposes handlers that nobody polled in time, and Stop ends the base loop by sending it a stop
 * command over loopback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Timers;
using BaseCommunications.TCP.AbstractLayer;

namespace UniversalCommunications.Notifications
{
    /// <summary>
    /// Change notification server: registers listeners of an object (NotificationCommand listen) on a
    /// per-object handler port, counts the object's modifications (NotificationCommand notify) and
    /// answers the listeners' polls (CheckCommand) on that port.
    /// A handler that is not polled for timeConnectionTimeout + timeConnectionLatency ms is closed.
    /// </summary>
    public class Host : AbstractCommunicator, INotificationManager
    {
        /// <summary>
        /// Guards _handlers and every lookup, creation and removal of a handler; the base loop,
        /// Notify and the timer thread all go through it.
        /// </summary>
        private readonly object _locker = new object();
        private readonly string _errorPrefix;
        private readonly int _port;
        private readonly int[] _handlerPorts;
        private readonly int _handlerLifetime;
        private readonly Timer _checkTimer;
        private readonly List<NotificationHandler> _handlers = new List<NotificationHandler>();
        private TcpListener _listener;

        public Host(int serviceBasePort, int[] clientPortsRange, int timeConnectionTimeout, int timeConnectionLatency)
        {
            _port = serviceBasePort;
            _handlerPorts = clientPortsRange;
            // A handler must stay unpolled longer than this to be dropped; e.g. timeout 5000 and
            // latency 1000 give 6000 ms.
            _handlerLifetime = timeConnectionTimeout + timeConnectionLatency;
            _errorPrefix = $"Notifications Host Port={_port}:{Environment.NewLine}";

            // Ticks every timeConnectionTimeout ms, so a handler can outlive _handlerLifetime by
            // up to one interval: with 5000/1000, a handler last polled at second 0 goes at the
            // first tick after second 6, i.e. at second 10.
            _checkTimer = new Timer(timeConnectionTimeout);
            _checkTimer.Elapsed += CheckTimer_Elapsed;
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Any, _port);
            _listener.Start();
            _checkTimer.Start();
            // The accept loop is started without awaiting; it ends when it reads the stop command
            // that Stop sends, not through this call.
            _ = StartTcpListener(_listener);
        }

        public void Stop()
        {
            _checkTimer.Stop();
            var stopCommand = new NotificationCommand(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, NotificationCommand.Actions.notify);
            stopCommand.MarkAsStopHostCommand();
            // Sent to this host's own port on loopback so the pending accept completes and the
            // loop returns; the handlers are disposed only after this.
            PushCommandToTcpChannel(stopCommand, IPAddress.Loopback.ToString(), _port, 3000);

            lock (_locker)
            {
                _handlers.ForEach(handler => handler.Dispose());
                _handlers.Clear();
            }
        }

        /// <inheritdoc />
        public void Notify(string modifierId, string objectId, string userName, string appId)
        {
            // Wraps a locally made change as a notify command carrying Environment.MachineName and
            // hands it to Modify, the same path a remote notify takes.
            Modify(new NotificationCommand(modifierId, objectId, Environment.MachineName, userName, appId, NotificationCommand.Actions.notify));
        }

        private void Modify(NotificationCommand command)
        {
            lock (_locker)
            {
                // Only an object with a live handler is counted; a change to an object nobody
                // listens to, or whose handler has expired, is dropped.
                _handlers.FirstOrDefault(item => item.ObjectId == command.ObjectId)?.Modify(command);
            }
        }

        private void CheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_locker)
            {
                // ToList takes a snapshot of the expired handlers, so removing them from _handlers
                // does not break the enumeration.
                foreach (var handler in _handlers.Where(item => item.LastCheckTime.AddMilliseconds(_handlerLifetime) < e.SignalTime).ToList())
                {
                    handler.Dispose();
                    _handlers.Remove(handler);
                }
            }
        }

        private async Task StartTcpListener(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return; // the listener is stopped
                }

                // Each connection carries exactly one command; client and stream are closed after
                // it, whether or not it was answered.
                using (client)
                using (var stream = client.GetStream())
                {
                    try
                    {
                        var command = CommandFromChannel<NotificationCommand>(stream);
                        if (command == null)
                            continue;

                        if (command.IsStopHost)
                        {
                            listener.Stop();
                            return;
                        }

                        // A notify from another machine takes the same path as Notify and gets no
                        // reply on the stream.
                        if (command.Action == NotificationCommand.Actions.notify)
                        {
                            Modify(command);
                            continue;
                        }

                        // Any command that is not notify is treated as a listen request and
                        // answered on the same stream.
                        CommandToChannel(Listen(command.ObjectId), stream);
                    }
                    catch (Exception ex)
                    {
                        Log?.WriteToLog(ex, _errorPrefix);
                    }
                }
            }
        }

        private NotificationResponseCommand Listen(string objectId)
        {
            lock (_locker)
            {
                var handler = _handlers.FirstOrDefault(item => item.ObjectId == objectId);
                // The port range may be shared with other hosts: a port that can't be opened is skipped.
                foreach (var port in _handlerPorts.Except(_handlers.Select(item => item.Port)))
                {
                    // Stops at the first existing or newly created handler; if a handler already
                    // existed, no port is tried.
                    if (handler != null)
                        break;
                    try
                    {
                        // The handler's constructor opens its listener, so a busy port throws here
                        // before the handler is added to the list.
                        handler = new NotificationHandler(port, objectId) { Log = Log };
                        _handlers.Add(handler);
                    }
                    catch (SocketException)
                    {
                    }
                }

                // Reached when every free port failed or the range is used up: the listener gets
                // port 0 and the error in ChannelError.
                if (handler == null)
                    return new NotificationResponseCommand(0, 0) { ChannelError = new Exception("The dynamic port allocation limit is overflowed") };

                // A listen request counts as a poll, so registering again keeps the handler alive.
                handler.LastCheckTime = DateTime.Now;
                return new NotificationResponseCommand(handler.Port, handler.ModificationNumber);
            }
        }

        /// <summary>
        /// Answers the polls of one object's listeners with its last modifier and modification number.
        /// </summary>
        private class NotificationHandler : AbstractCommunicator, IDisposable
        {
            private readonly TcpListener _listener;
            private readonly string _errorPrefix;
            /// <summary>
            /// The last command passed to Modify; null until the first change, and returned in
            /// every poll response.
            /// </summary>
            private NotificationCommand _modifierCommand;

            public int Port { get; }
            public string ObjectId { get; }
            public uint ModificationNumber { get; private set; }
            /// <summary>
            /// Set at creation, so a new handler gets a full lifetime before the host's timer can
            /// drop it.
            /// </summary>
            public DateTime LastCheckTime { get; set; } = DateTime.Now;

            public NotificationHandler(int port, string objectId)
            {
                Port = port;
                ObjectId = objectId;
                _errorPrefix = $"Notifications Handler Port={port} ObjectId={objectId}:{Environment.NewLine}";
                _listener = new TcpListener(IPAddress.Any, port);
                _listener.Start();
                _ = StartTcpListener();
            }

            public void Modify(NotificationCommand command)
            {
                // The lock keeps the stored command and its count together, so a poll never sees a
                // new command with an old number.
                lock (this)
                {
                    _modifierCommand = command;
                    ModificationNumber++;
                }
            }

            public void Dispose()
            {
                // Sent over loopback to the handler's own port so its pending accept returns; the
                // listener is then stopped as well.
                var stopCommand = new CheckCommand();
                stopCommand.MarkAsStopHandlerCommand();
                PushCommandToTcpChannel(stopCommand, IPAddress.Loopback.ToString(), Port, 3000);
                _listener.Stop();
            }

            private async Task StartTcpListener()
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await _listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return; // the listener is stopped
                    }

                    using (client)
                    using (var stream = client.GetStream())
                    {
                        try
                        {
                            var command = CommandFromChannel<CheckCommand>(stream);
                            if (command == null)
                                continue;

                            if (command.IsStopHandler)
                            {
                                _listener.Stop();
                                return;
                            }

                            // Each poll renews LastCheckTime, which keeps the handler off the
                            // timer's expiry list.
                            LastCheckTime = DateTime.Now;
                            CheckResponseCommand response;
                            lock (this)
                                response = new CheckResponseCommand(_modifierCommand, ModificationNumber);
                            CommandToChannel(response, stream);
                        }
                        catch (Exception ex)
                        {
                            Log?.WriteToLog(ex, _errorPrefix);
                        }
                    }
                }
            }
        }
    }
}
