/*
 * Runs long operations over TCP. A base-port listener accepts DeliveryCommand requests, and each
 * request gets a Connection with its own listener on a free port from the configured range. The
 * _connections list, guarded by _locker, decides which ports are busy and lets
 * TransmitDataToClient find a connection by its id. Each Connection waits for its client, raises
 * ReceivedClientData, then blocks until the client disconnects, and always removes itself when
 * done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BaseCommunications.TCP.AbstractLayer;

namespace UniversalCommunications.LongOperationChannel
{
    /// <summary>
    /// Long operation server. A client sends a DeliveryCommand to the base port and gets a
    /// connection port from clientPortsRange; once it connects there, ReceivedClientData is raised
    /// and every TransmitDataToClient of that connection is written to it as a DeliveryCommand.
    /// The connection ends when the client closes it.
    /// </summary>
    public class Host : AbstractCommunicator, ILongOperationManager
    {
        /// <summary>
        /// Time for the client to connect to its connection port, in milliseconds.
        /// </summary>
        private const int ConnectTimeout = 30000;

        /// <summary>
        /// Guards _connections and _lastConnectionId; RemoveConnection, called from Close, also
        /// takes this lock.
        /// </summary>
        private readonly object _locker = new object();
        private readonly string _errorPrefix;
        private readonly int _port;
        private readonly int[] _connectionPorts;
        private readonly List<Connection> _connections = new List<Connection>();
        private TcpListener _listener;
        /// <summary>
        /// Incremented before use, so the first id is 1 and 0 appears only in the no-port response.
        /// </summary>
        private ulong _lastConnectionId;

        public event EventHandler<DeliveryEventArgs> ReceivedClientData;

        public Host(int serviceBasePort, int[] clientPortsRange)
        {
            _port = serviceBasePort;
            _connectionPorts = clientPortsRange;
            _errorPrefix = $"Long Operations Host Port={_port}:{Environment.NewLine}";
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Any, _port);
            _listener.Start();
            _ = StartTcpListener(_listener);
        }

        public void Stop()
        {
            _listener?.Stop();
            lock (_locker)
            {
                // Iterates a copy because each Close removes its connection from the list. The
                // lock is re-entrant, so the nested lock in RemoveConnection does not block.
                _connections.ToList().ForEach(item => item.Close());
            }
        }

        /// <inheritdoc />
        public void TransmitDataToClient(ulong connectionId, byte[] data)
        {
            Connection connection;
            lock (_locker)
            {
                // Only the lookup is locked; the write happens outside the lock, and Transmit
                // serializes writes per connection.
                connection = _connections.FirstOrDefault(item => item.ConnectionId == connectionId);
            }

            // Thrown for an unknown id or for a connection that has already ended and removed
            // itself.
            if (connection == null)
                throw new InvalidOperationException($"Connection {connectionId} is closed");

            connection.Transmit(data);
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

                _ = Task.Run(() =>
                {
                    try
                    {
                        using (client)
                        using (var stream = client.GetStream())
                        {
                            var command = CommandFromChannel<DeliveryCommand>(stream);
                            if (command == null)
                                return;

                            CommandToChannel(Open(command), stream);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log?.WriteToLog(ex, _errorPrefix);
                    }
                });
            }
        }

        private DeliveryResponseCommand Open(DeliveryCommand command)
        {
            lock (_locker)
            {
                // Picks the first range port not held by an open connection; with {5001, 5002} and
                // 5001 busy, it picks 5002. When every port is busy, FirstOrDefault gives 0.
                var port = _connectionPorts.Except(_connections.Select(item => item.Port)).FirstOrDefault();
                // The failure reaches the client as ChannelError, with a zero id and port.
                if (port == 0)
                    return new DeliveryResponseCommand(0, 0) { ChannelError = new Exception("No free ports found for the new connection") };

                // The constructor starts listening on the port before the response is returned, so
                // the client can connect as soon as it reads that port.
                var connection = new Connection(this, ++_lastConnectionId, port, command);
                _connections.Add(connection);
                _ = Task.Run(connection.Serve);
                return new DeliveryResponseCommand(connection.ConnectionId, port);
            }
        }

        private void RemoveConnection(Connection connection)
        {
            lock (_locker)
            {
                _connections.Remove(connection);
            }
        }

        /// <summary>
        /// One client of a long operation on its own port.
        /// </summary>
        private class Connection
        {
            private readonly Host _host;
            private readonly DeliveryCommand _command;
            private readonly TcpListener _listener;
            private TcpClient _client;
            private NetworkStream _stream;

            public ulong ConnectionId { get; }
            public int Port { get; }

            public Connection(Host host, ulong connectionId, int port, DeliveryCommand command)
            {
                _host = host;
                ConnectionId = connectionId;
                Port = port;
                _command = command;
                _listener = new TcpListener(IPAddress.Any, port);
                _listener.Start();
            }

            public void Serve()
            {
                try
                {
                    // The client has ConnectTimeout milliseconds to connect. On timeout the
                    // exception is logged, and finally frees the port.
                    var accept = _listener.AcceptTcpClientAsync();
                    if (!accept.Wait(ConnectTimeout))
                        throw new TimeoutException($"The client of connection {ConnectionId} did not connect to the port {Port}");

                    _client = accept.Result;
                    // Each connection accepts only one client, since its listener stops after the
                    // first accept.
                    _listener.Stop();
                    _stream = _client.GetStream();

                    var handler = _host.ReceivedClientData;
                    // The handler runs on another task, so Serve reaches the read loop that
                    // detects the disconnect while the operation proceeds and calls
                    // TransmitDataToClient with this ConnectionId.
                    Task.Run(() => handler?.Invoke(_host, new DeliveryEventArgs(_command.Descriptor, ConnectionId, _command.Data)));

                    // The client sends nothing more; the read ends when it closes the connection.
                    while (_stream.Read(new byte[1], 0, 1) > 0)
                    {
                    }
                }
                catch (Exception ex)
                {
                    _host.Log?.WriteToLog(ex, _host._errorPrefix);
                }
                finally
                {
                    // Runs on every ending, whether timeout, error or client close, so the port
                    // returns to the free pool.
                    Close();
                }
            }

            public void Transmit(byte[] data)
            {
                // Serializes writes so that commands from concurrent TransmitDataToClient calls do
                // not interleave on the stream.
                lock (this)
                {
                    CommandToChannel(new DeliveryCommand(_command.Descriptor, data), _stream);
                }
            }

            public void Close()
            {
                // Stops the listener in case no client has connected yet, closes the client if one
                // did, and drops the connection from the host's list.
                _listener.Stop();
                _client?.Close();
                _host.RemoveConnection(this);
            }
        }
    }
}
