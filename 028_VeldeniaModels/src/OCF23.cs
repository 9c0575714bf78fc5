/*
 * Holds one OCF23 record as settable properties. It reuses many of OCF18's CI, EHC, MVA and SHP
 * fields but has no SRHP block, four provider blocks lettered A through D instead of six, its own
 * Part7 and Part8 options, and three fixed PAF item slots. As in OCF18, the constructor gives each
 * new instance an empty OCFGoodsAndServices set, the class is partial, and two virtual properties
 * link the record to a PaperWork and its goods and services lines.
 */
namespace Veldenia.Models
{
	using System;
	using System.Collections.Generic;
	
public partial class OCF23
{

	/// <summary>
	/// Same seeding as OCF18: an empty HashSet lets a new record take line items at once, and the
	/// set drops any item that compares equal to one already present.
	/// </summary>
	public OCF23()
    {

        this.OCFGoodsAndServices = new HashSet<OCFGoodsAndService>();

    }


    /// <summary>
    /// Non-nullable double, so it reads 0 on a new instance until it is assigned.
    /// </summary>
    public double ReportID { get; set; }

    public string CIFirstName { get; set; }

    public string CILastName { get; set; }

    public string CIMiddleName { get; set; }

    public string CIGender { get; set; }

    public DateTime? CIDOB { get; set; }

    public string CIAddress { get; set; }

    public string CICity { get; set; }

    public string CIProvince { get; set; }

    public string CIPostalCode { get; set; }

    public string CITel { get; set; }

    public string CISignedBy { get; set; }

    public DateTime? CISignedDate { get; set; }

    public string CIPolicyNo { get; set; }

    public string CIClaimNo { get; set; }

    public DateTime? CIDOA { get; set; }

    public string qOHIP { get; set; }

    public string qEHC { get; set; }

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
    /// short? option, so null (unset) stays distinct from 0.
    /// </summary>
    public short? MVAPHSame { get; set; }

    public string MVAPHFirstName { get; set; }

    public string MVAPHLastName { get; set; }

    public string SHPAISINo { get; set; }

    public string SHPName { get; set; }

    public string SHPCollegeNo { get; set; }

    public string SHPOccupation { get; set; }

    public string SHPFacilityName { get; set; }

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
    /// Part options are strings prefixed opt. Each has a Text field except optPart7A, which stands
    /// alone.
    /// </summary>
    public string optPart7A { get; set; }

    public string optPart7B { get; set; }

    public string Part7BText { get; set; }

    public string optPart7C { get; set; }

    public string Part7CText { get; set; }

    public string optPart8A { get; set; }

    public string Part8AText { get; set; }

    /// <summary>
    /// Three fixed PAF item slots, each with an ID, description, max fee and estimated fee. The
    /// fees are strings, so they must be parsed before summing; for example "45.00" and "30.00"
    /// give 75.
    /// </summary>
    public string PAFItem1ID { get; set; }

    public string PAFItem1Description { get; set; }

    public string PAFItem1MaxFee { get; set; }

    public string PAFItem1EstimatedFee { get; set; }

    public string PAFItem2ID { get; set; }

    public string PAFItem2Description { get; set; }

    public string PAFItem2MaxFee { get; set; }

    public string PAFItem2EstimatedFee { get; set; }

    public string PAFItem3ID { get; set; }

    public string PAFItem3Description { get; set; }

    public string PAFItem3MaxFee { get; set; }

    public string PAFItem3EstimatedFee { get; set; }

    public string Comments { get; set; }

    /// <summary>
    /// SubtotalPAFM is double? while SubtotalPAFE is a string, so the two cannot be compared
    /// directly. Nothing in this class computes either one from the PAF items or ties Total to
    /// them.
    /// </summary>
    public double? SubtotalPAFM { get; set; }

    public string SubtotalPAFE { get; set; }

    public double? SubtotalSG { get; set; }

    public double? Total { get; set; }

    public int? PlanNo { get; set; }

    /// <summary>
    /// Four provider blocks, A through D, with the same seven fields as OCF18's blocks.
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

    /// <summary>
    /// There is only one staff id here; unlike OCF18, this class has no r_staff_id.
    /// </summary>
    public int? staff_id { get; set; }

    public short? chkAttachments { get; set; }

    /// <summary>
    /// A-prefixed amounts with Calculations and AdjResponse strings, as in OCF18, but only for
    /// SubtotalSG and Total.
    /// </summary>
    public double? ASubtotalSG { get; set; }

    public double? ATotal { get; set; }

    public string ASubtotalSGCalculations { get; set; }

    public string ASubtotalSGAdjResponse { get; set; }

    public string ATotalCalculations { get; set; }

    public string ATotalAdjResponse { get; set; }

    public string OCF23AdditionalComments { get; set; }

    public string MVAInsurerHCAIID { get; set; }

    public string MVABranchHCAIID { get; set; }

    public string SHPHCAIRegNo { get; set; }

    public string SHPHCAIFacilityID { get; set; }

    public string AProviderHCAINo { get; set; }

    public string BProviderHCAINo { get; set; }

    public string CProviderHCAINo { get; set; }

    public string DProviderHCAINo { get; set; }

    /// <summary>
    /// Nullable&lt;double&gt; is the same type as double?, so this behaves like the other amounts.
    /// </summary>
    public Nullable<double> ASubtotalPreApproved { get; set; }

    public byte? chkSignatureOnFile { get; set; }

    public string txtNoOfAttachments { get; set; }

    /// <summary>
    /// byte? flag, so null is distinct from 0.
    /// </summary>
    public byte? chkNotFirstSHP { get; set; }

    public string SigningAdjuster_FirstName { get; set; }

    public string SigningAdjuster_LastName { get; set; }

    public DateTime? SigningAdjuster_Date { get; set; }

    public string CISignedByLastName { get; set; }

    public byte? chkPSignedBySame { get; set; }

    public byte? chkWaivedByInsurer { get; set; }

    public byte? chkPart8_DirectPaymentAssignmentResponse { get; set; }

    public string OCF23_OtherGoodsAndServices_AdjusterResponseExplanation { get; set; }

    public string NameOfAdjusterOnPDF { get; set; }

    /// <summary>
    /// Three Nullable&lt;bool&gt; fields, each true, false, or null when unset.
    /// </summary>
    public Nullable<bool> InsurerSignature_ApplicantSignatureWaived { get; set; }

    public Nullable<bool> InsurerSignature_ResponseForOtherGoodsAndServices { get; set; }

    public Nullable<bool> InsurerSignature_PolicyInForceConfirmation { get; set; }



    /// <summary>
    /// Virtual and never set by the constructor, so a new instance starts with null here.
    /// </summary>
    public virtual PaperWork PaperWork { get; set; }

    /// <summary>
    /// Starts as the HashSet created in the constructor, but any ICollection can be assigned,
    /// including null.
    /// </summary>
    public virtual ICollection<OCFGoodsAndService> OCFGoodsAndServices { get; set; }

}

}
