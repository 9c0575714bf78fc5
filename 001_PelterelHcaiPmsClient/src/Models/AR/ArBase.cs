using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.AR
{
    /// <summary>
    /// Common fields of every insurer response. The concrete type is picked by MakeAdjusterResponse
    /// from the document type string.
    /// </summary>
    [Serializable]
    public class ArBase
    {
        /// <summary>
        /// SOAP Error
        /// </summary>
        public ErrorResult Error { get; set; }
        /// <summary>
        /// Maps a form type name to its response type, ignoring case, so "ocf21b" gives ArOCF21b.
        /// It returns an empty instance with only defaults set. A null docType throws
        /// NullReferenceException at ToUpper, and any name not listed, OCF9 included, throws a
        /// plain Exception. ToUpper uses the current culture, which matters for names with letters
        /// that change case differently under some cultures. Adding a new response type needs a new
        /// case here.
        /// </summary>
        public static ArBase MakeAdjusterResponse(string docType)
        {
            switch (docType.ToUpper())
            {
                case "OCF18":
                    return new ArOCF18();
                case "OCF21B":
                    return new ArOCF21b();
                case "OCF21C":
                    return new ArOCF21c();
                case "OCF22":
                    return new ArOCF22();
                case "OCF23":
                    return new ArOCF23();
                case "FORM1":
                    return new ArForm1();

                default:
                    throw new Exception($"Unknown document type '{docType}'!");
            }
        }

        /// <summary>
        /// The unique HCAI plan document number identifying the specific plan the invoice is submitted against.
        /// </summary>
        public string HCAI_Document_Number { get; set; }

        /// <summary>
        /// The unique identifier for the document in the service provider's PMS database.
        /// </summary>
        public string PMS_Document_Key { get; set; }

		#region Meta Data

        /// <summary>
        /// Date of the submission of the treatment plan or OCF.
        /// </summary>
        public DateTime Submission_Date { get; set; }

        /// <summary>
        /// Indicates the source of the treatment and assessment plan.
        /// </summary>
        public string Submission_Source { get; set; }

		/// <summary>
		/// Signer's full name as seen on the form.
		/// </summary>
		public string NameOfAdjusterOnPDF { get; set; }

        /// <summary>
        /// The date of the insurer response.
        /// </summary>
        public DateTime? Adjuster_Response_Date { get; set; } //reply from the adjuster, OCF23, IG Insurer response submitted date. auto-filled day adfter submit date

        /// <summary>
        /// Indicates if a document is in dispute.
        /// </summary>
        public FlagEnum In_Dispute { get; set; }

        /// <summary>
        /// OCF form type.
        /// </summary>
        public string Document_Type { get; set; }

        /// <summary>
        /// The HCAI document status.
        /// </summary>
        public string Document_Status { get; set; }

        /// <summary>
        /// Date attachment submitted.
        /// </summary>
        public DateTime? Attachments_Received_Date { get; set; }
        #endregion


		#region Participants
        /// <summary>
        /// Participant details are null until assigned.
        /// </summary>
        public PersonModel Claimant { get; set; }
        public PersonModel Applicant { get; set; }
        #endregion

        #region Results of the transaction

        /// <summary>
        /// Result strings of the transaction, held exactly as received.
        /// </summary>
        public string Status_Code { get; set; }
        public string Messages { get; set; }
		#endregion


		/// <summary>
		/// Personal information for the signing Adjuster.
		/// </summary>
		public string SigningAdjuster_FirstName { get; set; }
		/// <summary>
		/// Personal information for the signing Adjuster.
		/// </summary>
		public string SigningAdjuster_LastName { get; set; }
		/// <summary>
		/// Person name as printed on form
		/// This is superceded by <see cref="SigningAdjuster_FirstName"/> and <see cref="SigningAdjuster_LastName"/> in <see cref="ArOCF9"/>
		/// </summary>
		public string ApprovedByOnPDF { get; set; }

		/* Optional information that is stored as query/satless information:: */

		/// <summary>
		/// Stored as a query field
		/// </summary>
		public string Archival_Status { get; set; }

		/// <summary>
		/// Additional comments from the insurer as to services that are not covered, and the reason \ explanation.
		/// </summary>
		public string AdditionalComments { get; set; }

		/// <summary>
		/// Indicates if the attachments will be provided to the facility.
		/// </summary>
		public FlagEnum AttachmentsBeingSent { get; set; }

		/// <summary>
		/// The unique ID for this insurer company.
		/// </summary>
		public string Insurer_IBCInsurerID { get; set; }

		/// <summary>
		/// The unique ID for this insurer company, branch location.
		/// </summary>
		public string Insurer_IBCBranchID { get; set; }

		/// <summary>
		/// Optional OCF9 part of the response; null unless set.
		/// </summary>
		public ArOCF9 Ocf9 { get; set; }
    }
}
