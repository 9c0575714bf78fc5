/*
 * Runs the host side of a query channel over TCP. A register port accepts one RegisterCommand per
 * connection. For a new name it assigns a client id and the lowest free request port, creates a
 * ClientHandler and replies with those ports; a command with DoUnregister disposes that client's
 * handler instead. Queries passed to SendQuery are queued on the named client's ClientItem.
 * Clients return results on a separate result port, where each result is matched by client id and
 * query id, removed from the queue and handed to its callback on a new task. The handler list is
 * shared under one lock, and Start must run before Stop.
 */
using BaseCommunications.Log;
using BaseCommunications.Log.AbstractLayer;
using BaseCommunications.TCP.AbstractLayer;
using BaseInfrastructure.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UniversalCommunications.DataTransferChannel.AbstractLayer;
using UniversalCommunications.Errors;

namespace UniversalCommunications.DataTransferChannel
{
    /// <summary>
    /// The Query 'request-result' Host class
    /// </summary>
    public class Host : AbstractDataTransferCommunicator, IDataTransferManager, IClientHandlersContainer
    {
        /// <summary>
        /// Prefixes added to logged exceptions so each entry shows which listener and port failed;
        /// both are built once in the constructor.
        /// </summary>
        private readonly string _registerErrorPrefix;
        private readonly string _resultErrorPrefix;

        /// <summary>
        /// Created inside StartAsyncRegisterListener and set back to null by Stop, so it is null
        /// before Start and after Stop.
        /// </summary>
        private TcpListener _registerListener;

        private readonly int _registerPort;
        /// <summary>
        /// Pool of request ports handed to clients; a port is free when no ClientHandler in
        /// clientHandlers uses it.
        /// </summary>
        private readonly int[] _requestPorts;
        public int RequestInterval { get; }
        public int IntervalDeviation { get; }
        /// <summary>
        /// Milliseconds a sent query stays valid; passed with each query to ClientItem.AddQuery.
        /// </summary>
        public int SentQueryLifetime { get; }
        private readonly int _resultPort;
        private TcpListener _resultListener;
        /// <summary>
        /// Shared by both accept loops, the continuation in ObserveListener and the callback
        /// handlers. Clearing it ends the loops and silences listener faults during shutdown.
        /// </summary>
        private bool isListening;

        /// <summary>
        /// Guards clientHandlers for lookups, additions and removals. Id and port allocation run
        /// inside it, so two registrations at the same time cannot take the same id or port.
        /// </summary>
        private readonly object _requestHandlersLocker = new object();

        /// <summary>
        /// One handler per registered client, each holding one request port and one ClientItem.
        /// Clients are found by ServerId, which is compared against a registering ClientName, or by
        /// ClientId.
        /// </summary>
        private readonly List<ClientHandler> clientHandlers = new List<ClientHandler>();

        #region Events

        /// <summary>
        /// RegisterClient is raised with the client name after a successful registration reply has
        /// been written. UnregisterClient is raised from RemoveClientHandler with the handler's
        /// ServerId.
        /// </summary>
        public event RegisterEventHandler RegisterClient;
        public event RegisterEventHandler UnregisterClient;

        #endregion

        /// <summary>
        /// Create the Host object
        /// </summary>
        /// <param name="registerPort">port for the register commands</param>
        /// <param name="requestPorts">ports for sending the queries</param>
        /// <param name="requestInterval">ms - time interval between client processing the queries</param>
        /// <param name="intervalDeviation">time interval deviation for the clients polling the queries (ms)</param>
        /// <param name="sentQueryLifetime">the sent query validation time (ms)</param>
        /// <param name="resultPort">a port for the query results</param>
        public Host(int registerPort, int[] requestPorts, int requestInterval, int intervalDeviation, int sentQueryLifetime, int resultPort)
        {
            _registerPort = registerPort;
            _requestPorts = requestPorts;
            RequestInterval = requestInterval;
            IntervalDeviation = intervalDeviation;
            SentQueryLifetime = sentQueryLifetime;
            _resultPort = resultPort;

            _registerErrorPrefix = string.Format("DataTransferChannel Host. RegisterPort={0}:{1}", _registerPort, Environment.NewLine);
            _resultErrorPrefix = string.Format("DataTransferChannel Host. ResultPort={0}:{1}", resultPort, Environment.NewLine);
            // Log is not set here; every write to it below uses ?., so an unset log is skipped.
            LogManager = new LogManager("DataTransferChannel");
        }

        #region interface for User

