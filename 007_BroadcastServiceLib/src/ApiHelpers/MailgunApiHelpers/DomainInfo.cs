/*
 * Holds the settings of one mail domain as settable properties. The property names are in lower
 * snake case, so renaming any of them changes the name that a name-based serializer reads or
 * writes.
 */
using System;

namespace BroadcastServiceLib.ApiHelpers.MailgunApiHelpers
{
    public class DomainInfo
    {
        public DateTime created_at { get; set; }
        public string name { get; set; }
        public bool require_tls { get; set; }
        public bool skip_verification { get; set; }
        public string smtp_login { get; set; }
        public string smtp_password { get; set; }
        public string spam_action { get; set; }
        public string state { get; set; }
        public string type { get; set; }
        public string web_prefix { get; set; }
        public string web_scheme { get; set; }
        public bool wildcard { get; set; }
    }
}
