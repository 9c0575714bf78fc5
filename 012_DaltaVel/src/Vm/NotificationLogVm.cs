/*
 * Copies a notification log row's fields once into read-only properties, so the log dialog binds
 * to a fixed snapshot that later changes to the entity do not reach.
 */
using System;
using Veldenia.Models;

namespace DaltaVel.Vm
{
    /// <summary>
    /// One row of a notification's history (EM_Notification_Log) as the log dialog shows it.
    /// </summary>
    public class NotificationLogVm
    {
        /// <summary>
        /// The item must not be null; each value is taken as it stands, with no conversion or
        /// defaults.
        /// </summary>
        public NotificationLogVm(EM_Notification_Log item)
        {
            RecordDate = item.RecordDate;
            EventType = item.EventType;
            ComputerName = item.ComputerName;
            UserName = item.UserName;
            Description = item.Description;
            Status = item.Status;
            Type = item.Type;
            Params = item.Params;
            DeliveryType = item.DeliveryType;
        }

        public DateTime RecordDate { get; }
        public string EventType { get; }
        public string ComputerName { get; }
        public string UserName { get; }
        public string Description { get; }
        public byte Status { get; }
        public string Type { get; }
        public string Params { get; }
        public string DeliveryType { get; }
    }
}
