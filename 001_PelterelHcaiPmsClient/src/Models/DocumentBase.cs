using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// Fields shared by every claim form. The child objects are created up front, so nested access
    /// never meets null unless a caller replaces them.
    /// </summary>
    [Serializable]
    public class DocumentBase
    {
        /// <summary>
        /// HCAI attribute name: "OCF_Version"
        /// Format integer [1..1]
        /// </summary>
        public int OCFVersion { get; set; }

        /// <summary>
        /// HCAI attribute name: "HCAI_Document_Type"
        /// </summary>
        public DocumentType HCAI_Document_Type { get; set; }

        /// <summary>
        /// HCAI attribute name: "Document_Status"
        /// Format string [2..2]
        /// </summary>
        public DocumentStatusEnum Document_Status { get; set; }

        /// <summary>
        /// HCAI attribute name: "Attachments_Being_Sent"
        /// Format string [1..1]
        /// </summary>
        public FlagEnum? AttachmentsBeingSent { get; set; }

        /// <summary>
        /// HCAI attribute name: "Header_ClaimNumber"
        /// Format string [1..20]
        /// </summary>
        public string Header_ClaimNumber { get; set; }

        /// <summary>
        /// HCAI attribute name: "Header_PolicyNumber"
        /// Format string [1..10]
        /// </summary>
        public string Header_PolicyNumber { get; set; }

        /// <summary>
        /// HCAI attribute name: "Header_DateOfAccident"
        /// Format string [8..8]
        /// </summary>
        public DateTime? Header_DateOfAccident { get; set; }

        /// <summary>
        /// HCAI attribute name: "Attachment_Sent_Number"
        /// Format integer [1..1]
        /// </summary>
        public int AttachmentSentNumber { get; set; }

        /// <summary>
        /// HCAI attribute name: "AdditionalComments"
        /// Format string [0..36000]
        /// </summary>
        public string AdditionalComments { get; set; }

        /// <summary>
        /// PMS DocumentBase fields
        /// </summary>
        public PMSFields PmsFields { get; set; } = new PMSFields();

        /// <summary>
        /// Insured person information
        /// </summary>
        public Applicant Applicant { get; set; } = new Applicant();

        /// <summary>
        /// Insured person's insurance company
        /// </summary>
        public Insurer Insurer { get; set; } = new Insurer();

        /// <summary>
        /// Other insurance coverage information
        /// </summary>
        public OtherInsurance OtherInsurance { get; set; } = new OtherInsurance();

        /// <summary>
        /// Insured person's signature information
        /// </summary>
        public ApplicantSignature ApplicantSignature { get; set; } = new ApplicantSignature();

        /// <summary>
        /// The facility or person being reimbursed for fees
        /// </summary>
        public PayeeOCF21 Payee { get; set; } = new PayeeOCF21();

        /// <summary>
        /// Name and address of the facility
        /// </summary>
        public FacilityModel FacilityInformation { get; set; } = new FacilityModel();

        /// <summary>
        /// The derived document types overwrite OCFVersion in their own constructors, which run
        /// after this one; the PMS software identity sent to the exchange is fixed here.
        /// </summary>
        public DocumentBase()
        {
            OCFVersion = 6;
            PmsFields.PMSSoftware = "Pelterel Software";
            PmsFields.PMSVersion = "4.2.7";
        }
    }
}
