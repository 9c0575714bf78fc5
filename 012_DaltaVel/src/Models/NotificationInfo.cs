/*
 * Data holders for notifications. NotificationInfo pairs a notification with one delivery type and
 * builds a display text. NotificationTypeInfo pairs a type name with a delivery type.
 */
using System;
using BroadcastServiceLib.POCO.Notifications;

namespace DaltaVel.Models
{
    public class NotificationInfo
    {
        public Veldenia.Models.DeliveryType DeliveryType { get; set; }
        public Notification Notification { get; set; }

        /// <summary>
        /// Notification must be set before reading this. For a notification that supports both
        /// delivery types, DeliveryType's name is appended in parentheses to tell the two entries
        /// apart.
        /// </summary>
        public string Description => Notification.BothDeliveryType
            ? $"{Notification.Description} ({DeliveryType})"
            : Notification.Description;
    }

    public class NotificationTypeInfo
    {
        public string Type { get; set; }
        public Veldenia.Models.DeliveryType DeliveryType { get; set; }
    }
}