        /// <summary>
        /// Start listening the ports
        /// </summary>
        public void Start()
        {
            // Set before the loops start, because each accept loop checks it before its first
            // accept.
            isListening = true;
            // Each StartAsync method runs synchronously up to its first await, so both listeners
            // are bound before Start returns, and a bind failure reaches ObserveListener as an
            // already faulted task. The result port opens first, so it is listening before any
            // client can be told about it; if it fails, the register listener is never started.
            ObserveListener(StartAsyncResultListener(), _resultErrorPrefix, _resultPort);
            ObserveListener(StartAsyncRegisterListener(), _registerErrorPrefix, _registerPort);
        }

        /// <summary>
        /// Stop listening the ports
        /// </summary>
        public void Stop()
        {
            // Cleared before the sockets are stopped. Stopping a TcpListener makes the pending
            // AcceptTcpClientAsync fail, and ObserveListener then sees isListening false and logs
            // nothing.
            isListening = false;
            // Both listeners are used without null checks, so Stop requires a prior Start.
            _registerListener.Stop();
            _resultListener.Stop();

            lock (_requestHandlersLocker)
            {
                // The loop ends only when the list is empty, so each Dispose must take its handler
                // out of clientHandlers. C# locks are re-entrant, so RemoveClientHandler can take
                // this same lock from this thread.
                while (clientHandlers.Count > 0)
                    clientHandlers.First().Dispose();
            }
            _registerListener = null;
            _resultListener = null;
        }

        #endregion

        #region IClientHandlersContainer realization

        /// <summary>
        /// Takes a handler out of the list under the lock, then raises UnregisterClient after the
        /// lock is released, so subscribers do not run while it is held.
        /// </summary>
        void IClientHandlersContainer.RemoveClientHandler(ClientHandler handler)
        {
            lock (_requestHandlersLocker)
                clientHandlers.Remove(handler);

            UnregisterClient?.Invoke(this, new RegisterEventArgs(handler.ClientItem.ServerId));
        }

        #endregion

        #region IDataTransferManager interface realization

        /// <summary>
        /// Builds a snapshot with one RequestHandlerInfo per registered handler, each wrapping that
        /// handler's single ClientInfo. RequestPortsCount is the size of the configured pool, not
        /// the number of ports in use.
        /// </summary>
        HostInfo IDataTransferManager.GetInfo()
        {
            var requestHandlerInfos = clientHandlers.Select(item => new RequestHandlerInfo(item.Port, new[] { item.ClientInfo })).ToList();
            return new HostInfo(_registerPort, _requestPorts.Count(), RequestInterval, IntervalDeviation, SentQueryLifetime, _resultPort, requestHandlerInfos);
        }

        /// <summary>
        /// Looks the client up by ServerId under the lock but queues the query outside it. An
        /// unknown id is reported to the callback on a new task, with a null result and a
        /// ClientException, so in that case the callback does not run on the caller's thread. With
        /// no callback, the query is simply dropped.
        /// </summary>
        void IDataTransferManager.SendQuery(string serverId, Query query, SendQueryCallback callback)
        {
            ClientItem targetClient;
            lock (_requestHandlersLocker)    
                targetClient = clientHandlers.FirstOrDefault(item => item.ClientItem.ServerId == serverId)?.ClientItem;

            if (targetClient == null)
            {
                if (callback != null)
                {
                    var task = new Task(() => callback(serverId, query, null, new ClientException($"Server with Id \"{serverId}\" is not registered")));
                    task.Start();
                }
                return;
            }

            // The query is only queued here; its callback fires later, when a matching
            // QueryResultCommand arrives on the result port.
            targetClient.AddQuery(query, callback, SentQueryLifetime);
        }

        #endregion

        #region Async Listeners for the register requests

