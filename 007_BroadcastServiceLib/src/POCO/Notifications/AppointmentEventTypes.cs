/*
 * Four kinds of appointment event, numbered 0 to 3 in the order declared.
 */
namespace BroadcastServiceLib.POCO.Notifications
{
    public enum AppointmentEventTypes
    {
        NEW,
        CANCEL,
        MOVE,
        NOSHOW,
    }
}
