using System;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using BaseCommunications.TCP.AbstractLayer;

namespace UniversalCommunications.Notifications
{
    /// <summary>
    /// Класс по таймеру проверяет у сервера номер модификации папки.
    /// Если номер модификации увеличился и изменение сделано не нами - подписчики получают команду модификатора.
    /// </summary>
    public class ModificationListener : AbstractCommunicator
    {
        #region Values

        private readonly string _networkAddress;
        private readonly int _hostPort;

        private readonly Timer _checkTimer;

        private readonly int _timeout;

        /// <summary>
        /// Last modification number seen; only a larger number from the server counts as a change.
        /// </summary>
        private uint _modificationNumber;

        public int ListeningPort;
        public bool IsListening;
        public NotificationCommand NotificationCommand { get; private set; }

        #endregion

        #region Events

        public event ModificationEventHandler ModificationFound;
        public event ErrorEventHandler VerificationErrorFound;

        #endregion

        #region Constructor

        /// <summary>
        /// networkAddress - адрес устройства - компьютера, где лежит хозяин - центральная папка: их может быть много. Например "localhost" - устройство тут.
        /// port - порт, который слушает устройство компьютера и который сообщает и выдаёт файлы.
        /// checkInterval - интервал ожидания - как часто проверять - изменился номер модификации или остался прежним (файлы не изменились). 
        /// </summary>
        public ModificationListener(string networkAddress, int port, int checkInterval, int timeout = 0)
        {
            _networkAddress = networkAddress;
            _hostPort = port;
            _timeout = timeout;

            _checkTimer = new Timer(checkInterval);
            _checkTimer.Elapsed += CheckTimer_Elapsed;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Оповестить Хозяина - что мы подключились к нему и обработчик теперь или продолжит отслеживать, или создаст новый Handler - который будет следить за переписанием файла.
        /// </summary>
        public Exception Notify(string modifierId, string objectId, string clientMachineName, string userName, string appId)
        {
            var notifyCommand = new NotificationCommand(modifierId, objectId, clientMachineName, userName, appId, NotificationCommand.Actions.notify);
            PushCommandToTcpChannel(notifyCommand, _networkAddress, _hostPort, _timeout);

            return notifyCommand.ChannelError;
        }

        public Exception Notify(NotificationCommand command)
        {
            return command != null ? Notify(command.ModifierId, command.ObjectId, command.ClientMachineName, command.UserName, command.AppId) : new Exception("Notification Command must be assigned");
        }

        /// <summary>
        /// With no stored command and no check requested this returns no error; with the check
        /// requested, a missing command yields the "must be assigned" error.
        /// </summary>
        public Exception NotifyByInternalNotificationCommand(bool checkInternalCommand = false)
        {
            return this.NotificationCommand == null && !checkInternalCommand ? null : Notify(this.NotificationCommand);
        }

        /// <summary>
        /// Подключаемся к Хозяину - сообщаем ему номер порта и какую модификацию хотим слушать.
        /// </summary>
        public Exception StartListening(string modifierId, string objectId, string clientMachineName, string userName, string appId)
        {
            if (IsListening)
            {
                // Unlike the reliable listener, a repeat start here reports an error.
                return new Exception("Listening already started");
            }

            this.NotificationCommand = new NotificationCommand(modifierId, objectId, clientMachineName, userName, appId, NotificationCommand.Actions.listen);
            var responseCommand = SendCommandToTcpChannel<NotificationCommand, NotificationResponseCommand>(this.NotificationCommand, _networkAddress, _hostPort, _timeout);

            var error = this.NotificationCommand.ChannelError ?? responseCommand.ChannelError;
            if (error != null)
            {
                return error;
            }

            ListeningPort = responseCommand.ListeningPort;
            // The initial number is taken from registration so changes made before start are not
            // reported.
            _modificationNumber = responseCommand.ModificationNumber;

            _checkTimer.Start();
            IsListening = true;

            return null;
        }

        public Exception StartListening(NotificationCommand command)
        {
            return command != null ? StartListening(command.ModifierId, command.ObjectId, command.ClientMachineName, command.UserName, command.AppId) : new Exception("Command must be assigned");
        }

        /// <summary>
        /// Мы больше не слушаем появления изменения папки с файлами.
        /// </summary>
        public void StopListening()
        {
            if (!IsListening)
            {
                return;
            }

            _checkTimer.Stop();
            IsListening = false;
        }

        #region Timer Check

        /// <summary>
        /// Получаем от главного потока информацию - есть ли изменения или нет. Если изменения есть и их много - то при регистрированном обработчике - мы отсылаем ответ с наличием изменений.
        /// </summary>
        private void CheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var checkCommand = new CheckCommand();

            // The timer is stopped during the request so ticks do not overlap.
            _checkTimer.Stop();
            var responseCommand = SendCommandToTcpChannel<CheckCommand, CheckResponseCommand>(checkCommand, _networkAddress, ListeningPort, _timeout);
            if (checkCommand.ChannelError != null)
            {
                StopListening();
                RaiseVerificationErrorFound(checkCommand.ChannelError);

                return;
            }

            // Polling restarts before the reply is examined; handlers below are not awaited.
            _checkTimer.Start();

            if (responseCommand.ModificationNumber <= _modificationNumber)
            {
                return;
            }

            // Проверяем со стороны собственника - чтобы ненароком не модифицировать измененную папку, если ее уже модифицировали мы !!!
            var command = responseCommand.ModifierCommand;
            // A change whose modifier matches our own registration in all five fields is ours and
            // is not reported.
            if (this.NotificationCommand.ModifierId == command.ModifierId &&
                this.NotificationCommand.ObjectId == command.ObjectId &&
                this.NotificationCommand.ClientMachineName == command.ClientMachineName &&
                this.NotificationCommand.UserName == command.UserName &&
                this.NotificationCommand.AppId == command.AppId)
            {
                // The stored number is not advanced here, so the same change is compared again on
                // the next tick.
                return; //# Это мы модифицировали папку.
            }

            if (ModificationFound != null)
            {
                // Fire and forget; a slow handler does not delay the next poll.
                var task = new Task(() => { ModificationFound(this, new ModificationEventArgs(responseCommand.ModifierCommand)); });
                task.Start();
            }

            _modificationNumber = responseCommand.ModificationNumber;
        }

        /// <summary>
        /// Это необходимо, когда сам обработчик слушания - объявляет об ошибке. Например, сеть пропала, не достучался до обработчика оповещения. 
        /// </summary>
        public void RaiseVerificationErrorFound(Exception error)
        {
            VerificationErrorFound?.Invoke(this, new ErrorEventArgs(error));
        }

        #endregion

        #endregion
    }
}
