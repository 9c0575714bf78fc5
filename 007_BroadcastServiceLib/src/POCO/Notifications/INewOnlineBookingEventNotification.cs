/*
 * Has the same members as IEventNotification but is a separate type, so implementing one does not
 * satisfy the other.
 */
using System.Collections.Generic;
using Veldenia.Models;

namespace BroadcastServiceLib.POCO.Notifications
{
    public interface INewOnlineBookingEventNotification
    {
        string EventType { get; }

        void AddToEmailQueue(string serverName, string dbName, EM_Notification notification, List<EM_Events> allEvents);
    }
}
