/*
 * Parameters that carry a ParamsUpdated callback, with ToString listed as part of the interface
 * contract.
 */
using BroadcastServiceLib.POCO.Notifications;

namespace BroadcastServiceLib.POCO.Notifications
{
    public interface INotificationParams
    {
        Delegates.ParamsUpdated CallBackUpdated { get; set; }
        string ToString();
    }
}
