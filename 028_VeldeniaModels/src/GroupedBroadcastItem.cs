namespace Veldenia.Models
{
    /// <summary>
    /// A broadcast in one group of the eBroadcast dashboard (BroadcastType names the group, e.g.
    /// "Draft broadcasts"); IsBad and Errors tell of recipients whose sending failed.
    /// </summary>
    public class GroupedBroadcastItem
    {
        public string BroadcastType { get; set; }
        public EM_Broadcast Broadcast { get; set; }
        public bool IsBad { get; set; }
        public string Errors { get; set; }
    }
}
