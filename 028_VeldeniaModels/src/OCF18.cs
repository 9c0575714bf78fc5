/*
 * Holds one OCF18 record as a flat set of settable properties with no logic beyond the
 * constructor. Its fields cover CI, EHC1, EHC2, MVA, SHP and SRHP contact and identity data,
 * option and free-text answers grouped by PartN prefixes, money totals with A-prefixed
 * counterparts, and six provider blocks lettered A through F. The constructor gives each new
 * instance an empty OCFGoodsAndServices set, so callers can add items without a null check. The
 * class is partial, so other declarations of OCF18 in this namespace can add members. Two virtual
 * properties link the record to a PaperWork and to its goods and services lines.
 */
namespace Veldenia.Models
{
	using System;
	using System.Collections.Generic;
	
public partial class OCF18
{

	/// <summary>
	/// Seeds OCFGoodsAndServices with an empty HashSet, so a new instance never starts with a null
	/// collection. The setter can still replace it, including with null, so this only holds until
	/// the property is assigned. A HashSet keeps one copy of items that compare equal under the
	/// element type's Equals and GetHashCode, so adding an equal line item twice leaves a single
	/// entry.
	/// </summary>
	public OCF18()
    {

        this.OCFGoodsAndServices = new HashSet<OCFGoodsAndService>();

    }


    /// <summary>
    /// Non-nullable double, unlike most fields here, so a new instance reads 0 rather than null
    /// until a value is set.
    /// </summary>
    public double ReportID { get; set; }

    public string CIFirstName { get; set; }

    public string CILastName { get; set; }

    public string CIMiddleName { get; set; }

    public string CIGender { get; set; }

    /// <summary>
    /// Dates in this class are DateTime?, so a missing date stays null instead of falling back to
    /// DateTime.MinValue.
    /// </summary>
    public DateTime? CIDOB { get; set; }

    public string CIAddress { get; set; }

    public string CICity { get; set; }

    public string CIProvince { get; set; }

    public string CIPostalCode { get; set; }

    public string CITel { get; set; }

    /// <summary>
    /// The matching last name is CISignedByLastName, declared much lower in the class.
    /// </summary>
    public string CISignedBy { get; set; }

    public DateTime? CISignedDate { get; set; }

    public string CIPolicyNo { get; set; }

    public string CIClaimNo { get; set; }

    public DateTime? CIDOA { get; set; }

    /// <summary>
    /// qOHIP and qEHC hold answers as strings rather than bools, so whatever text the caller stores
    /// is kept as is and nothing here parses it.
    /// </summary>
    public string qOHIP { get; set; }

    public string qEHC { get; set; }

    /// <summary>
    /// EHC1 and EHC2 repeat the same four fields, one block per slot, rather than using a
    /// collection.
    /// </summary>
    public string EHC1InsName { get; set; }

    public string EHC1PlanMember { get; set; }

    public string EHC1PolicyNo { get; set; }

    public string EHC1IDCertNo { get; set; }

    public string EHC2InsName { get; set; }

    public string EHC2PlanMember { get; set; }

    public string EHC2PolicyNo { get; set; }

    public string EHC2IDCertNo { get; set; }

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
    /// Numeric option fields such as this one are short?, so null (unset) stays distinct from 0.
    /// </summary>
    public short? MVAPHSame { get; set; }

    public string MVAPHFirstName { get; set; }

    public string MVAPHLastName { get; set; }

    /// <summary>
    /// The SHP block and the SRHP block further down share the same field layout, from name through
    /// signature date.
    /// </summary>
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

    public short? SHPOptConflicts { get; set; }

    public short? SHPOptDeclare { get; set; }

    public string SHPDeclareText { get; set; }

    public string SHPSignedBy { get; set; }

    public DateTime? SHPSignedDate { get; set; }

    /// <summary>
    /// Like MVAPHSame, this short? option sits ahead of the block it belongs to; nothing in this
    /// class copies SHP values into the SRHP fields.
    /// </summary>
    public short? SRHPSame { get; set; }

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

    public short? SRHPOptConflicts { get; set; }

    public short? SRHPOptDeclare { get; set; }

    public string SRHPDeclareText { get; set; }

    public string SRHPSignedBy { get; set; }

    public DateTime? SRHPSignedDate { get; set; }

    /// <summary>
    /// Part answers mostly come as Opt and Text string pairs. The option is held as a string, not a
    /// number, so comparisons must match the exact text the caller stored.
    /// </summary>
    public string Part8A1Opt { get; set; }

    public string Part8A1Text { get; set; }

    public string Part8A2Opt { get; set; }

    public string Part8A2Text { get; set; }

    public string Part8BOpt { get; set; }

