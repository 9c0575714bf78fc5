/*
 * Contract for a notification that reports its event type and queues email from a notification and
 * a list of events.
 */
using System.Collections.Generic;
using Veldenia.Models;

namespace BroadcastServiceLib.POCO.Notifications
{
    public interface IEventNotification
    {
        string EventType { get; }
        void AddToEmailQueue(string serverName, string dbName, EM_Notification notification, List<EM_Events> allEvents);
    }
}
