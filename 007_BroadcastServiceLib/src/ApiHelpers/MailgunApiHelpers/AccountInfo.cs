namespace BroadcastServiceLib.ApiHelpers.MailgunApiHelpers
{
    /// <summary>
    /// The provider's domain list answer; names follow its JSON.
    /// </summary>
    public class AccountInfo
    {
        public int total_count { get; set; }
        public DomainInfo[] items { get; set; }
    }
}
