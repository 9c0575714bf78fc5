using System;

namespace BroadcastServiceLib.Model
{
    /// <summary>
    /// A MailChimp queue row that was pushed, with the address sent and when it completed.
    /// </summary>
    public class MailChimpSyncItem
    {
        public int ID { get; set; }
        public string EmailAddress { get; set; }
        public DateTime? CompletedOn { get; set; }
    }
}
