/*
 * Three database service states; with no explicit values they number 0 to 2, so Ready is the
 * default.
 */
namespace BroadcastServiceLib.Agents
{
    internal enum DbServiceState
    {
        Ready,
        ClearedEmailQueue,
        Shrinked,
    }
}