        /// <summary>
        /// Binds the register listener, then accepts connections until isListening is cleared. Each
        /// accepted TcpClient is handled on its own task, passed in as the task state, so a slow
        /// client does not block further accepts.
        /// </summary>
        private async Task StartAsyncRegisterListener()
        {
            _registerListener = new TcpListener(IPAddress.Any, _registerPort);
            _registerListener.Start();

            while (isListening)
            {
                var client = await _registerListener.AcceptTcpClientAsync();
                // One request and reply per connection: read a RegisterCommand, decide under the
                // lock, write a RegisterResponseCommand, then close. Exceptions are logged and no
                // reply is sent; this includes RegisterResponseCommand throwing in its constructor
                // when RequestInterval is not positive.
                var task = new Task(clientObj =>
                                    {
                                        try
                                        {
                                            RegisterCommand registerCommand;
                                            RegisterResponseCommand responseCommand;

                                            using (var tcpClient = (TcpClient)clientObj)
                                            {
                                                using (var stream = tcpClient.GetStream())
                                                {
                                                    registerCommand = CommandFromChannel<RegisterCommand>(stream);
                                                    // A missing or unreadable command gets an error
                                                    // reply with both ports and the id set to 0.
                                                    if (registerCommand == null)
                                                        responseCommand = new RegisterResponseCommand(0, RequestInterval, 0, 0) { ChannelError = new ClientException("RegisterCommand is not found or not valid format") };
                                                    else
                                                    {
                                                        lock (_requestHandlersLocker)    
                                                        {
                                                            var clientHandler = clientHandlers.FirstOrDefault(item => item.ClientItem.ServerId == registerCommand.ClientName);
                                                            //new client
                                                            if (clientHandler == null)
                                                            {
                                                                // Unregistering an unknown name is ignored: the
                                                                // return leaves the task without a reply, and the
                                                                // using blocks close the connection.
                                                                if (registerCommand.DoUnregister)
                                                                    return;

                                                                // Ids start at 1, so a ClientId of 0 in a reply
                                                                // always means registration failed.
                                                                var clientId = AllocateClientId(clientHandlers.Select(handler => handler.ClientItem).ToList());
                                                                if (clientId.HasValue)
                                                                {
                                                                    var clItem = new ClientItem(registerCommand.ClientName, clientId.Value);
                                                                    // Takes the lowest free port from the pool and adds
                                                                    // the handler to clientHandlers while the lock is
                                                                    // still held.
                                                                    var allocatedHandler = AllocateClientHandler(clItem);
                                                                    if (allocatedHandler != null)
                                                                        responseCommand = new RegisterResponseCommand(allocatedHandler.Port, RequestInterval, _resultPort, clientId.Value);
                                                                    else
                                                                    {
                                                                        // No port is free. The id just allocated is not
                                                                        // kept, because no handler was added to hold it.
                                                                        responseCommand = new RegisterResponseCommand(0, RequestInterval, 0, 0);
                                                                        responseCommand.ChannelError = new ClientException("No free assigned ports.");
                                                                    }
                                                                }
                                                                else
                                                                    responseCommand = new RegisterResponseCommand(0, RequestInterval, 0, 0) { ChannelError = new ClientException("Too many clients.") };
                                                            }
                                                            //is already registered
                                                            else
                                                            {
                                                                //unregister client
                                                                if (registerCommand.DoUnregister)
                                                                {
                                                                    // Unregistering a known client disposes its handler
                                                                    // and returns without writing a reply.
                                                                    clientHandler.Dispose();
                                                                    return;
                                                                }

                                                                // A second registration under a name already in use
                                                                // is rejected; the existing client keeps its port
                                                                // and id.
                                                                responseCommand = new RegisterResponseCommand(0, RequestInterval, 0, 0);
                                                                responseCommand.ChannelError = new ClientException($"The Client Name\"{ registerCommand.ClientName }\" already exists.{Environment.NewLine}Client Name must be unique.");
                                                            }
                                                        }
                                                    }
                                                    CommandToChannel(responseCommand, stream);
                                                }
                                            }
                                            // A positive RequestPort marks success, so
                                            // RegisterClient is raised only for new clients, after
                                            // the reply is sent and outside the lock.
                                            if (responseCommand.RequestPort > 0)
                                                RegisterClient?.Invoke(this, new RegisterEventArgs(registerCommand?.ClientName));
                                        }
                                        catch (Exception ex)
                                        {
                                            Log?.WriteToLog(ex, _registerErrorPrefix);
                                            LogManager?.RegisterInternetworkError(GetType().Name, "Register Callback", _registerPort, ex);
                                        }
                                    }, client);
                task.Start();
            }
        }

