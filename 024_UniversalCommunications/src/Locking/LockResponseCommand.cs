/*
 * Serializable reply from the locking host carrying the identity of the object's current holder,
 * which Locker compares field by field with its own request.
 */
using System;
using UniversalCommunications.AbstractLayer;

namespace UniversalCommunications.Locking
{
    [Serializable]
    public class LockResponseCommand : AbstractNotificationCommand
    {
        public string LockerId { get; private set; }

        internal LockResponseCommand(string lockerId, string objectId, string clientMachineName, string userName, string appId)
            : base(objectId, clientMachineName, userName, appId)
        {
            LockerId = lockerId;
        }
    }
}
