namespace BroadcastServiceLib.Model
{
    /// <summary>
    /// EM_Broadcast.Status: the agent sends Schedule and Pending broadcasts, marks them Processing, and Done once the queue is sent.
    /// </summary>
    public enum BroadcastStatus : byte
    {
        Draft = 0,
        Schedule = 1,
        Pending = 2,
        Processing = 3,
        Done = 4,
        TestFailed = 5,
        TestedOK = 6,
        Suspended = 7
    }
}
