using System;

namespace UniversalCommunications
{
    /// <summary>
    /// The service side of the network locks (Locking.Host).
    /// </summary>
    public interface ILockingManager
    {
    }

    /// <summary>
    /// The service side of the change notifications (Notifications.Host).
    /// </summary>
    public interface INotificationManager
    {
        /// <summary>
        /// Reports a change of the object made on the service's machine to its listeners.
        /// </summary>
        void Notify(string modifierId, string objectId, string userName, string appId);
    }

    /// <summary>
    /// The service side of the reliable (queued) notifications (ReliableNotifications.Host).
    /// </summary>
    public interface IReliableNotificationManager
    {
        /// <summary>
        /// Queues the message for every client of the object; returns the number of active clients.
        /// </summary>
        int Notify(string message, string objectId);
    }

    /// <summary>
    /// The service side of the long operations (LongOperationChannel.Host).
    /// </summary>
    public interface ILongOperationManager
    {
        /// <summary>
        /// Raised, with the manager as sender, when a client delivered data.
        /// </summary>
        event EventHandler<DeliveryEventArgs> ReceivedClientData;

        /// <summary>
        /// Sends data back to the client of the connection.
        /// </summary>
        void TransmitDataToClient(ulong connectionId, byte[] data);
    }
}
