/*
 * Serializable request from a Locker to the locking host, naming the locker and object to lock or
 * unlock. MarkAsStopHostCommand sets a flag that the host checks before the action, which makes it
 * stop its listener instead.
 */
using System;
using UniversalCommunications.AbstractLayer;

namespace UniversalCommunications.Locking
{
    [Serializable]
    public class LockCommand : AbstractNotificationCommand
    {
        public enum Actions
        {
            @lock,

            unlock
        }

        public string LockerId { get; private set; }

        public Actions Action { get; private set; }

        public bool IsStopHost { get; private set; }

        internal LockCommand(string lockerId, string objectId, string clientMachineName, string userName, string appId, Actions action)
            : base(objectId, clientMachineName, userName, appId)
        {
            LockerId = lockerId;
            Action = action;
        }

        internal void MarkAsStopHostCommand()
        {
            IsStopHost = true;
        }
    }
}
