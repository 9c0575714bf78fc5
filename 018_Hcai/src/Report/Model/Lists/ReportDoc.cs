/*
 * A [Serializable] row describing one document in a report list: identifiers, statuses, dates,
 * parties and two totals.
 */
using System;



namespace Hcai.Report.Model.Lists
{
    [Serializable]
    public class ReportDoc
    {
        public long OcfId { get; set; }
        public String OcfType { get; set; }
        public String OcfStatus { get; set; }
        public String Category { get; set; }
        public String HcaiNumber { get; set; }
        /// <summary>
        /// Reference starts as an empty string, while the other string properties start null until
        /// assigned.
        /// </summary>
        public String Reference { get; set; } = "";
        public DateTime DocumentDate { get; set; }
        public DateTime StatusDate { get; set; }
        public String PatientName { get; set; }
        public String CaseId { get; set; }
        public String MvaInsurer { get; set; }
        public String AdjusterName { get; set; }
        public double Total { get; set; }
        public double ATotal { get; set; }
        public Int32 HcaiStatus { get; set; }
        public String Error { get; set; }
        public String Reason { get; set; }
        public String Folder { get; set; }
    }
}
