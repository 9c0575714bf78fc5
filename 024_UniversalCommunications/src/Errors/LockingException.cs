/*
 * Exception that Locker returns when another owner holds the object; it carries the host's reply
 * naming that current holder.
 */
using System;
using UniversalCommunications.Locking;

namespace UniversalCommunications.Errors
{
    [Serializable]
    public class LockingException : Exception
    {
        public LockResponseCommand ResponseCommand { get; private set; }

        public LockingException(string message, LockResponseCommand responseCommand)
            : base(message)
        {
            ResponseCommand = responseCommand;
        }
    }
}
