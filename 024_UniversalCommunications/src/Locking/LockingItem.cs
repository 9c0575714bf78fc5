/*
 * Host-side record of one held lock: the object and owner identity, plus the locker ID and the
 * time the host last created or refreshed it, which drives expiry.
 */
using System;
using UniversalCommunications.AbstractLayer;

namespace UniversalCommunications.Locking
{
    class LockingItem : AbstractNotificationItem
    {
        public string LockerId { get; }

        public DateTime LastLockingTime { get; set; }

        public LockingItem(string lockerId, string objectId, string machineName, string userName, string appId)
            : base(objectId, machineName, userName, appId)
        {
            LockerId = lockerId;
        }
    }
}
