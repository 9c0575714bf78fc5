/*
 * Holds one invoice record as a flat set of auto-properties, with no logic of its own, so every
 * value reads back exactly as it was last set. The fields fall into groups: invoice and plan
 * header, six provider slots lettered A to F, claimant, insurer and adjuster, payee, per-service
 * amounts for OHIP, EHC1 and EHC2, approved line costs with reason codes, and a _Debit copy of the
 * amount groups. Because no property is derived from another, any code that changes a line amount
 * must also update the matching totals itself. The class is partial, so other declarations of
 * MVAInvoice may add members.
 */
using System;

namespace Veldenia.Models
{
    public partial class MVAInvoice
    {
        /// <summary>
        /// InvoiceID is the one numeric field here that is not nullable, so a new instance starts
        /// with 0 rather than null; a stored ID of 5 comes back as 5.0 and needs a cast when
        /// compared with integer keys.
        /// </summary>
        public double InvoiceID { get; set; }
        public string InvoiceVersion { get; set; }
        /// <summary>
        /// These short flags have three states: null, zero and nonzero. Code that tests them has to
        /// decide how null is treated and cannot simply compare with 1.
        /// </summary>
        public Nullable<short> FirstInvoice { get; set; }
        public Nullable<short> LastInvoice { get; set; }
        public string PlanType { get; set; }
        public Nullable<System.DateTime> PlanDate { get; set; }
        public string PlanNumber { get; set; }
        /// <summary>
        /// ApprovedAmt and PrevBilled are strings, unlike the double amounts below. Any arithmetic
        /// must parse them first and handle empty or non-numeric text itself.
        /// </summary>
        public string ApprovedAmt { get; set; }
        public string PrevBilled { get; set; }
        public Nullable<double> ReportID { get; set; }
        public Nullable<double> PriorBalance { get; set; }
        public Nullable<double> PaymentReceived { get; set; }
        public Nullable<double> OverdueAmount { get; set; }
        /// <summary>
        /// Provider slot A starts here. Slots B to F repeat the same seven fields under their own
        /// letter prefix, and each slot's ProviderHCAINo sits in a separate block further down.
        /// Code that walks the slots must either build property names from the letter or list all
        /// six slots by hand.
        /// </summary>
        public string AProviderName { get; set; }
        public string AProviderID { get; set; }
        public string AType { get; set; }
        public Nullable<short> ARegulated { get; set; }
        public string ANumber { get; set; }
        /// <summary>
        /// The hourly rate is kept as text, so it has to be parsed before it is multiplied by hours
        /// or compared with a number.
        /// </summary>
        public string AHourRate { get; set; }
        public string AOccupation { get; set; }
        public string BProviderName { get; set; }
        public string BProviderID { get; set; }
        public string BType { get; set; }
        public Nullable<short> BRegulated { get; set; }
        public string BNumber { get; set; }
        public string BHourRate { get; set; }
        public string BOccupation { get; set; }
        public string CProviderName { get; set; }
        public string CProviderID { get; set; }
        public string CType { get; set; }
        public Nullable<short> CRegulated { get; set; }
        public string CNumber { get; set; }
        public string CHourRate { get; set; }
        public string COccupation { get; set; }
        public string DProviderName { get; set; }
        public string DProviderID { get; set; }
        public string DType { get; set; }
        public Nullable<short> DRegulated { get; set; }
        public string DNumber { get; set; }
        public string DHourRate { get; set; }
        public string DOccupation { get; set; }
        public string EProviderName { get; set; }
        public string EProviderID { get; set; }
        public string EType { get; set; }
        public Nullable<short> ERegulated { get; set; }
        public string ENumber { get; set; }
        public string EHourRate { get; set; }
        public string EOccupation { get; set; }
        public string FProviderName { get; set; }
        public string FProviderID { get; set; }
        public string Ftype { get; set; }
        public Nullable<short> FRegulated { get; set; }
        public string FNumber { get; set; }
        public string FHourRate { get; set; }
        public string FOccupation { get; set; }
        /// <summary>
        /// These are single totals. The per-service breakdown for the same payers is held
        /// separately in the OHIP, EHC1 and EHC2 fields further down, and nothing here keeps the
        /// two in step.
        /// </summary>
        public Nullable<double> OHIP { get; set; }
        public Nullable<double> EHC1And2 { get; set; }
        public string CIFirstName { get; set; }
        public string CILastName { get; set; }
        public string CIMiddleName { get; set; }
        /// <summary>
        /// The claimant's dates are nullable, so an unset date stays null rather than defaulting to
        /// DateTime.MinValue.
        /// </summary>
        public Nullable<System.DateTime> CIDOB { get; set; }
        public string CIGender { get; set; }
        public string CIAddress { get; set; }
        public string CICity { get; set; }
        public string CIProvince { get; set; }
        public string CIPostalCode { get; set; }
        /// <summary>
        /// Phone numbers, extensions and postal codes are strings, which keeps leading zeros and
        /// formatting characters exactly as entered.
        /// </summary>
        public string CITel { get; set; }
        public string CIExt { get; set; }
        public string CIClaimNo { get; set; }
        public string CIPolicyNo { get; set; }
        public Nullable<System.DateTime> CIDOL { get; set; }
        public string IIName { get; set; }
        public string IIAddress { get; set; }
        public string IICity { get; set; }
        public string IIProvince { get; set; }
        public string IIPostalCode { get; set; }
        public string IIAdjFirstName { get; set; }
        public string IIAdjLastName { get; set; }
        public string IIAdjTel { get; set; }
        public string IIAdjExt { get; set; }
        public string IIAdjFax { get; set; }
        /// <summary>
        /// IIPHolderSame is another three-state short flag. Setting it does not clear or fill the
        /// policy-holder name fields that follow.
        /// </summary>
        public Nullable<short> IIPHolderSame { get; set; }
        public string IIPHolderLastName { get; set; }
        public string IIPHolderFirstName { get; set; }
        public Nullable<short> qEHC { get; set; }
        public Nullable<short> qOHIP { get; set; }
        public string EHC1 { get; set; }
        public string EHC1PlanMember { get; set; }
        public string EHC1PolicyNo { get; set; }
        public string EHC1IDCertNo { get; set; }
        public string EHC2 { get; set; }
        public string EHC2PlanMember { get; set; }
        public string EHC2PolicyNo { get; set; }
        public string EHC2IDCertNo { get; set; }
        public string SignedBy { get; set; }
        /// <summary>
        /// iDate is a nullable date with no default, so an invoice saved without it keeps null.
        /// </summary>
        public Nullable<System.DateTime> iDate { get; set; }
        public string Comments { get; set; }
        public string Facility { get; set; }
        public string FIPayeeFirstName { get; set; }
        public string FIPayeeLastName { get; set; }
        public string FIPayeeNumber { get; set; }
        public string FIAddress { get; set; }
        public string FICity { get; set; }
        public string FIProvince { get; set; }
        public string FIPostalCode { get; set; }
        public string FITel { get; set; }
        public string FIExt { get; set; }
        public string FIFax { get; set; }
        public string FIAISINo { get; set; }
        public string FIPayTo { get; set; }
        /// <summary>
        /// Both flags are nullable shorts. FIDaclareText is a separate string that is stored
        /// independently of FIDaclare.
        /// </summary>
        public Nullable<short> FINoConflicts { get; set; }
        public Nullable<short> FIDaclare { get; set; }
        public string FIDaclareText { get; set; }
        public string FIEmail { get; set; }
        /// <summary>
        /// These twelve amounts form a grid of three payer groups (OHIP, EHC1, EHC2) by four
        /// columns (Chiro, Physio, Massage, X). For example, EHC1Massage is the EHC1 row in the
        /// Massage column. XService is a string stored beside the X column.
        /// </summary>
        public Nullable<double> OHIPChiro { get; set; }
        public Nullable<double> OHIPPhysio { get; set; }
        public Nullable<double> OHIPMassage { get; set; }
        public Nullable<double> OHIPX { get; set; }
        public Nullable<double> EHC1Chiro { get; set; }
        public Nullable<double> EHC1Physio { get; set; }
        public Nullable<double> EHC1Massage { get; set; }
        public Nullable<double> EHC1X { get; set; }
        public Nullable<double> EHC2Chiro { get; set; }
        public Nullable<double> EHC2Physio { get; set; }
        public Nullable<double> EHC2Massage { get; set; }
        public Nullable<double> EHC2X { get; set; }
        public string XService { get; set; }
        public Nullable<short> PrintInjuries { get; set; }
        public Nullable<short> PrintProviders { get; set; }
        /// <summary>
        /// staff_id is a nullable int, so a record can exist with no staff link at all.
        /// </summary>
        public Nullable<int> staff_id { get; set; }
        public Nullable<short> chkAttachments { get; set; }
        public string AdditionalComments { get; set; }
        /// <summary>
        /// These are the HCAI numbers for provider slots A to F, kept apart from the slot blocks
        /// above. Adding a provider slot means adding a field both there and here.
        /// </summary>
        public string AProviderHCAINo { get; set; }
        public string BProviderHCAINo { get; set; }
        public string CProviderHCAINo { get; set; }
        public string DProviderHCAINo { get; set; }
        public string EProviderHCAINo { get; set; }
        public string FProviderHCAINo { get; set; }
        public string HCAIDocumentNumber { get; set; }
        public string MVAInsurerHCAIID { get; set; }
        public string MVABranchHCAIID { get; set; }
        /// <summary>
        /// Each approval group, namely MOH, EHC1 and EHC2 here and GST and PST below, has the same
        /// four fields: a nullable double line cost, then a reason code, its description and an
        /// "other" description as strings.
        /// </summary>
        public Nullable<double> MOHTotalApprovedLineCost { get; set; }
        public string MOHTotalApprovedReasonCode { get; set; }
        public string MOHTotalApprovedReasonCodeDesc { get; set; }
        public string MOHTotalApprovedReasonCodeDescOther { get; set; }
        public Nullable<double> EHC1TotalApprovedLineCost { get; set; }
        public string EHC1TotalApprovedReasonCode { get; set; }
        public string EHC1TotalApprovedReasonCodeDesc { get; set; }
        public string EHC1TotalApprovedReasonCodeDescOther { get; set; }
        public Nullable<double> EHC2TotalApprovedLineCost { get; set; }
        public string EHC2TotalApprovedReasonCode { get; set; }
        public string EHC2TotalApprovedReasonCodeDesc { get; set; }
        public string EHC2TotalApprovedReasonCodeDescOther { get; set; }
        /// <summary>
        /// These totals are independent properties. Setting the line costs above does not change
        /// them, so they hold whatever value was last assigned.
        /// </summary>
        public Nullable<double> InsurerTotalMOHApproved { get; set; }
        public Nullable<double> InsurerTotalEHC12Approved { get; set; }
        public Nullable<double> AutoInsurerTotalApproved { get; set; }
        public Nullable<double> GSTApprovedLineCost { get; set; }
        public string GSTApprovedReasonCode { get; set; }
        public string GSTApprovedReasonCodeDesc { get; set; }
        public string GSTApprovedReasonCodeDescOther { get; set; }
        public Nullable<double> PSTApprovedLineCost { get; set; }
        public string PSTApprovedReasonCode { get; set; }
        public string PSTApprovedReasonCodeDesc { get; set; }
        public string PSTApprovedReasonCodeDescOther { get; set; }
        public Nullable<double> SubtotalGSApproved { get; set; }
        public Nullable<double> TotalInteresedApproved { get; set; }
        public Nullable<double> SubTotalOtherGS { get; set; }
        public string RefOfHCAI_PlanNumber { get; set; }
        /// <summary>
        /// IsAmountRefused is a nullable byte, unlike the short flags elsewhere in this class.
        /// Assigning a short flag to it needs an explicit cast.
        /// </summary>
        public Nullable<byte> IsAmountRefused { get; set; }
        /// <summary>
        /// The _Debit fields mirror the 3-by-4 per-service grid and the MOH, EHC1 and EHC2 approval
        /// groups field for field. A new payer or service column needs a matching _Debit field as
        /// well.
        /// </summary>
        public Nullable<double> OHIPChiro_Debit { get; set; }
        public Nullable<double> OHIPPhysio_Debit { get; set; }
        public Nullable<double> OHIPMassage_Debit { get; set; }
        public Nullable<double> OHIPX_Debit { get; set; }
        public Nullable<double> EHC1Chiro_Debit { get; set; }
        public Nullable<double> EHC1Physio_Debit { get; set; }
        public Nullable<double> EHC1Massage_Debit { get; set; }
        public Nullable<double> EHC1X_Debit { get; set; }
        public Nullable<double> EHC2Chiro_Debit { get; set; }
        public Nullable<double> EHC2Physio_Debit { get; set; }
        public Nullable<double> EHC2Massage_Debit { get; set; }
        public Nullable<double> EHC2X_Debit { get; set; }
        public Nullable<double> MOHTotalApprovedLineCost_Debit { get; set; }
        public string MOHTotalApprovedReasonCode_Debit { get; set; }
        public string MOHTotalApprovedReasonCodeDesc_Debit { get; set; }
        public string MOHTotalApprovedReasonCodeDescOther_Debit { get; set; }
        public Nullable<double> EHC1TotalApprovedLineCost_Debit { get; set; }
        public string EHC1TotalApprovedReasonCode_Debit { get; set; }
        public string EHC1TotalApprovedReasonCodeDesc_Debit { get; set; }
        public string EHC1TotalApprovedReasonCodeDescOther_Debit { get; set; }
        public Nullable<double> EHC2TotalApprovedLineCost_Debit { get; set; }
        public string EHC2TotalApprovedReasonCode_Debit { get; set; }
        public string EHC2TotalApprovedReasonCodeDesc_Debit { get; set; }
        public string EHC2TotalApprovedReasonCodeDescOther_Debit { get; set; }
        /// <summary>
        /// These adjuster fields, including AClaimFormReceivedDate, are all strings. The date is
        /// not parsed or checked by this class.
        /// </summary>
        public string AOtherInsuranceAmounts_AdjusterResponseExplanation { get; set; }
        public string AReimbursable_AdjusterResponseExplanation { get; set; }
        public string AClaimFormReceived { get; set; }
        public string AClaimFormReceivedDate { get; set; }
        /// <summary>
        /// FacilityIsPayee is a nullable int rather than a short or byte like the other flags.
        /// </summary>
        public Nullable<int> FacilityIsPayee { get; set; }
        public string ApprovedByOnPDF { get; set; }
    
        /// <summary>
        /// This is a single reference to the related InvoceGeneralInfo, and it is null until
        /// assigned. Being virtual, a subclass can override its accessors.
        /// </summary>
        public virtual InvoceGeneralInfo InvoceGeneralInfo { get; set; }
    }
}
