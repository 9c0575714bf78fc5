using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.Notifications
{
    /// <summary>
    /// В виде этой команды подписчик периодически проверяет - нет ли у работодателя - работы для подписчика.
    /// Если вдруг обновление у хозяина, то в ответ на команду - подписчик получит обратную команду - заняться обновлением.
    /// </summary>
    [Serializable]
    public class CheckCommand : AbstractCommand
    {
        /// <summary>
        /// Команда серверу - отключить обработчик по сокетам, когда попытки слушания - закончились.
        /// </summary>
        public bool IsStopHandler { get; private set; }

        /// <summary>
        /// Lets only this assembly mark a check as a stop request.
        /// </summary>
        internal void MarkAsStopHandlerCommand()
        {
            IsStopHandler = true;
        }
    }
}
