/*
 * Serves one registered client on its own port. The constructor starts listening and launches a
 * background accept loop, and each connection is handled on a pool task. That task reads a uint
 * client id, builds a QueryResponseCommand from the shared ClientItem and writes it back. Dispose
 * runs once: it stops cleaning and the listener, then deregisters from the container.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UniversalCommunications.DataTransferChannel.AbstractLayer;
using UniversalCommunications.Errors;

namespace UniversalCommunications.DataTransferChannel
{
    /// <summary>
    /// Listens on the client's request port: each request carries the client id and is answered
    /// with the oldest pending query of the client (QueryId 0 when there is none).
    /// </summary>
    public class ClientHandler : AbstractDataTransferCommunicator, IDisposable
    {
        private readonly IClientHandlersContainer _container;
        private readonly TcpListener _listener;
        private readonly string _errorPrefix;
        private bool _isDisposed;

        public int Port { get; }

        public ClientItem ClientItem { get; }

        /// <summary>
        /// Builds a new snapshot object on each read from ClientItem's current values.
        /// </summary>
        public ClientInfo ClientInfo => new ClientInfo(ClientItem.ServerId, ClientItem.ClientId, ClientItem.QueryInfos, ClientItem.LastVerificationTime);

        internal ClientHandler(IClientHandlersContainer container, int port, ClientItem clientItem)
        {
            _container = container;
            Port = port;
            ClientItem = clientItem;
            _errorPrefix = $"DataTransferChannel ClientHandler Port={port}:{Environment.NewLine}";
            _listener = new TcpListener(IPAddress.Any, port);
            _listener.Start();
            // Discarded task: the loop runs in the background and ends when stopping the listener
            // makes the accept throw.
            _ = StartAsyncRequestListener();
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            // Set first so that a second call returns at once and the accept loop's condition
            // fails.
            _isDisposed = true;
            ClientItem.StopCleaning();
            _listener.Stop();
            _container.RemoveClientHandler(this);
        }

        private async Task StartAsyncRequestListener()
        {
            while (!_isDisposed)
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

                // Each request runs on its own task so a slow client does not delay the next
                // accept. Failures are logged and do not end the loop.
                _ = Task.Run(() =>
                {
                    try
                    {
                        using (client)
                        using (var stream = client.GetStream())
                            CommandToChannel(CreateResponse(UIntFromChannel(stream)), stream);
                    }
                    catch (Exception ex)
                    {
                        (Log ?? _container.Log)?.WriteToLog(ex, _errorPrefix);
                        LogManager?.RegisterInternetworkError(GetType().Name, "Request", Port, ex);
                    }
                });
            }
        }

        private QueryResponseCommand CreateResponse(uint clientId)
        {
            // A mismatched id, for example 7 on a port registered to client 5, gets QueryId 0 and
            // a ClientException that is sent back to the caller.
            if (clientId != ClientItem.ClientId)
                return new QueryResponseCommand(clientId, 0, null, false, new ClientException($"ClientId={clientId} is not registered on the port {Port}"));

            var queryItem = ClientItem.GetPendingQueryItem();
            if (queryItem == null)
                return new QueryResponseCommand(clientId, 0, null, false);

            // Marked sent before the response is built. The last argument is true only when the
            // query carries a SendQueryCallback.
            queryItem.SetStatus(QueryItem.Statuses.sent);
            return new QueryResponseCommand(clientId, queryItem.QueryId, queryItem.Query, queryItem.SendQueryCallback != null);
        }
    }
}
