/*
 * Entity class for one logged event about a paperwork record, carrying its own RecordID and
 * RecordDateTime plus a snapshot of most of the paperwork fields.
 */
using System;

namespace Veldenia.Models
{
    public class PaperWork_Log
    {
        public decimal RecordID { get; set; }
        public DateTime RecordDateTime { get; set; }
        public double ReportID { get; set; }
        public string CaseID { get; set; }
        /// <summary>
        /// Holds the document type under the name DocType, where the paperwork class uses
        /// ReportType.
        /// </summary>
        public string DocType { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? SentDate { get; set; }
        public DateTime? ReplyDate { get; set; }
        public DateTime? EditDate { get; set; }
        public DateTime? AccessDate { get; set; }
        public short ReportStatus { get; set; }
        public string RepliedAs { get; set; }
        public double? ApprovedAmount { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? DueTime { get; set; }
        public DateTime? PlanStartDate { get; set; }
        public DateTime? PlanEndDate { get; set; }
        public string HCAIDocumentNumber { get; set; }
        public string PlanName { get; set; }
        public int? PlanNo { get; set; }
        public byte PlanStatus { get; set; }
        public double? PlanSubtotal { get; set; }
        public double? PlanGST { get; set; }
        public double? PlanPST { get; set; }
        public string UserName { get; set; }
        public string ComputerName { get; set; }
        /// <summary>
        /// Tells which kind of event produced this log row.
        /// </summary>
        public string EventType { get; set; }
        public string PComments { get; set; }
        /// <summary>
        /// Nullable here, while the same-named field on PaperWork is a non-nullable short.
        /// </summary>
        public short? ApplyToAlert { get; set; }
        public decimal? TrackingID { get; set; }
        public decimal? CategoryID { get; set; }
        public string PlanType { get; set; }
        public double? PlanTotal { get; set; }
        public int? EHCNumber { get; set; }
    }
}
