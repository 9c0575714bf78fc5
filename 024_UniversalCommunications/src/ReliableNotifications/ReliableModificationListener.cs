/*
 * Registers a client with a notification host, then polls the host on a timer for messages queued
 * for that client and raises ModificationFound once per message. StartListening sends a listen
 * command to the host port, keeps the dedicated listening port from the reply and starts the
 * timer. Each tick sends a CheckReliableNotificationCommand with the client id to that port. Any
 * channel error or a reply without a message list stops listening and raises
 * VerificationErrorFound instead. StopListening sends a matching cancel command to the host unless
 * it is called with onError.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using BaseCommunications.Log.AbstractLayer;
using BaseCommunications.TCP.AbstractLayer;
using UniversalCommunications.ReliableNotifications.Commands;

namespace UniversalCommunications.ReliableNotifications
{
    /// <summary>
    /// Класс регистрирует клиента у сервера и по таймеру забирает с сервера накопившиеся для него команды, передавая их подписчикам.
    /// </summary>
    public class ReliableModificationListener : AbstractCommunicator
    {
        #region Values

        /// <summary>
        /// Set only after a successful registration and cleared first in StopListening; each tick
        /// reads it to decide whether to restart the timer.
        /// </summary>
        public bool IsListening;

        // RNHandler
        private readonly string _networkAddress;
        private readonly int _hostPort;
        private readonly string _clientId;
        /// <summary>
        /// Port returned by the host in the listen response; polls go here, not to _hostPort.
        /// </summary>
        private int _listeningPort;
        private readonly int _timeout;

        private readonly Timer _checkTimer;

        /// <summary>
        /// The four registration values are kept so that StopListening can send a cancel command
        /// matching the listen request.
        /// </summary>
        private string _objectId;
        private string _clientMachineName;
        private string _userName;
        private string _appId;

        /// <summary>
        /// Log prefix, built only once the listening port is known.
        /// </summary>
        private string _errorPrefix;

        #endregion

        #region Events

        public event UoModificationEventHandler ModificationFound;
        public event ErrorEventHandler VerificationErrorFound;

        #endregion

        #region Constructor

        /// <summary>
        /// timeout is passed unchanged to the registration send and to every poll; checkInterval is
        /// the timer period in milliseconds.
        /// </summary>
        public ReliableModificationListener(string networkAddress, int port, string clientId, int checkInterval, int timeout = 0)
        {
            _networkAddress = networkAddress;
            _hostPort = port;
            _clientId = clientId;

            _timeout = timeout;

            _checkTimer = new Timer(checkInterval);
            _checkTimer.Elapsed += CheckTimer_Elapsed;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Отправляем уведомление на сервер, который содержит информацию о папке.
        /// </summary>
        /// <param name="objectId"></param>
        /// <param name="clientMachineName"></param>
        /// <param name="userName"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public Exception StartListening(string objectId, string clientMachineName, string userName, string appId)
        {
            // A second call while listening does nothing and also returns null.
            if (IsListening)
            {
                return null;
            }

            var notifyCommand = new ReliableNotificationCommand(objectId, clientMachineName, userName, appId, _clientId, ReliableNotificationCommand.Actions.listen);
            var responseCommand = SendCommandToTcpChannel<ReliableNotificationCommand, ReliableNotificationResponseCommand>(notifyCommand, _networkAddress, _hostPort, _timeout);

            // An error from sending the request takes priority over an error carried in the
            // response.
            var error = notifyCommand.ChannelError ?? responseCommand.ChannelError;
            if (error != null)
            {
                return error;
            }

            _listeningPort = responseCommand.ListeningPort;

            _errorPrefix = $"{nameof(ReliableModificationListener)} Port={_listeningPort}:{Environment.NewLine}";

            _objectId = objectId;
            _clientMachineName = clientMachineName;
            _userName = userName;
            _appId = appId;

            _checkTimer.Start();
            IsListening = true;

            return null;
        }

        /// <summary>
        /// Мы перестаем слушать по-сокетному для обновлений, отправляем сообщение на сервер, что мы отключились.
        /// </summary>
        /// <param name="onError"></param>
        public void StopListening(bool onError)
        {
            if (!IsListening)
            {
                return;
            }

            // The flag is cleared before the timer stops, so a tick already running will not
            // restart the timer at its end.
            IsListening = false;
            _checkTimer.Stop();

            // With onError no cancel command is sent; only the local timer is stopped.
            if (onError)
            {
                return;
            }

            var notifyCommand = new ReliableNotificationCommand(_objectId, _clientMachineName, _userName, _appId, _clientId, ReliableNotificationCommand.Actions.cancel);

            // The cancel uses a fixed 3000 timeout instead of _timeout, and a failure is only
            // logged.
            PushCommandToTcpChannel(notifyCommand, _networkAddress, _hostPort, 3000);
            if (notifyCommand.ChannelError != null)
            {
                Log?.WriteToLog(notifyCommand.ChannelError, "Disconnect from service " + _errorPrefix);
            }
        }

        /// <summary>
        /// По таймеру обращаемся к серверу. Если слушатель перестал слушать своего слушателя- то ничего не получим.
        /// </summary>
        private async void CheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps a new tick from being scheduled while this poll and its
            // handlers run.
            _checkTimer.Stop();

            var checkCommand = new CheckReliableNotificationCommand(_clientId);
            var responseCommand = SendCommandToTcpChannel<CheckReliableNotificationCommand, CheckReliableResponseCommand>(checkCommand, _networkAddress, _listeningPort, _timeout);

            // responseCommand may be null here, hence the null-conditional access.
            var error = checkCommand.ChannelError ?? responseCommand?.ChannelError;
            if (error != null)
            {
                StopListening(true);
                RaiseVerificationErrorFound(error);

                return;
            }

            // The handler sends no list when it has no client with this id, and that case counts
            // as a lost connection.
            if (responseCommand?.NewCommands == null)
            {
                StopListening(true);
                RaiseVerificationErrorFound(new Exception("Lost connection!"));

                return;
            }

            if (ModificationFound != null && responseCommand.NewCommands.Any())
            {
                #region Invoke modifications

                // Messages are raised on a separate task in TimeStamp order, one event per
                // message. Awaiting the task keeps the timer stopped until every handler has
                // returned, and a handler exception is logged without ending polling.
                var task = new Task(
                    argCommands =>
                    {
                        var cmds = (System.Collections.Generic.List<CommandInfo>)argCommands;
                        foreach (var cmd in cmds.OrderBy(c => c.TimeStamp).ToList())
                        {
                            ModificationFound(this, new UoModificationEventArgs(cmd.Message));
                        }
                    },
                    responseCommand.NewCommands);
                task.Start();
                try
                {
                    await task;
                }
                catch (Exception ex)
                {
                    Log?.WriteToLog(ex, "ModificationFound handler " + _errorPrefix);
                }

                #endregion
            }

            // Polling resumes only on success while still listening; both error paths above leave the timer stopped.
            if (IsListening)
            {
                _checkTimer.Start();
            }
        }

        /// <summary>
        /// Эта система необходима, когда сам обработчик (хозяин) ожидания - объявляет об ошибке. Например, сеть пропала, не достучался до обработчика оповещения. 
        /// </summary>
        public void RaiseVerificationErrorFound(Exception error)
        {
            VerificationErrorFound?.Invoke(this, new ErrorEventArgs(error));
        }

        #endregion
    }
}
