using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using BaseCommunications.Log.AbstractLayer;
using BaseCommunications.TCP.AbstractLayer;
using UniversalCommunications.ReliableNotifications.Commands;
using UniversalCommunications.ReliableNotifications.Interfaces;

namespace UniversalCommunications.ReliableNotifications
{
    /// <summary>
    /// Каждая папка (GUID) имеет свой такой обработчик, который обрабатывает изменения.
    ///
    /// Класс занимается оповещениями абстрактных подписчиков.
    /// </summary>
    public class ReliableNotificationsHandler : AbstractCommunicator, IDisposable
    {
        #region Values

        /// <summary>
        /// Start always uses the asynchronous accept loop.
        /// </summary>
        private const bool AsAsync = true;

        /// <summary>
        /// Registered clients for this folder; guarded by _locker together with every per-client
        /// queue operation.
        /// </summary>
        private List<ReliableClientAddress> Clients { get; } = new List<ReliableClientAddress>();

        private readonly string _errorPrefix;

        private readonly IReliableNotificationHandlersContainer _notificationHandlersContainer;

        private TcpListener _listener;
        private bool _isListening;

        private System.Timers.Timer _checkTimer;

        #endregion

        #region Properties

        /// <summary>
        /// Признак того, что данный объект - уже прибил сам себя, утилизировав ресурсы.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Порт, на котором обработчик слушает запросы подписчиков.
        /// </summary>
        internal int Port { get; }

