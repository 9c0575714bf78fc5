/*
 * Records one event against an invoice: the document type and name, who, what and when, the status
 * and error description, and event, message and CPN ids. When may be null.
 */
using System;

namespace Veldenia.Models
{
    public class EClaimsLog
    {
        public int ID { get; set; }
        public double InvoiceId { get; set; }
        public string DocumentType { get; set; }
        public string Name { get; set; }
        public string Who { get; set; }
        public string What { get; set; }
        public Nullable<System.DateTime> When { get; set; }
        public string Status { get; set; }
        public string ErrorDescription { get; set; }
        public string EventId { get; set; }
        public string MessageId { get; set; }
        public string CPN { get; set; }
    }
}
