/*
 * Connects to a data-transfer host and serves queries from it over TCP. Register sends a
 * RegisterCommand to the register port, and a successful reply supplies the request port, polling
 * interval, result port and client ID. Each poll connects to the request port, sends the client ID
 * and reads one QueryResponseCommand. The next poll is scheduled before the current response is
 * handled. The callback builds a result, which is pushed to the result port when the query asks
 * for one. Repeated failures while polling or sending results end the registration and raise
 * RequestErrorFound once.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using BaseCommunications.TCP.AbstractLayer;
using UniversalCommunications.DataTransferChannel.AbstractLayer;

namespace UniversalCommunications.DataTransferChannel
{
    public class Client : AbstractDataTransferCommunicator
    {
        /// <summary>
        /// Raised through RaiseRequestErrorFound. That method unregisters first and does nothing
        /// once IsRegistered is false, so the event fires at most once per registration.
        /// </summary>
        public event ErrorEventHandler RequestErrorFound;

        /// <summary>
        /// Number of consecutive failures tolerated. Failure number LimitOfRequestErrors + 1 (the
        /// fourth) ends the registration instead of retrying.
        /// </summary>
        const int LimitOfRequestErrors = 3;

        /// <summary>
        /// Milliseconds per attempt for retry back-off. Attempts 1, 2 and 3 wait 2000, 4000 and
        /// 6000 ms.
        /// </summary>
        const int ErrorDelayFactor = 2000;

        readonly string _networkAddress;

        readonly string _name;

        readonly int _registerPort;

        /// <summary>
        /// Set only by a successful RegisterOnHost; until then it keeps its default of zero.
        /// </summary>
        int _requestPort;

        int _resultPort;

        /// <summary>
        /// Counts consecutive polling failures only. It is reset to zero on any successful poll or
        /// when the limit is exceeded.
        /// </summary>
        int _requestErrorCount;

        /// <summary>
        /// Kept separate from the polling counter, so result-sending failures do not affect the
        /// polling back-off.
        /// </summary>
        int _sendingResultErrorCount;

        uint _clientId;

        readonly int _timeout;

        /// <summary>
        /// Delay after a successful poll, taken from the host's RequestInterval.
        /// </summary>
        int _requestDelay;

        readonly ReceivedQueryCallback _receivedQueryCallback;

        public bool IsRegistered { get; private set; }

        public bool RequestInProgress { get; private set; }

        /// <summary>
        /// A null callback throws at once. A timeout of zero leaves the socket timeouts at their
        /// defaults.
        /// </summary>
        public Client(string networkAddress, int registerPort, string name, ReceivedQueryCallback callback, int timeout = 0)
        {
            _networkAddress = networkAddress;
            _registerPort = registerPort;
            _name = name;
            _receivedQueryCallback = callback ?? throw new Exception("ReceivedQueryCallback is not assigned");
            _timeout = timeout;
        }

        /// <summary>
        /// Host will register this client and will be waiting for requests
        /// </summary>
        public Exception Register()
        {
            // Failures are returned as exceptions rather than thrown; null means success.
            if (IsRegistered)
            {
                return new Exception("Client already registered");
            }

            var error = RegisterOnHost();
            if (error != null)
            {
                return error;
            }

            // Must be set before StartNewRequest, because both StartNewRequest and Request return
            // immediately while unregistered.
            IsRegistered = true;
            StartNewRequest(0);
            return null;
        }

        /// <summary>
        /// Host will unregister this client and no more requests
        /// </summary>
        public void Unregister()
        {
            // Cleared before the host is told, so any poll waiting in StartNewRequest's delay
            // exits at Request's registration check.
            IsRegistered = false;
            UnregisterOnHost();
        }

        /// <summary>
        /// Request new queries from host
        /// </summary>
        async Task Request()
        {
            if (!IsRegistered)
            {
                return;
            }

            QueryResponseCommand responseCommand = null;
            try
            {
                RequestInProgress = true;
                responseCommand = await SendRequestToInternetWorkChannelAsync();
                RequestInProgress = false;
                _requestErrorCount = 0;
                // The next poll is scheduled here, before this response is processed, so query
                // handling can overlap the next request.
                StartNewRequest(_requestDelay);
            }
            catch (Exception ex)
            {
                _requestErrorCount++;
                if (_requestErrorCount > LimitOfRequestErrors)
                {
                    _requestErrorCount = 0;
                    WriteErrorToLogsAsync(ex, $@"Client Name = {_name}; ClientId={_clientId}. Too many errors during request to the DataTransfer Channel. Client canceled registration{Environment.NewLine}");
                    RaiseRequestErrorFound(ex);
                }
                else
                {
                    // Back-off grows with the attempt count; for example, the second consecutive
                    // failure waits 2 × 2000 = 4000 ms.
                    StartNewRequest(_requestErrorCount * ErrorDelayFactor);
                    WriteErrorToLogsAsync(ex, $@"Client Name = {_name}; ClientId={_clientId}. Attempt #{_requestErrorCount}. Error during request to the DataTransfer Channel{Environment.NewLine}");
                }
            }

            // Stays null after a failed poll, so only a successful read continues to result
            // handling.
            if (responseCommand == null)
            {
                return;
            }

            if (responseCommand.Error == null)
            {
                ResponseResult(responseCommand);
            }
            else
            {
                WriteErrorToLogsAsync(responseCommand.Error, $@"Client Name = {_name}; ClientId={_clientId}. Error during receiving result of request from the DataTransfer Channel{Environment.NewLine}");
                // An error reported by the host ends the registration, unlike transport errors,
                // which are retried.
                RaiseRequestErrorFound(responseCommand.Error);
            }
        }

        async Task StartNewRequest(int delay)
        {
            if (!IsRegistered)
            {
                return;
            }

            // A delay of zero, as used by Register, completes at once, so the first poll starts
            // immediately.
            await Task.Delay(delay);
            // Not awaited, so each poll runs independently and schedules its own successor.
            Request();
        }

        async Task ResponseResult(QueryResponseCommand responseCommand)
        {
            try
            {
                // The callback runs for every query; its result is discarded when ReturnResult is
                // false.
                var resultCommand = _receivedQueryCallback(responseCommand);
                if (responseCommand.ReturnResult)
                {
                    while (true)
                    {
                        // The push reports failure through resultCommand.ChannelError instead of
                        // throwing, so the same command object is inspected and resent.
                        await PushCommandToTcpChannelAsync(resultCommand, _networkAddress, _resultPort, _timeout);
                        if (resultCommand.ChannelError == null)
                        {
                            _sendingResultErrorCount = 0;
                            break;
                        }

                        _sendingResultErrorCount++;
                        // With a limit of 3, three failed pushes wait 2, 4 and 6 seconds; the
                        // fourth throws into the catch below, which ends the registration.
                        if (_sendingResultErrorCount > LimitOfRequestErrors)
                        {
                            _sendingResultErrorCount = 0;
                            throw resultCommand.ChannelError;
                        }

                        WriteErrorToLogsAsync(resultCommand.ChannelError, $@"Client Name = {_name}; ClientId={_clientId}. Attempt #{_sendingResultErrorCount}. Error during sending result to the DataTransfer Channel{Environment.NewLine}");
                        await Task.Delay(_sendingResultErrorCount * ErrorDelayFactor);
                    }
                }
            }
            catch (Exception ex)
            {
                RaiseRequestErrorFound(ex);
                WriteErrorToLogsAsync(ex, $@"Client Name = {_name}; ClientId={_clientId}. Too many errors during sending result to the DataTransfer Channel. Client canceled registration{Environment.NewLine}");
            }
        }

        async Task WriteErrorToLogsAsync(Exception error, string errorPrefix)
        {
            // Logging runs on a separate task; when Log is null nothing is written.
            var task = new Task(() => Log?.WriteToLog(error, errorPrefix));
            task.Start();
            await task;
        }

        /// <summary>
        /// Synchronous form of the request exchange below: connect, send the client ID as a uint,
        /// then read one QueryResponseCommand.
        /// </summary>
        QueryResponseCommand SendRequestToInternetWorkChannel()
        {
            using (var tcpClient = new TcpClient())
            {
                // Choose the timeout according to expectation of waiting a response
                if (_timeout != 0)
                {
                    // Applied only when a timeout was given; zero keeps the TcpClient defaults,
                    // under which reads and writes wait without limit.
                    tcpClient.ReceiveTimeout = _timeout;
                    tcpClient.SendTimeout = _timeout;
                }

                tcpClient.Connect(_networkAddress, _requestPort);
                using (var channelStream = tcpClient.GetStream())
                {
                    // Send clientId
                    UIntToChannel(_clientId, channelStream);

                    return CommandFromChannel<QueryResponseCommand>(channelStream);
                }
            }
        }

        async Task<QueryResponseCommand> SendRequestToInternetWorkChannelAsync()
        {
            using (var tcpClient = new TcpClient())
            {
                // Choose the timeout according to expectation of waiting a response
                if (_timeout != 0)
                {
                    tcpClient.ReceiveTimeout = _timeout;
                    tcpClient.SendTimeout = _timeout;
                }

                await tcpClient.ConnectAsync(_networkAddress, _requestPort);
                using (var channelStream = tcpClient.GetStream())
                {
                    // Send clientId
                    await UIntToChannelAsync(_clientId, channelStream);

                    return CommandFromChannel<QueryResponseCommand>(channelStream);
                }
            }
        }

        Exception RegisterOnHost()
        {
            var registerCommand = new RegisterCommand(_name, doUnregister: false);
            var response = SendCommandToTcpChannel<RegisterCommand, RegisterResponseCommand>(registerCommand, _networkAddress, _registerPort, _timeout);
            // A failure while sending, recorded on the outgoing command, takes precedence over an
            // error reported in the reply.
            var error = registerCommand.ChannelError ?? response.ChannelError;
            if (error == null)
            {
                _requestPort = response.RequestPort;
                _requestDelay = response.RequestInterval;
                _resultPort = response.ResultPort;
                _clientId = response.ClientId;
            }
            return error;
        }

        void UnregisterOnHost()
        {
            var registerCommand = new RegisterCommand(_name, doUnregister: true);
            // The returned task is not awaited, so Unregister returns without waiting for the
            // host.
            var task = PushCommandToTcpChannelAsync(registerCommand, _networkAddress, _registerPort, _timeout);
        }

        void RaiseRequestErrorFound(Exception ex)
        {
            if (!IsRegistered)
            {
                return;
            }

            // Unregister runs before handlers are invoked, so IsRegistered is already false when
            // they run.
            Unregister();
            RequestErrorFound?.Invoke(this, new ErrorEventArgs(ex));
        }
    }
}