    public string Part8BText { get; set; }

    public string Part8COpt { get; set; }

    public string Part8CText { get; set; }

    /// <summary>
    /// Part9A1 and Part9A2 have options only and Part9B has text only, so not every part follows
    /// the Opt/Text pairing.
    /// </summary>
    public string Part9A1Opt { get; set; }

    public string Part9A2Opt { get; set; }

    public string Part9BText { get; set; }

    public string Part9COpt { get; set; }

    public string Part9CText { get; set; }

    /// <summary>
    /// Checkbox fields in Part10AI and Part10AII are short?, while the Opt fields after them are
    /// strings. Each group's ChkO flag pairs with its OText field.
    /// </summary>
    public short? Part10AIChkPR { get; set; }

    public short? Part10AIChkIRM { get; set; }

    public short? Part10AIChkIS { get; set; }

    public short? Part10AIChkO { get; set; }

    public string Part10AIOText { get; set; }

    public short? Part10AIIChkRANL { get; set; }

    public short? Part10AIIChkRMWA { get; set; }

    public short? Part10AIIChkRPWA { get; set; }

    public short? Part10AIIChkO { get; set; }

    public string Part10AIIOText { get; set; }

    public string Part10BIText { get; set; }

    public string Part10BIIText { get; set; }

    public string Part10CIOpt { get; set; }

    public string Part10CIText { get; set; }

    public string Part10CIIOpt { get; set; }

    public string Part10CIIText { get; set; }

    public string Part10DOpt { get; set; }

    public string Part10DText { get; set; }

    public string Part10EOpt { get; set; }

    public string Part10EText { get; set; }

    public int? PlanNo { get; set; }

    /// <summary>
    /// Visits and Weeks are strings, so they must be parsed before any arithmetic.
    /// </summary>
    public string Visits { get; set; }

    public string Weeks { get; set; }

    public string Comments { get; set; }

    /// <summary>
    /// Money amounts are double?, so they carry binary rounding; for example 0.1 + 0.2 gives
    /// 0.30000000000000004. Nothing here ties Total to Subtotal, OHIPTotal, EHC12Total, GST and
    /// PST, so any sum is kept by the caller.
    /// </summary>
    public double? Subtotal { get; set; }

    public double? OHIPTotal { get; set; }

    public double? EHC12Total { get; set; }

    public double? GST { get; set; }

    public double? PST { get; set; }

    public double? Total { get; set; }

    /// <summary>
    /// Six provider blocks, A through F, each with the same seven fields. HourRate is a string, and
    /// Regulated is a short? flag.
    /// </summary>
    public string AProviderName { get; set; }

    public string AProviderID { get; set; }

    public string AType { get; set; }

    public short? ARegulated { get; set; }

    public string ANumber { get; set; }

    public string AHourRate { get; set; }

    public string AOccupation { get; set; }

    public string BProviderName { get; set; }

    public string BProviderID { get; set; }

    public string BType { get; set; }

    public short? BRegulated { get; set; }

    public string BNumber { get; set; }

    public string BHourRate { get; set; }

    public string BOccupation { get; set; }

    public string CProviderName { get; set; }

    public string CProviderID { get; set; }

    public string CType { get; set; }

    public short? CRegulated { get; set; }

    public string CNumber { get; set; }

    public string CHourRate { get; set; }

    public string COccupation { get; set; }

    public string DProviderName { get; set; }

    public string DProviderID { get; set; }

    public string DType { get; set; }

    public short? DRegulated { get; set; }

    public string DNumber { get; set; }

    public string DHourRate { get; set; }

    public string DOccupation { get; set; }

    public string EProviderName { get; set; }

    public string EProviderID { get; set; }

    public string EType { get; set; }

    public short? ERegulated { get; set; }

    public string ENumber { get; set; }

    public string EHourRate { get; set; }

    public string EOccupation { get; set; }

    public string FProviderName { get; set; }

    public string FProviderID { get; set; }

    public string Ftype { get; set; }

    public short? FRegulated { get; set; }

    public string FNumber { get; set; }

    public string FHourRate { get; set; }

    public string FOccupation { get; set; }

    /// <summary>
    /// staff_id and r_staff_id are nullable ints with no navigation property beside them, so
    /// nothing in this class loads the matching records.
    /// </summary>
    public int? staff_id { get; set; }

    public int? r_staff_id { get; set; }

    public short? chkAttachments { get; set; }

    /// <summary>
    /// These A-prefixed totals mirror the six money fields above, and each has a Calculations and
    /// an AdjResponse string below. None of them is derived from the other amounts in this class.
    /// </summary>
    public double? ASubtotal { get; set; }

