/*
 * Queued message for a client; TimeStamp is set at creation and orders delivery.
 */
using System;

namespace UniversalCommunications.ReliableNotifications.Commands
{
    [Serializable]
    public class CommandInfo
    {
        public string Message { get; set; }
        public DateTime TimeStamp { get; } = DateTime.Now;
    }
}
