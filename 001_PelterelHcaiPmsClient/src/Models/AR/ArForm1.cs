/*
 * Holds the insurer's response to a Form 1 on top of the shared response fields inherited from
 * ArBase. ArBase.MakeAdjusterResponse returns an instance of it when the upper-cased document type
 * is "FORM1". Besides scalar fields, it carries three line-item lists: attendant care items,
 * approved cost parts and assessed cost parts.
 */
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Answer;
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models.AR
{
	[Serializable]
	public class ArForm1 : ArBase
	{
		public int Form1_FacilityVersion { get; set; }
		public int Form1_InsurerVersion { get; set; }
		public int Form1_BranchVersion { get; set; }
		/// <summary>
		/// These Form1_ fields are separate from the inherited Archival_Status, AdditionalComments
		/// and Attachments_Received_Date, so setting one here leaves the base property unchanged,
		/// and the reverse.
		/// </summary>
		public string Form1_ArchivalStatus { get; set; }
		public string Form1_EOB_EOBAdditionalComments { get; set; }
		public string Form1_Costs_Approved_AdjusterResponseExplanation { get; set; }
		/// <summary>
		/// The approved benefit amounts are decimals, while the assessed benefit and the assessment
		/// dates below are strings that hold the text as supplied and must be parsed before any
		/// arithmetic.
		/// </summary>
		public decimal Form1_Costs_Approved_Benefit { get; set; }
		public decimal Form1_Costs_Approved_CalculatedBenefit { get; set; }
		public string Form1_Costs_Approved_ReasonCode { get; set; }
		public string Form1_Costs_Approved_ReasonDescription { get; set; }
		public DateTime? Form1_AttachmentsReceivedDate { get; set; }
		public int Form1_DocumentVersion { get; set; }
		public string Form1_Costs_Assessed_Benefit { get; set; }
		public string Form1_AssessmentDate { get; set; }
		public string Form1_LastAssessmentDate { get; set; }
		public string Form1_Assessor_DateSigned { get; set; }
		public string Form1_Assessor_Email { get; set; }
		public string Form1_Assessor_Facility_Name { get; set; }
		public string Form1_Assessor_FacilityRegistryID { get; set; }
		public string Form1_Assessor_IsSignatureOnFile { get; set; }
		public string Form1_Assessor_Occupation { get; set; }
		public string Form1_Assessor_ProviderRegistryID { get; set; }
		public string Form1_CurrentMonthlyAllowance { get; set; }
		public string Form1_FirstAssessment { get; set; }
		public string Form1_FormVersion { get; set; }
		public string Form1_Header_ClaimNumber { get; set; }
		public string Form1_Header_DateOfAccident { get; set; }
		public string Form1_Header_PolicyNumber { get; set; }
		public string Form1_Insurer_Name { get; set; }
		public string Form1_Insurer_PolicyHolder_IsSameAsApplicant { get; set; }

		public string Form1_Insurer_PolicyHolder_Name_FirstName { get; set; }
		public string Form1_Insurer_PolicyHolder_Name_LastName { get; set; }

		public string Form1_InsurerExamination { get; set; }
		/// <summary>
		/// All three lists start empty rather than null, so a new instance can be added to or
		/// enumerated at once, though the public setters still allow null.
		/// </summary>
		public IList<AdjusterResponseForm1AcsLineItem> Form1AcsLineItem { get; set; } = new List<AdjusterResponseForm1AcsLineItem>();
		public IList<AdjusterResponseForm1ApprovedCostLineItem> Form1ApprovedCostLineItem { get; set; } = new List<AdjusterResponseForm1ApprovedCostLineItem>();
		public IList<AdjusterResponseForm1AssessedCostLineItem> Form1AssessedCostLineItem { get; set; } = new List<AdjusterResponseForm1AssessedCostLineItem>();
		/// <summary>
		/// This count is stored on its own, and nothing in the class ties it to the size of any
		/// list.
		/// </summary>
		public int Form1_AttachmentCount { get; set; }

		public string Form1_PMSFields_PMSPatientKey { get; set; }
	}
}
