namespace UniversalCommunications.AbstractLayer
{
    /// <summary>
    /// Common part of the items a host keeps per object and holder.
    /// </summary>
    public abstract class AbstractNotificationItem
    {
        public string ObjectId { get; }
        public string MachineName { get; }
        public string UserName { get; }
        public string AppId { get; }

        protected AbstractNotificationItem(string objectId, string machineName, string userName, string appId)
        {
            ObjectId = objectId;
            MachineName = machineName;
            UserName = userName;
            AppId = appId;
        }
    }
}