        /// <summary>
        /// Handles one registration for a connection accepted through BeginAcceptTcpClient, with
        /// the same steps as the task in StartAsyncRegisterListener. It does nothing once
        /// isListening is false, and it first passes ar.AsyncState to SetWaitHandle with false.
        /// </summary>
        private void RegisterCallback(IAsyncResult ar)
        {
            if (isListening == false)
                return;

            SetWaitHandle(ar.AsyncState, false);

            try
            {
                RegisterCommand registerCommand;
                RegisterResponseCommand responseCommand;
                
                //receive the register command
                using (var tcpClient = _registerListener.EndAcceptTcpClient(ar))
                {
                    using (var stream = tcpClient.GetStream())
                    {
                        registerCommand = CommandFromChannel<RegisterCommand>(stream);
                        if (registerCommand == null)
                            responseCommand = new RegisterResponseCommand(0, RequestInterval, 0, 0) { ChannelError = new ClientException("RegisterCommand is not found or not valid format") };
                        else
                        {
                            lock (_requestHandlersLocker)    
                            {
                                var clientHandler = clientHandlers.FirstOrDefault(item => item.ClientItem.ServerId == registerCommand.ClientName);
                                //new client
                                if (clientHandler == null)
                                {
                                    if (registerCommand.DoUnregister)
                                        return;

                                    var clientId = AllocateClientId(clientHandlers.Select(handler => handler.ClientItem).ToList());
                                    if (clientId.HasValue)
                                    {
                                        var clientItem = new ClientItem(registerCommand.ClientName, clientId.Value);
                                        var client = AllocateClientHandler(clientItem);
                                        if (client != null)
                                            responseCommand = new RegisterResponseCommand(client.Port, RequestInterval, _resultPort, clientId.Value);
                                        else
                                        {
                                            responseCommand = new RegisterResponseCommand(0, RequestInterval, 0, 0);
                                            responseCommand.ChannelError = new ClientException("No free assigned ports.");
                                        }
                                    }
                                    else
                                        responseCommand = new RegisterResponseCommand(0, RequestInterval, 0, 0) { ChannelError = new ClientException("Too many clients.") };
                                }
                                //is already registered
                                else
                                {
                                    //unregister client
                                    if (registerCommand.DoUnregister)
                                    {
                                        clientHandler.Dispose();
                                        return;
                                    }

                                    responseCommand = new RegisterResponseCommand(0, RequestInterval, 0, 0);
                                    responseCommand.ChannelError = new ClientException($"The Client Name\"{ registerCommand.ClientName }\" already exists.{Environment.NewLine}Client Name must be unique.");
                                }
                            }
                        }
                        CommandToChannel(responseCommand, stream);
                    }
                }

                // As in the async listener, only a successful registration, one with a port above
                // 0, raises RegisterClient.
                if (responseCommand.RequestPort > 0)
                    RegisterClient?.Invoke(this, new RegisterEventArgs(registerCommand?.ClientName));

            }
            catch (Exception ex)
            {
                Log?.WriteToLog(ex, _registerErrorPrefix);
                LogManager?.RegisterInternetworkError(GetType().Name, "Register Callback", _registerPort, ex);
            }
        }

        #endregion

        #region Async Listeners for the query results

        /// <summary>
        /// Binds the result listener and accepts until isListening is cleared. Each result
        /// connection is one-way: it is read once and closed, with no reply.
        /// </summary>
        private async Task StartAsyncResultListener()
        {
            _resultListener = new TcpListener(IPAddress.Any, _resultPort);
            _resultListener.Start();

            while (isListening)
            {
                var client = await _resultListener.AcceptTcpClientAsync();
                var task = new Task(clientObj =>
                                    {
                                        try
                                        {
                                            QueryResultCommand resultCommand;
                                            // The connection is closed before the command is
                                            // processed, so the lookups and the callback do not
                                            // hold the socket.
                                            using (var tcpClient = (TcpClient)clientObj)
                                            {
                                                using (var stream = tcpClient.GetStream())
                                                    resultCommand = CommandFromChannel<QueryResultCommand>(stream);
                                            }
                                            // Every failure from here on is thrown and caught
                                            // below, so it is only logged and the client is not
                                            // told.
                                            if (resultCommand == null)
                                                throw new Exception("QueryResultCommand is not valid");

                                            ClientItem clientItem;
                                            lock (_requestHandlersLocker)    
                                                clientItem = clientHandlers.FirstOrDefault(item => item.ClientItem.ClientId == resultCommand.ClientId)?.ClientItem;
                                            if (clientItem == null)
                                                throw new Exception($"Client for ClientId={resultCommand.ClientId} is not found");

                                            var queryItem = clientItem.GetQueryItem(resultCommand.QueryId);
                                            if (queryItem == null)
                                                throw new Exception($"QueryItem for Client \"{clientItem.ServerId}\" & QueryId={resultCommand.QueryId} is not found");

                                            // The query is removed before its callback runs, so a
                                            // second result for the same QueryId finds no
                                            // QueryItem and is logged instead of firing the
                                            // callback twice.
                                            clientItem.RemoveQuery(queryItem.QueryId);
                                            var callbackTask = new Task(() =>
                                                                    {
                                                                        queryItem.SendQueryCallback(clientItem.ServerId, queryItem.Query, resultCommand.Result, resultCommand.Error);
                                                                    });
                                            callbackTask.Start();
                                        }
                                        catch (Exception ex)
                                        {
                                            Log?.WriteToLog(ex, _resultErrorPrefix);
                                            LogManager?.RegisterInternetworkError(GetType().Name, "Result Callback", _resultPort, ex);
                                        }
                                    }, client);
                task.Start();
            }
        }

