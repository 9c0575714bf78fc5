using System;

namespace UniversalCommunications.Notifications
{
    /// <summary>
    /// Слушатель (как правило, на клиенте) отправляет запрос на сервер - чтобы оповестить об изменении или начать прослушивание (через сокеты).
    /// </summary>
    [Serializable]
    public class NotificationCommand : UniversalCommunications.AbstractLayer.AbstractNotificationCommand
    {
        public enum Actions
        {
            notify,
            listen
        }

        /// <summary>
        /// Identifies who made the change; part of the five-field match that lets a client ignore
        /// its own changes.
        /// </summary>
        public string ModifierId { get; private set; } // отправляет сообщение - кто поменял ? (под каким id работает этот кто) и по какому порту.

        // Подписчик запрашивает - оповестить об изменении или начать слушать.
        public Actions Action { get; private set; }
        /// <summary>
        /// Подписчик передает сообщение о прекращении слушанья и смерти Хозяина.
        /// </summary>
        public bool IsStopHost { get; private set; }

        public NotificationCommand(string modifierId, string objectId, string clientMachineName, string userName, string appId, Actions action)
            : base(objectId, clientMachineName, userName, appId)
        {
            ModifierId = modifierId;
            Action = action;
        }
        internal void MarkAsStopHostCommand()
        {
            IsStopHost = true;
        }
    }
}
