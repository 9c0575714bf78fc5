/*
 * Declares ParamsUpdated, a callback with no parameters and no result, inside a static class.
 */
namespace BroadcastServiceLib.POCO.Notifications
{
    public static class Delegates
    {
        public delegate void ParamsUpdated();
    }
}
