/*
 * One notification log record: when it happened, on which computer and by which user, for which
 * notification, the event and its description, and its status.
 */
using System;

namespace Veldenia.Models
{
    public class EM_Notification_Log
    {
        public int RecordId { get; set; }
        public System.DateTime RecordDate { get; set; }
        public string EventType { get; set; }
        public string ComputerName { get; set; }
        public string UserName { get; set; }
        public int NotificationId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Status is a byte and Params is free text; neither value is interpreted in this class.
        /// </summary>
        public byte Status { get; set; }
        public string Type { get; set; }
        public string Params { get; set; }
        public string DeliveryType { get; set; }
    }
}
