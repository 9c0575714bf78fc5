/*
 * Holds one status entry, linked by a nullable InvoiceID or ReportID and ordered by StatusOrder.
 * Nothing here stops several entries from having IsCurrentStatus set to true at the same time.
 */
namespace Veldenia.Models
{
    using System;
    
    public partial class HCAIStatusLog
    {
        public int StatusOrder { get; set; }
        public string OCFType { get; set; }
        /// <summary>
        /// StatusDate and StatusTime are separate non-nullable DateTime values; either one is
        /// DateTime.MinValue if never set.
        /// </summary>
        public System.DateTime StatusDate { get; set; }
        public bool IsCurrentStatus { get; set; }
        public short OCFStatus { get; set; }
        public string ErrorMsg { get; set; }
        public Nullable<double> InvoiceID { get; set; }
        public Nullable<double> ReportID { get; set; }
        public System.DateTime StatusTime { get; set; }
        public Nullable<bool> Archived { get; set; }
        public string HCAIDocNumber { get; set; }
        public byte LockStatus { get; set; }
        public string UserName { get; set; }
        public string ComputerName { get; set; }
        public Nullable<System.DateTime> RecordDate { get; set; }
    }
}
