/*
 * Holds one form record as a flat set of settable properties carrying a ReportID, with no
 * behaviour of its own; other partial declarations of FORM1 may add members. Properties are
 * grouped by prefix (CI, AI, MVA, MVAA, MVAPH, SHP, SRHP, Part4_AR, AR_Claimant, AR_Costs), and
 * each is set and read on its own, so nothing here keeps one group consistent with another.
 * Nullable value types let an unset date, number or flag be told apart from zero or a default
 * value.
 */
namespace Veldenia.Models
{
    using System;
    
    public partial class FORM1
    {
        /// <summary>
        /// Record identifier held as a double; a double holds every whole number exactly up to
        /// 2^53, so equality tests on integral IDs stay exact within that range.
        /// </summary>
        public double ReportID { get; set; }
        public string CIFirstName { get; set; }
        public string CILastName { get; set; }
        public string CIMiddleName { get; set; }
        public string CIGender { get; set; }
        /// <summary>
        /// These dates are nullable, so readers must check HasValue before reading Value, which
        /// throws InvalidOperationException when no date is set.
        /// </summary>
        public Nullable<System.DateTime> CIDOB { get; set; }
        public string CIAddress { get; set; }
        public string CICity { get; set; }
        public string CIProvince { get; set; }
        public string CIPostalCode { get; set; }
        public string CITel { get; set; }
        public string CIPolicyNo { get; set; }
        public string CIClaimNo { get; set; }
        public Nullable<System.DateTime> CIDOA { get; set; }
        public Nullable<System.DateTime> AIAssDate { get; set; }
        public string AIQuestion { get; set; }
        public Nullable<System.DateTime> AILastAssDate { get; set; }
        /// <summary>
        /// Held as a string, not a number, so any arithmetic on it needs parsing first, and that
        /// parsing can fail on non-numeric text.
        /// </summary>
        public string AIMonthlyAllowance { get; set; }
        public string MVAInsName { get; set; }
        public string MVAAddress { get; set; }
        public string MVACity { get; set; }
        public string MVAProvince { get; set; }
        public string MVAPostalCode { get; set; }
        public string MVAAFirstName { get; set; }
        public string MVAALastName { get; set; }
        public string MVAATel { get; set; }
        public string MVAAExt { get; set; }
        public string MVAAFax { get; set; }
        /// <summary>
        /// A nullable short, not a bool: null, zero and any other value are all distinct. The MVAPH
        /// name fields that follow keep their own values whatever this holds, since nothing here
        /// copies between them.
        /// </summary>
        public Nullable<short> MVAPHSame { get; set; }
        public string MVAPHFirstName { get; set; }
        public string MVAPHLastName { get; set; }
        public string SHPName { get; set; }
        public string SHPCollegeNo { get; set; }
        public string SHPOccupation { get; set; }
        public string SHPFacilityName { get; set; }
        public string SHPAISINo { get; set; }
        public string SHPAddress { get; set; }
        public string SHPCity { get; set; }
        public string SHPProvince { get; set; }
        public string SHPPostalCode { get; set; }
        public string SHPTel { get; set; }
        public string SHPExt { get; set; }
        public string SHPFax { get; set; }
        public string SHPEmail { get; set; }
        /// <summary>
        /// The same kind of nullable short flag as MVAPHSame. The SRHP fields below keep their own
        /// values separate from the SHP fields above, and nothing here copies one set into the
        /// other.
        /// </summary>
        public Nullable<short> SRHPSame { get; set; }
        public string SRHPName { get; set; }
        public string SRHPCollegeNo { get; set; }
        public string SRHPOccupation { get; set; }
        public string SRHPFacilityName { get; set; }
        public string SRHPAISINo { get; set; }
        public string SRHPAddress { get; set; }
        public string SRHPCity { get; set; }
        public string SRHPProvince { get; set; }
        public string SRHPPostalCode { get; set; }
        public string SRHPTel { get; set; }
        public string SRHPExt { get; set; }
        public string SRHPFax { get; set; }
        public string SRHPEmail { get; set; }
        public string SRHPSignedBy { get; set; }
        public Nullable<System.DateTime> SRHPSignedDate { get; set; }
        /// <summary>
        /// Nullable, so a record can exist with no staff_id set.
        /// </summary>
        public Nullable<int> staff_id { get; set; }
        /// <summary>
        /// Three separate nullable rates with suffixes 1 to 3; a null rate is distinct from a rate
        /// of 0.0.
        /// </summary>
        public Nullable<double> Part1HourlyRate { get; set; }
        public Nullable<double> Part2HourlyRate { get; set; }
        public Nullable<double> Part3HourlyRate { get; set; }
        public string SHPHCAIRegNo { get; set; }
        public string SHPHCAIFacilityID { get; set; }
        public string MVAInsurerHCAIID { get; set; }
        public string MVABranchHCAIID { get; set; }
        public string AdditionalComments { get; set; }
        /// <summary>
        /// A nullable byte, while AttachmentCount on the next line is a string, so the count must
        /// be parsed before it can be compared with numbers.
        /// </summary>
        public Nullable<byte> AttachmentsBeingSent { get; set; }
        public string AttachmentCount { get; set; }
        public Nullable<byte> Assessor_IsSignatureOnFile { get; set; }
        /// <summary>
        /// Rows 1, 2 and 3 repeat the same six properties (weekly hours, monthly hours, hourly
        /// rate, benefit, reason code and reason description) under a numeric suffix. Adding a row
        /// means adding all six with the next suffix. No value in a row is computed from the others
        /// here.
        /// </summary>
        public Nullable<double> Part4_AR_Approved_Part_WeeklyHours1 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_MonthlyHours1 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_HourlyRate1 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_Benefit1 { get; set; }
        public string Part4_AR_Approved_Part_ReasonCode1 { get; set; }
        public string Part4_AR_Approved_Part_ReasonDescription1 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_WeeklyHours2 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_MonthlyHours2 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_HourlyRate2 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_Benefit2 { get; set; }
        public string Part4_AR_Approved_Part_ReasonCode2 { get; set; }
        public string Part4_AR_Approved_Part_ReasonDescription2 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_WeeklyHours3 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_MonthlyHours3 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_HourlyRate3 { get; set; }
        public Nullable<double> Part4_AR_Approved_Part_Benefit3 { get; set; }
        public string Part4_AR_Approved_Part_ReasonCode3 { get; set; }
        public string Part4_AR_Approved_Part_ReasonDescription3 { get; set; }
        /// <summary>
        /// AR_InDispute and AR_ArchivalStatus below are strings rather than flags, so any yes/no
        /// test on them depends on the exact text stored.
        /// </summary>
        public Nullable<System.DateTime> AR_SubmissionTime { get; set; }
        public string AR_InDispute { get; set; }
        public Nullable<System.DateTime> AR_AttachmentsReceivedDate { get; set; }
        public string AR_SigningAdjusterName_FirstName { get; set; }
        public string AR_SigningAdjusterName_LastName { get; set; }
        public Nullable<System.DateTime> AR_AdjusterResponseTime { get; set; }
        public string AR_ArchivalStatus { get; set; }
        /// <summary>
        /// These AR_Claimant fields are held apart from the CI name, birth date and address fields
        /// above, and nothing here keeps the two sets in step.
        /// </summary>
        public string AR_Claimant_Name_FirstName { get; set; }
        public string AR_Claimant_Name_MiddleName { get; set; }
        public string AR_Claimant_Name_LastName { get; set; }
        public Nullable<System.DateTime> AR_Claimant_DateOfBirth { get; set; }
        public string AR_Claimant_Gender { get; set; }
        public string AR_Claimant_Telephone { get; set; }
        public string AR_Claimant_Extension { get; set; }
        public string AR_Claimant_Address_StreetAddress1 { get; set; }
        public string AR_Claimant_Address_StreetAddress2 { get; set; }
        public string AR_Claimant_Address_City { get; set; }
        public string AR_Claimant_Address_Province { get; set; }
        public string AR_Claimant_Address_PostalCode { get; set; }
        public string AR_EOB_EOBAdditionalComments { get; set; }
        /// <summary>
        /// A calculated and a plain approved benefit are stored side by side; neither one is
        /// derived from the other in this class.
        /// </summary>
        public Nullable<double> AR_Costs_Approved_CalculatedBenefit { get; set; }
        public Nullable<double> AR_Costs_Approved_Benefit { get; set; }
        public string AR_Costs_Approved_ReasonCode { get; set; }
        public string AR_Costs_Approved_ReasonDescription { get; set; }
        public string AR_Costs_Approved_AdjusterResponseExplanation { get; set; }
        public string optInsurerExamination { get; set; }
        public string NameOfAdjusterOnPDF { get; set; }
    }
}
