/*
 * Names the states a broadcast view can be in, from Draft through Processing.
 */
namespace DaltaVel.Models
{
    public enum BroadcastViewState
    {
        Draft,
        Completed,
        Scheduled,
        Dashboard,
        Processing
    }
}
