/*
 * Holds one row of the batch list as plain settable properties with no logic of its own.
 */
using System;

namespace eClaim.Models
{
    /// <summary>
    /// A row of the batch list.
    /// </summary>
    public class BatchInfo
    {
        public int BatchN { get; set; }
        public DateTime Creaded { get; set; }
        public string Insurer { get; set; }
        public int InvoiceCount { get; set; }
        public double Total { get; set; }
        public string ServicesRange { get; set; }
        public bool IsAllInvoicesDrafts { get; set; }
    }
}
