using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.AbstractLayer
{
    /// <summary>
    /// Common part of the commands that name an object and who works with it.
    /// </summary>
    [Serializable]
    public abstract class AbstractNotificationCommand : AbstractCommand
    {
        public string ObjectId { get; private set; }
        public string ClientMachineName { get; private set; }
        public string UserName { get; private set; }
        public string AppId { get; private set; }

        protected AbstractNotificationCommand(string objectId, string clientMachineName, string userName, string appId)
        {
            ObjectId = objectId;
            ClientMachineName = clientMachineName;
            UserName = userName;
            AppId = appId;
        }
    }
}
