using System;
using System.Collections.Generic;
using System.Linq;
using UniversalCommunications.ReliableNotifications.Commands;

namespace UniversalCommunications.ReliableNotifications
{
    /// <summary>
    /// Класс представляет адрес потенциального приемника оповещений.
    /// </summary>
    public class ReliableClientAddress
    {
        #region Values

        /// <summary>
        /// Upper bound on how many queued commands one poll returns; the rest stay queued for the
        /// next poll.
        /// </summary>
        private const int MaxCommandInBatch = 100;

        #endregion

        #region Properties

        public string ClientId { get; set; } // Идентификатор приемника оповещений (с точки зрения сервера, этот идентификатор - то что нужно иметь ввиду он на "той стороне").
        public string ClientMachineName { get; set; } // Имя машины, на которой запущен приемник оповещений.
        public bool IsActive { get; set; } = true; // Жив ли еще приемник оповещений ? (приемник нормален, пока мы получаем от него запросы на обновление.)

        /// <summary>
        /// Pending commands for this client; every access goes through _locker because the server's
        /// timer and socket tasks touch it concurrently.
        /// </summary>
        private List<CommandInfo> Messages { get; } = new List<CommandInfo>();

        #endregion

        #region Methods

        /// <summary>
        /// Этот метод должен всегда вызываться для таких объектов при стирании RNHandler, чтобы все внутренние объекты были уничтожены правильно.
        /// </summary>
        public void Dispose()
        {
            // Marks the client dead and drops its queue so nothing further is handed out after
            // removal.
            lock (_locker)
            {
                IsActive = false;
                Messages.Clear();
            }
        }

        /// <summary>
        /// Отсылая оповещения клиенту, здесь мы проводим проверку на активность для клиента
        /// </summary>
        public void Check()
        {
            lock (_locker)
            {
                if (IsActive)
                {
                    // Inactivity threshold is three missed polls at a ten second poll interval, so
                    // 30 seconds without a poll marks the client inactive.
                    if ((DateTime.Now - LastDateTime).TotalSeconds > 30) // клиент шлет сообщения - раз в 10 секунд, значит интервал = увеличенный в 3 раза.
                    {
                        IsActive = false; // # клиент более не активен.
                    }
                }
            }
        }

        /// <summary>
        /// Время когда клиент обновлялся - отправлял сообщения.
        /// </summary>
        public DateTime LastDateTime = DateTime.Now;

        /// <summary>
        /// Отсылая оповещения клиенту, здесь мы проводим проверку - слишком давно клиент не отправлял сообщения.
        /// </summary>
        /// <returns>true - если клиент "потерялся" более чем на час</returns>
        public bool IsLost()
        {
            lock (_locker)
            {
                // An hour without any poll counts as lost; the handler's timer then removes the
                // client entirely.
                return (DateTime.Now - LastDateTime).TotalMinutes >= 60;
            }
        }

        /// <summary>
        /// Добавляем команду для отработки на клиенте.
        /// </summary>
        /// <param name="info"></param>
        public void AddCommand(CommandInfo info)
        {
            lock (_locker)
            {
                Messages.Add(info);
            }
        }

        /// <summary>
        /// Собираем команды и отдаем по клиенту заказанным количеством. В итоге по реактиву формируется список команд, которые нужно отдать.
        /// </summary>
        /// <returns></returns>
        public List<CommandInfo> GetNotificationInfos()
        {
            lock (_locker)
            {
                // Every poll refreshes the activity timestamp, which is what keeps Check and
                // IsLost from firing.
                LastDateTime = DateTime.Now;
                if (!IsActive)
                {
                    // A poll from an inactive client revives it, since it is evidently still
                    // reaching the server.
                    IsActive = true; // Скоро мы обновимся, значит клиент где-то ждет и живой.
                }

                // Oldest first by TimeStamp, at most MaxCommandInBatch; e.g. 250 queued commands
                // go out as 100, 100 and 50 over three polls. The returned items are removed only
                // later through RemoveCommands.
                return Messages
                    .OrderBy(m => m.TimeStamp)
                    .Skip(0)
                    .Take(MaxCommandInBatch)
                    .ToList();
            }
        }

        /// <summary>
        /// Убираем из списка отработанные команды.
        /// </summary>
        /// <param name="infos"></param>
        public void RemoveCommands(List<CommandInfo> infos)
        {
            // An empty batch needs no lock or removal work.
            if (!infos.Any())
            {
                return;
            }

            lock (_locker)
            {
                // Removal is by reference, so only the exact instances returned by
                // GetNotificationInfos are dropped; commands added meanwhile stay queued.
                infos.ForEach(info => Messages.Remove(info));
            }
        }

        #endregion

        #region Locker

        // # Замок, чтобы все активности были в режиме однопоточности.

        private readonly object _locker = new object();

        #endregion
    }
}