        /// <summary>
        /// Идентификатор папки на сервере, для размещения кода на клиенте.
        /// </summary>
        internal string ObjectId { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// container - контейнер обработчиков оповещения (список этих обработчиков по каждой папке для файлов на сервере).
        /// port - номер порта, висящего на сервере и ждущего по сокетам от клиентов сетевых подключений. 
        /// objectId - GUID папки. Генерируемый сервером, который 'держит на своем горбу' эту папку для файлов.
        /// </summary>
        internal ReliableNotificationsHandler(IReliableNotificationHandlersContainer container, int port, string objectId)
        {
            _notificationHandlersContainer = container;
            Port = port;
            ObjectId = objectId;

            _errorPrefix = $"{nameof(ReliableNotificationsHandler)} Port={Port} ObjectId={ObjectId}:{Environment.NewLine}";

            // Таймер, чтобы тестировать - живы ли наши слушатели-клиенты ?
            _checkTimer = new System.Timers.Timer(_notificationHandlersContainer.CheckInterval);
            _checkTimer.Elapsed += CheckTimer_Elapsed;
            // The liveness timer starts before listening, so an empty handler disposes itself on
            // its first tick.
            _checkTimer.Start();

            Start();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Разрушитель данного объекта: идет очистка всех ресурсов.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // Set before any teardown so re-entrant calls, from the timer tick or RemoveClient,
            // return early.
            IsDisposed = true;

            _checkTimer?.Stop();
            _checkTimer?.Dispose();
            _checkTimer = null;

            // Unregisters from the container before the socket stops, so no new client is routed
            // to a handler that is closing.
            _notificationHandlersContainer?.RemoveNotificationsHandler(this);

            Stop();

            lock (_locker)
            {
                Clients.ForEach(c => c.Dispose());
                Clients.Clear();
            }

            _notificationHandlersContainer?.Log?.Info($"{nameof(ReliableNotificationsHandler)}[{ObjectId}] disposed.", "Trace");
        }

        /// <summary>
        /// Запускаем асинхронное слушание сокетов, не ожидая его завершения.
        /// </summary>
        private void Start()
        {
            // Not awaited; a fault of the accept loop other than the one caused by Stop is logged.
            var task = StartAsyncTcpListener();
            task.ContinueWith(t =>
            {
                var ex = t.Exception?.GetBaseException();
                if (_isListening)
                {
                    _isListening = false;
                    _notificationHandlersContainer.Log?.WriteToLog(ex, _errorPrefix);
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Останавливаем слушанье сокетов - выходим из цикла слушания: синхронного - StartTcpListener или асинхронного - StartAsyncTcpListener.
        /// </summary>
        private void Stop()
        {
            if (_isListening)
            {
                _isListening = false;

                // Stopping the listener makes the pending AcceptTcpClientAsync fail, which ends
                // the accept loop.
                _listener.Stop();
            }
        }

        /// <summary>
        /// Мы получаем индикацию от главного потока - вотчера, что нужно проверить - жив ли канал до того или иного подписчика. Если подписчик жив - мы фиксируем его активность- иначе,- становим как неживого - а затем удаляем.
        /// </summary>
        private void CheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_locker)
            {
                #region Check

                // Order matters: activity flags are refreshed first, then clients silent for an
                // hour are removed.
                Clients.ForEach(client => client.Check());

                #endregion

                #region Remove lost clients

                // ToList snapshots the lost clients because RemoveClient changes Clients during
                // the iteration.
                Clients.Where(c => c.IsLost()).ToList().ForEach(client => RemoveClient(client.ClientId, lost: true));

                #endregion

                // A folder with no clients left disposes its own handler, closing the port and
                // leaving the container.
                if (!Clients.Any())
                {
                    // Called inside the lock; Dispose takes the same lock again, which the same
                    // thread is allowed to do.
                    Dispose();
                }
            }
        }

        /// <summary>
        /// Пробуем асинхронно открыть сокет на прослушку - по заранее зафиксированном порту 'как зарезервирированный для работы'. 
        /// Начинается бесконечный цикл от клиента. Клиент сам должен завершить сессию, его команда в не обработанном виде и глухое проглатывание этой команды завершит обработку и цикл вернется в нулевое положение. Пока клиента нет - цикл намертво завис и ничего более не проглатывает.
        /// </summary>
        private async Task StartAsyncTcpListener()
        {
            _listener = new TcpListener(IPAddress.Any, Port);
            _isListening = true;
            _listener.Start();

            Log?.Info($"{nameof(ReliableNotificationsHandler)} AsyncTcpListener ({Port}) started.", "Trace"); // Начинаем слушать.

            while (_isListening) //  # бесконечный цикл, который завершится в режиме работы этого метода - он 'остановлен', и сам эта остановка происходит в методе Stop()
            {
                // Each accepted connection is served on its own task, so one slow client does not
                // block accepting the next.
                var client = await _listener.AcceptTcpClientAsync(); // Получаем каждый следующий отстреленный на сервер клиентом - такой же клиент.
                if (client != null)
                {
                    var clientTask = new Task(
                        clientObj =>
                        {
                            try
                            {
                                // The task owns the TcpClient and closes it once the single
                                // request-reply exchange is done.
                                using (var tcpClient = (TcpClient)clientObj)
                                {
                                    WorkWithClient(_listener, tcpClient);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log?.WriteToLog(ex, _errorPrefix);
                            }
                        },
                        client);
                    clientTask.Start();
                }
            }

            Log?.Info($"{nameof(ReliableNotificationsHandler)} AsyncTcpListener ({Port}) stopped.", "Trace"); // Останавливаем слушать.
        }

        private async Task StartTcpListener()
        {
            var task = new Task(() =>
            {
                TcpListener tcpListener = null;

                try
                {
                    tcpListener = new TcpListener(IPAddress.Any, Port);
                    tcpListener.Start();

                    _isListening = true;

                    while (_isListening)
                    {
                        using (var client = tcpListener.AcceptTcpClient())
                        {
                            WorkWithClient(tcpListener, client);
                        }
                    }
                }
                catch (Exception ex)
                {
                    tcpListener?.Stop();
                    _isListening = false;

                    _notificationHandlersContainer.Log?.WriteToLog(ex, _errorPrefix);

                    if (!IsDisposed)
                    {
                        // Restart happens only while not disposed, so an intentional shutdown ends
                        // the retries.
                        _ = StartTcpListener(); // # пытаемся остановиться и начать заново только при положительном значении флага, что ничего еще не остановлено намеренно.
                    }
                }
            });
            task.Start();
            await task;
        }

        private void WorkWithClient(TcpListener listener, TcpClient client)
        {
            try
            {
                using (var networkStream = client.GetStream())
                {
                    // # Получение сообщения ( в виде типизированной команды ) с канала передачи.
                    var command = CommandFromChannel<CheckReliableNotificationCommand>(networkStream);
                    // An empty or unreadable request is dropped without a reply.
                    if (command == null)
                    {
                        return;
                    }

                    if (command.IsStopHandler)
                    {
                        // Only a connection from this same machine may stop the handler.
                        if (!IsLocalPeer(client))
                        {
                            return; // # Команду остановки принимаем только с этой же машины (см. StopTcpListener).
                        }

                        // Закончить слушать по сокетам для клиента - и выйти из цикла обработки сообщений сокетами.
                        _isListening = false; // # 'Выйти' из цикла в акцепторе TcpListener.

                        _checkTimer?.Stop();

                        listener.Stop();

                        return; // # 'Выйти' из цикла в ручку акцептирования запроса от подписчика.
                    }

                    var clientId = command.ClientId;

                    lock (_locker)
                    {
                        // Unknown client id yields null commands, and the client treats a null
                        // list as a lost connection.
                        var destinationClient = Clients.FirstOrDefault(c => c.ClientId == clientId); // # Получить сохраненный клиент, со связанной с ним Info о записанном файле.
                        var commands = destinationClient?.GetNotificationInfos();

                        // The reply is written before the batch is removed, so if writing throws
                        // the commands stay queued for the next poll.
                        CommandToChannel(new CheckReliableResponseCommand(commands), networkStream);

                        destinationClient?.RemoveCommands(commands);
                    }
                }
            }
            catch (Exception ex)
            {
                _notificationHandlersContainer.Log?.WriteToLog(ex, _errorPrefix);
            }
        }

        /// <summary>
        /// Подключение пришло с этой же машины (loopback или собственный адрес, на который было подключение).
        /// </summary>
        private static bool IsLocalPeer(TcpClient client)
        {
            var remote = client.Client?.RemoteEndPoint as IPEndPoint;
            var local = client.Client?.LocalEndPoint as IPEndPoint;
            // Local means a loopback peer, or a peer address equal to the local address the
            // connection arrived on.
            return remote != null && (IPAddress.IsLoopback(remote.Address) || (local != null && remote.Address.Equals(local.Address)));
        }

        /// <summary>
        /// Мы должны остановить слушание по сокетам. Чтобы остановить цикл в синхронном слушателе, мы пытаемся подключиться к порту хозяину и сообщаем ему - что мы хотим 'закончить слушать'.
        /// Если этот метод не вызван - то слушание и цикл обработки команд- зависнут.
        /// </summary>
        private async Task StopTcpListener()
        {
            if (!_isListening)
            {
                return;
            }

            var task = new Task(() =>
            {
                var notificationCommand = new CheckReliableNotificationCommand(string.Empty)
                {
                    IsStopHandler = true
                };
                // Connecting to itself wakes a blocking accept so the loop can see the stop flag.
                PushCommandToTcpChannel(notificationCommand, Environment.MachineName, Port, 0);
            });
            task.Start();
            await task;
        }

        /// <summary>
        /// Добавить клиента для наблюдения.
        /// </summary>
        internal void AddClient(string clientId, string clientMachineName)
        {
            lock (_locker)
            {
                var client = Clients.FirstOrDefault(c => c.ClientId == clientId);
                // A repeat registration does not duplicate the client; it only revives an inactive
                // one and keeps its queue.
                if (client != null)
                {
                    if (!client.IsActive)
                    {
                        var span = DateTime.Now - client.LastDateTime;
                        _notificationHandlersContainer.Log?.Info($"reactivated UO-client {clientMachineName}:{clientId} [{ObjectId}] after {span:g} lost interval.", "Trace");

                        client.IsActive = true;
                        client.LastDateTime = DateTime.Now;
                    }

                    return;
                }

                client = new ReliableClientAddress
                {
                    ClientId = clientId,
                    ClientMachineName = clientMachineName
                };
                Clients.Add(client); // Добавляем потенциальные приемники для сигнала.

                _notificationHandlersContainer.Log?.Info($"added UO-client {clientMachineName}:{clientId} [{ObjectId}]", "Trace");
            }
        }

        /// <summary>
        /// Удаляем клиента с наблюдения.
        /// </summary>
        internal void RemoveClient(string clientId, bool lost)
        {
            lock (_locker)
            {
                var client = Clients.FirstOrDefault(c => c.ClientId == clientId);
                if (client == null)
                {
                    return;
                }

                var clientMachineName = client.ClientMachineName;
                Clients.Remove(client);
                client.Dispose();

                // During Dispose no log line is written per client.
                if (IsDisposed)
                {
                    return;
                }

                _notificationHandlersContainer.Log?.Info($"removed{(lost ? " lost" : " ending")} UO-client {clientMachineName}:{clientId} [{ObjectId}]", "Trace");
            }
        }

        /// <summary>
        /// Отсылаем оповещения всем обработчикам (подписчикам) для нашей папки. Каждый обработчик получает имя файла, который был прислан на запись: это будут данные переменные: переменная, изменившая в коде среды результат и которую увидят остальные.
        /// </summary>
        internal int Notify(string modifierMessage)
        {
            lock (_locker)
            {
                if (!Clients.Any())
                {
                    return 0;
                }

                var message = modifierMessage;
                // Every client, inactive included, gets its own CommandInfo, so each queue removes
                // its copy independently.
                Clients.ForEach(client => client.AddCommand(new CommandInfo { Message = message }));

                // Returns only active clients, while inactive ones still receive the command in
                // their queue.
                return Clients.Count(c => c.IsActive);
            }
        }

        #endregion

        #region Locker

        private readonly object _locker = new object();

        #endregion
    }
}
