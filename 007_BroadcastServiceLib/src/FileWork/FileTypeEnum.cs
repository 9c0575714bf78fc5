/*
 * Four file categories, numbered 0 to 3 in the order declared.
 */
namespace BroadcastServiceLib.FileWork
{
    public enum FileTypeEnum
    {
        Broadcast,
        Notification,
        EMail,
        Templates,
    }
}
