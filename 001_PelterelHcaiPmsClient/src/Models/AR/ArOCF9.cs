/*
 * Holds the insurer's OCF9 explanation of benefits. It does not derive from ArBase but is reached
 * through ArBase.Ocf9, so any response type can carry one. It repeats claim header data, the
 * signing adjuster's name, insurer contact details and Form 1 cost fields, and its four line-item
 * and reason collections are created empty.
 */
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Answer;
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models.AR
{
    // OCF9's have no AR, so we only use this for OCF23, OCF18, OCF21B, etc.
    [Serializable]
    public class ArOCF9
    {
        public string Parent_Document_Number { get; set; }
        public string ClaimNumber { get; set; }
        public string PolicyNumber { get; set; }
        public DateTime? DateOfAccident { get; set; }
        public PersonModel Applicant { get; set; }

        public DateTime? OCF9_Header_DateRevised { get; set; }
        public string OCF9_AdditionalComments { get; set; }

        /// <summary>
        /// The version is unsigned, so it cannot go below 0, and it reads as 0 when unset.
        /// </summary>
        public uint OCF9_OCFVersion { get; set; }

        /// <summary>
        /// Indicates if the attachments will be provided to the facility.
        /// </summary>
        public FlagEnum OCF9_AttachmentsBeingSent { get; set; }

        /// <summary>
        /// Both line-item lists hold the same element type, and this class sets no rule for which
        /// items go in which list.
        /// </summary>
        public IList<AdjusterResponseOCF9LineItem> OCF9_LineItem { get; set; } = new List<AdjusterResponseOCF9LineItem>();
        public IList<AdjusterResponseOCF9LineItem> OCF9_LineItem2 { get; set; } = new List<AdjusterResponseOCF9LineItem>();
        public IList<Ocf9LineItem> Items { get; set; } = new List<Ocf9LineItem>();
        public IList<Ocf9Reason> Reasons { get; set; } = new List<Ocf9Reason>();
        


        /// <summary>
        /// Personal information for the signing Adjuster.
        /// </summary>
        public string SigningAdjuster_FirstName { get; set; }
        /// <summary>
        /// Personal information for the signing Adjuster.
        /// </summary>
        public string SigningAdjuster_LastName { get; set; }
        public string AdditionalComments { get; set; }
        public string InsurerCompanyName { get; set; }
        public string InsurerCompanyPhoneNumber { get; set; }
        public string InsurerCompanyPhoneExt { get; set; }
        public string InsurerCompanyFaxNumber { get; set; }

        /// <summary>
        /// These Form 1 cost fields are separate from the same-named ones on ArForm1, and nothing
        /// here copies values between them.
        /// </summary>
        public decimal Form1_Costs_Approved_Benefit { get; set; }
        public decimal Form1_Costs_Approved_CalculatedBenefit { get; set; }
        public string Form1_Costs_Approved_ReasonCode { get; set; }
        public string Form1_Costs_Approved_ReasonDescription { get; set; }

        /// <summary>
        /// The property is declared as IEnumerable but starts as a List, so callers cannot Add
        /// through it without a cast; to fill it, assign a new collection.
        /// </summary>
        public IEnumerable<ArOCF9Form1NotApprovedItem> Form1_NotApprovedItems { get; set; } = new List<ArOCF9Form1NotApprovedItem>();
    }
}