        /// <summary>
        /// Handles one result connection accepted through BeginAcceptTcpClient, with the same steps
        /// as the task in StartAsyncResultListener; it returns at once if isListening is false.
        /// </summary>
        private void ResultCallback(IAsyncResult ar)
        {
            if (isListening == false)
                return;

            SetWaitHandle(ar.AsyncState, false);
            try
            {
                QueryResultCommand resultCommand;

                //receive the results
                using (var tcpClient = _resultListener.EndAcceptTcpClient(ar))
                {
                    using (var stream = tcpClient.GetStream())
                    {
                        resultCommand = CommandFromChannel<QueryResultCommand>(stream);
                    }
                }
                if (resultCommand == null)
                    throw new Exception("QueryResultCommand is not valid");

                ClientItem clientItem;
                lock (_requestHandlersLocker)    
                    clientItem = clientHandlers.FirstOrDefault(item => item.ClientItem.ClientId == resultCommand.ClientId)?.ClientItem;
                if (clientItem == null)
                    throw new Exception($"Client for ClientId={resultCommand.ClientId} is not found");

                var queryItem = clientItem.GetQueryItem(resultCommand.QueryId);
                if (queryItem == null)
                    throw new Exception($"QueryItem for Client \"{clientItem.ServerId}\" & QueryId={resultCommand.QueryId} is not found");

                clientItem.RemoveQuery(queryItem.QueryId);
                var task = new Task(() =>
                                    {
                                        queryItem.SendQueryCallback(clientItem.ServerId, queryItem.Query, resultCommand.Result, resultCommand.Error);
                                    });
                task.Start();
            }
            catch (Exception ex)
            {
                Log?.WriteToLog(ex, _resultErrorPrefix);
                LogManager?.RegisterInternetworkError(GetType().Name, "Result Callback", _resultPort, ex);
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// Attaches error reporting to a listener task. If the task is already faulted here, the
        /// listener failed before its first await, for example while binding the port.
        /// GetAwaiter().GetResult() then rethrows that original exception, not an
        /// AggregateException, to the caller of Start.
        /// </summary>
        private void ObserveListener(Task listenerTask, string errorPrefix, int port)
        {
            if (listenerTask.IsFaulted)
                listenerTask.GetAwaiter().GetResult();

            // Later faults, such as a failed accept, are logged only while still listening; a
            // fault after Stop comes from closing the socket and is ignored. After any fault the
            // loop has ended, so that port accepts no more connections.
            listenerTask.ContinueWith(t =>
            {
                if (!isListening)
                    return;
                var ex = t.Exception.GetBaseException();
                Log?.WriteToLog(ex, errorPrefix);
                LogManager?.RegisterInternetworkError(GetType().Name, "Listener", port, ex);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Must be called while holding _requestHandlersLocker. It picks the smallest configured
        /// port not used by any handler. With ports {5001,5002,5003} and handlers on 5001 and 5003,
        /// the new handler gets 5002; with all ports in use it returns null. The new handler shares
        /// this host's Log and LogManager.
        /// </summary>
        private ClientHandler AllocateClientHandler(ClientItem clientItem)
        {
            var allocatedPorts = clientHandlers.Select(item => item.Port).ToList();
            var freePorts = _requestPorts.Except(allocatedPorts);
            if (!freePorts.Any())
                return null;

            int port = freePorts.Min();
            var result = new ClientHandler(this, port, clientItem) { Log = Log, LogManager = LogManager };
            clientHandlers.Add(result);

            return result;
        }

        /// <summary>
        /// Returns the smallest id from 1 upward that no item uses; for example, used ids {1,2,4}
        /// give 3. usedIds is enumerated again for each candidate.
        /// </summary>
        private static uint? AllocateClientId(IEnumerable<ClientItem> clientItems)
        {
            var usedIds = clientItems.Select(item => item.ClientId);
            for (uint id = 1; id <= uint.MaxValue; id++)
            {
                if (!usedIds.Any(item => item == id))
                    return id;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Exposes the inherited log to handlers through the IClientHandlersContainer interface.
        /// </summary>
        AbstractLog IClientHandlersContainer.Log => Log;
    }
}
