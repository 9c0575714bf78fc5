/*
 * One rejected email address with its reject reason and an optional timestamp, keyed by Id.
 */
using System;

namespace Veldenia.Models
{
    public class EM_MailChimpInvalidItems
    {
        public string Email { get; set; }
        public string RejectReason { get; set; }
        public int Id { get; set; }
        public Nullable<System.DateTime> TimeStamp { get; set; }
    }
}
