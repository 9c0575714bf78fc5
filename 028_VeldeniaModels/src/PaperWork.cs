/*
 * Entity class mapping one paperwork or report row: dates of creation, sending, reply, editing and
 * access; a status; approved and plan amounts; and the user and machine that created it. Virtual
 * reference properties link it to a case and to related form records.
 */
using System;

namespace Veldenia.Models
{
    public class PaperWork
    {
        public double ReportID { get; set; }
        public string CaseID { get; set; }
        public string ReportType { get; set; }
        /// <summary>
        /// Each date is nullable, so a step that has not happened yet stays null.
        /// </summary>
        public DateTime? CreateDate { get; set; }
        public DateTime? SentDate { get; set; }
        public DateTime? ReplyDate { get; set; }
        public DateTime? EditDate { get; set; }
        public DateTime? AccessDate { get; set; }
        public short ReportStatus { get; set; }
        public string RepliedAs { get; set; }
        public string ReportDescription { get; set; }
        public double? ApprovedAmount { get; set; }
        public string PComments { get; set; }
        /// <summary>
        /// The due date and due time are kept in two separate DateTime properties.
        /// </summary>
        public DateTime? DueDate { get; set; }
        public DateTime? DueTime { get; set; }
        public DateTime? PlanStartDate { get; set; }
        public DateTime? PlanEndDate { get; set; }
        public short ApplyToAlert { get; set; }
        public string HCAIDocumentNumber { get; set; }
        public decimal? TrackingID { get; set; }
        public decimal? CategoryID { get; set; }
        public string PlanName { get; set; }
        public string PlanType { get; set; }
        public int? PlanNo { get; set; }
        public byte PlanStatus { get; set; }
        public double? PlanSubtotal { get; set; }
        public double? PlanGST { get; set; }
        public double? PlanPST { get; set; }
        public double? PlanTotal { get; set; }
        public int? EHCNumber { get; set; }
        public string Version { get; set; }
        public DateTime? RecordCreationDate { get; set; }
        public string UserName { get; set; }
        public string ComputerName { get; set; }

        /// <summary>
        /// Virtual so that Entity Framework can override these properties for lazy loading when
        /// proxies are enabled. They hold single related objects, not collections.
        /// </summary>
        public virtual Client_Case Client_Case { get; set; }
        public virtual OCF18 OCF18 { get; set; }
        public virtual OCF23 OCF23 { get; set; }
        public virtual OCFForm1 OCFForm1 { get; set; }
        public virtual EClaimsPred EClaimsPred { get; set; }
    }
}
