using BaseCommunications.Log.AbstractLayer;

namespace UniversalCommunications.ReliableNotifications.Interfaces
{
    public interface IReliableNotificationHandlersContainer
    {
        /// <summary>
        /// Liveness check interval of the handlers, in milliseconds.
        /// </summary>
        int CheckInterval { get; }

        void RemoveNotificationsHandler(ReliableNotificationsHandler handler);

        AbstractLog Log { get; }
    }
}
