using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.ReliableNotifications.Commands
{
    [Serializable]
    public class CheckReliableNotificationCommand : AbstractCommand
    {
        public string ClientId { get; set; }
        /// <summary>
        /// Accepted by the handler only from the same machine; ClientId is then ignored.
        /// </summary>
        public bool IsStopHandler { get; set; } // # Команда серверу - отключить обработчик по сокетам, когда попытки слушания - закончились.

        public CheckReliableNotificationCommand(string clientId)
        {
            ClientId = clientId;
        }
    }
}
