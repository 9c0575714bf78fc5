/*
 * One log entry for an event on an invoice, saying who did what and recording its status or error.
 */
using System;

namespace Veldenia.Models
{
    public class EClaimsWSIBLog
    {
        public int ID { get; set; }
        public double InvoiceId { get; set; }
        public string Name { get; set; }
        public string Who { get; set; }
        public string What { get; set; }
        /// <summary>
        /// Nullable, so an entry may carry no timestamp at all.
        /// </summary>
        public Nullable<System.DateTime> When { get; set; }
        public string Status { get; set; }
        public string ErrorDescription { get; set; }
        public string MessageId { get; set; }
    }
}
