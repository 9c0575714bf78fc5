using System;
using UniversalCommunications.AbstractLayer;

namespace UniversalCommunications.ReliableNotifications.Commands
{
    /// <summary>
    /// Слушатель (как правило, на клиенте) отправляет запрос на сервер - чтобы начать или перестать прослушивание (через сокеты).
    /// </summary>
    [Serializable]
    public class ReliableNotificationCommand : AbstractNotificationCommand
    {
        public enum Actions
        {
            listen,
            cancel
        }

        public string ClientId { get; set; } // Идентификатор клиента - начинает и перестает слушать свои порты.
        public Actions Action { get; private set; } // Подписчик запрашивает - перестать слушать или начать.
        /// <summary>
        /// True only through the parameterless constructor; the constructor with arguments leaves
        /// it false.
        /// </summary>
        public bool IsStopHost { get; set; } // Подписчик передает сообщение о прекращении слушанья и смерти Хозяина.

        public ReliableNotificationCommand(string objectId, string clientMachineName, string userName, string appId, string clientId, Actions action)
            : base(objectId, clientMachineName, userName, appId)
        {
            ClientId = clientId;
            Action = action;
        }

        // Обязательный конструктор по-умолчанию, чтобы работала десериализация - с вызовом конструктора.
        public ReliableNotificationCommand()
            : base(string.Empty, string.Empty, string.Empty, string.Empty)
        {
            // An instance built without arguments carries the stop-host mark.
            IsStopHost = true;
        }
    }
}
