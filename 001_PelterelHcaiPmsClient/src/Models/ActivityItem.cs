using System;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// One line of the exchange's activity report for a single submitted document.
    /// </summary>
    [Serializable]
    public class ActivityItem
    {
        /// <summary>
        /// PMS response identifier for a transaction
        /// </summary>
        public string HCAI_Document_Number { get; set; }

        /// <summary>
        /// PMS document key
        /// </summary>
        public string PMSFields_PMSDocumentKey { get; set; }

        /// <summary>
        /// PMS patient key
        /// </summary>
        public string PMSFields_PMSPatientKey { get; set; }

        /// <summary>
        /// Result: PMS or Internet
        /// </summary>
        public string Submission_Source { get; set; }

        /// <summary>
        /// Payee submission date
        /// </summary>
        public DateTime Submission_Date { get; set; }

        /// <summary>
        /// Document submission status
        /// </summary>
        public string Document_Status { get; set; }

        /// <summary>
        /// Document type description
        /// </summary>
        public string Document_Type { get; set; }
    }
}
