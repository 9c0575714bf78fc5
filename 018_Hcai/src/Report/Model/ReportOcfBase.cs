/*
 * Abstract base for the per-form report models. It holds document identity, status, dates,
 * insurer, applicant, adjuster and case fields along with overall proposed and approved totals.
 * Each subclass must implement SetApproved, CheckIsApproved and CheckIsNotApproved over its own
 * proposed and approved figures.
 */
using System;
using System.Linq;


namespace Hcai.Report.Model
{
    public abstract class ReportOcfBase
    {
        #region Public Properties


        public long DocId { get; set; }
        public string ClinicName { get; set; }

        // Document type name (from table OcfCategories)
        public string OcfType { get; set; }

        // Document type name (from table OcfStatuses)
        public string OcfStatus { get; set; }
        public int OcfStatusId { get; set; }


        public bool LockStatus { get; set; }
        public string Error { get; set; }
        public string DaysDelayed { get; set; }
        public DateTime StatusDate { get; set; }
        public DateTime SentDate { get; set; }
        public DateTime DocumentDate { get; set; }


        // OcfControl.csv - ServiceClassification
        public string Category { get; set; }


        // HcaiDocumentNumber
        public string HcaiDocumentNumber { get; set; }


        // OcfFormInformation.csv - InsurerCompany
        public string InsurerCompany { get; set; }

        // OcfFormInformation.csv - ApplicantName
        public string ApplicantName { get; set; }

        // ApplicantClaim from OcfFormInformation.csv
        public string ApplicantClaim { get; set; }

        // ApplicantPolicy from OcfFormInformation.csv
        public string ApplicantPolicy { get; set; }

        // 8.Date of Loss (DOL) 2014/02/06 yyyy/MM/dd
        public DateTime? DateofLoss { get; set; }

        // AdjusterName, from OcfControl.csv - AdjusterName
        public string AdjusterName { get; set; }
        /// <summary>
        /// The explicit 0 matches the double default. Of the shown subclasses, only
        /// ReportOcf18.SetApproved assigns TotalApproved.
        /// </summary>
        public double TotalProposed { get; set; } = 0;
        public double TotalApproved { get; set; } = 0;

        public string CaseId { get; set; }


        #endregion

        #region Public Methods

        /// <summary>
        /// In the shown subclasses, this copies each proposed figure into its approved counterpart.
        /// </summary>
        public abstract void SetApproved();

        /// <summary>
        /// In the shown subclasses, this is true when approved figures match proposed ones within
        /// 0.01, or 0.0001 for Form 1 hours.
        /// </summary>
        public abstract bool CheckIsApproved();

        /// <summary>
        /// True when the approved figures are effectively zero. On all-zero data both checks can
        /// return true, so the two results are not mutually exclusive.
        /// </summary>
        public abstract bool CheckIsNotApproved();

        #endregion
    }
}