    public double? AOHIPTotal { get; set; }

    public double? AEHC12Total { get; set; }

    public double? AGST { get; set; }

    public double? APST { get; set; }

    public double? ATotal { get; set; }

    public string ASubtotalCalculations { get; set; }

    public string ASubtotalAdjResponse { get; set; }

    public string AOHIPTotalCalculations { get; set; }

    public string AOHIPTotalAdjResponse { get; set; }

    public string AEHC12TotalCalculations { get; set; }

    public string AEHC12TotalAdjResponse { get; set; }

    public string AGSTCalculations { get; set; }

    public string AGSTAdjResponse { get; set; }

    public string APSTCalculations { get; set; }

    public string APSTAdjResponse { get; set; }

    public string ATotalCalculations { get; set; }

    public string ATotalAdjResponse { get; set; }

    public string OCF18AdditionalComments { get; set; }

    /// <summary>
    /// HCAI-named identifiers follow the MVA, SHP, SRHP and A–F lettering used above, one string
    /// per block.
    /// </summary>
    public string MVAInsurerHCAIID { get; set; }

    public string MVABranchHCAIID { get; set; }

    public string SHPHCAIRegNo { get; set; }

    public string SRHPHCAIRegNo { get; set; }

    public string SHPHCAIFacilityID { get; set; }

    public string SRHPHCAIFacilityID { get; set; }

    public string AProviderHCAINo { get; set; }

    public string BProviderHCAINo { get; set; }

    public string CProviderHCAINo { get; set; }

    public string DProviderHCAINo { get; set; }

    public string EProviderHCAINo { get; set; }

    public string FProviderHCAINo { get; set; }

    /// <summary>
    /// Reason-code fields come in threes per amount: a code, a description and an Other
    /// description.
    /// </summary>
    public string MOHTotalApprovedReasonCode { get; set; }

    public string MOHTotalApprovedReasonCodeDesc { get; set; }

    public string MOHTotalApprovedReasonCodeDescOther { get; set; }

    public string AEHC12TotalApprovedReasonCode { get; set; }

    public string AEHC12TotalApprovedReasonCodeDesc { get; set; }

    public string AEHC12TotalApprovedReasonCodeDescOther { get; set; }

    public string AGSTApprovedReasonCode { get; set; }

    public string AGSTApprovedReasonCodeDesc { get; set; }

    public string AGSTApprovedReasonCodeDescOther { get; set; }

    public string APSTApprovedReasonCode { get; set; }

    public string APSTApprovedReasonCodeDesc { get; set; }

    public string APSTApprovedReasonCodeDescOther { get; set; }

    public short? chkIsSHPOther { get; set; }

    /// <summary>
    /// The byte? flag sits next to the int? txtPrintAnotherPlanNo, which is numeric despite its txt
    /// prefix, while txtNoOfAttachments below is a string.
    /// </summary>
    public byte? chkPrintAnotherPlanNo { get; set; }

    public int? txtPrintAnotherPlanNo { get; set; }

    public byte? chkSignatureOnFile { get; set; }

    public string txtNoOfAttachments { get; set; }

    public int? ATotalCount { get; set; }

    /// <summary>
    /// The adjuster signer is split into first name, last name and a DateTime? date, while
    /// NameOfAdjusterOnPDF below is a single string; nothing here keeps them in step.
    /// </summary>
    public string SigningAdjuster_FirstName { get; set; }

    public string SigningAdjuster_LastName { get; set; }

    public DateTime? SigningAdjuster_Date { get; set; }

    public string CISignedByLastName { get; set; }

    public byte? chkPSignedBySame { get; set; }

    public byte? chkWaivedByInsurer { get; set; }

    public string optApplicantInitialsOnFile { get; set; }

    public string OtherHealthPractitioner_FacilityRegistryID { get; set; }

    public string aAdjusterResponseExplanation { get; set; }

    public string PAF_Circumstance { get; set; }

    public string NameOfAdjusterOnPDF { get; set; }

    /// <summary>
    /// Nullable&lt;bool&gt; is the same type as bool?, so this has three states: true, false, or
    /// null when unset.
    /// </summary>
    public Nullable<bool> InsurerSignature_ApplicantSignatureWaived { get; set; }



    /// <summary>
    /// Declared virtual so a derived type can override it. The constructor never sets it, so a new
    /// instance starts with null here.
    /// </summary>
    public virtual PaperWork PaperWork { get; set; }

    /// <summary>
    /// Typed as ICollection, so any collection can be assigned, although the constructor starts it
    /// as a HashSet.
    /// </summary>
    public virtual ICollection<OCFGoodsAndService> OCFGoodsAndServices { get; set; }

}

}
