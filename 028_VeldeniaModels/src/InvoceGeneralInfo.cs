/*
 * Holds an invoice's header data: identifiers, dates, tax and total amounts, status codes and
 * submission results, plus references to a case and to several kinds of invoice. The constructor
 * starts both collections as empty HashSets, so a new invoice can take items and paid relations
 * without null checks. EHCInvoice, WSIBInvoice, WSIBInvoiceProduct, EClaimsWSIBInvoice and
 * MVAInvoice are separate references, so any mix of them may be set, and nothing here makes them
 * exclusive.
 */
namespace Veldenia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class InvoceGeneralInfo
    {
        public InvoceGeneralInfo()
        {
            this.InvoiceItemDetails = new HashSet<InvoiceItemDetail>();
            this.PaidInvoiceRelations = new HashSet<PaidInvoiceRelation>();
        }
        public double InvoiceID { get; set; }
        public string CaseID { get; set; }
        public string InvoiceType { get; set; }
        public Nullable<System.DateTime> InvoiceDate { get; set; }
        public string InvoiceTerms { get; set; }
        /// <summary>
        /// GST, PST, total, interest and MVATotal are independent nullable doubles; InvoiceTotal is
        /// not summed from the others in this class.
        /// </summary>
        public Nullable<double> InvoiceGST { get; set; }
        public Nullable<double> InvoicePST { get; set; }
        public Nullable<double> InvoiceTotal { get; set; }
        public string InvoiceComments { get; set; }
        public Nullable<double> Interest { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Not nullable, so a new invoice starts at status 0 until a status is set.
        /// </summary>
        public short InvoiceStatus { get; set; }
        public Nullable<System.DateTime> InvoiceSentDate { get; set; }
        public Nullable<System.DateTime> InvoiceEditDate { get; set; }
        public Nullable<System.DateTime> InvoiceAccessDate { get; set; }
        public Nullable<double> MVATotal { get; set; }
        public Nullable<short> ToPrint { get; set; }
        public Nullable<System.DateTime> InvoiceReplyDate { get; set; }
        public string RepliedAs { get; set; }
        public Nullable<double> ApprovedAmt { get; set; }
        public Nullable<double> InvoiceID_FC_Ref { get; set; }
        /// <summary>
        /// BatchNo, TrackingID and CategoryID are nullable decimals, unlike the double InvoiceID,
        /// so comparing across these types needs an explicit conversion.
        /// </summary>
        public Nullable<decimal> BatchNo { get; set; }
        public Nullable<decimal> TrackingID { get; set; }
        public Nullable<decimal> CategoryID { get; set; }
        /// <summary>
        /// A plain byte that defaults to 0, while chkDisplayClaimantInfo further down is nullable,
        /// so only the latter can be left unset.
        /// </summary>
        public byte chkShowProviders { get; set; }
        public Nullable<double> ReportID { get; set; }
        public string DefaultInvoiceTo { get; set; }
        public string HCAIVersion { get; set; }
        public string AcknowledgementErrorCode { get; set; }
        public string PaymentRequestUid { get; set; }
        public string AdjudicationStatus { get; set; }
        public string AdjudicationExplanationCodes { get; set; }
        public string DeliveryStatus { get; set; }
        public string AdjudicatorsInvoiceReferenceId { get; set; }
        public string ConfirmationNumber { get; set; }
        public Nullable<System.DateTime> RecordCreationDate { get; set; }
        public string UserName { get; set; }
        public string ComputerName { get; set; }
        public Nullable<byte> chkDisplayClaimantInfo { get; set; }
        public Nullable<decimal> eClaimsBatchNo { get; set; }
    
        public virtual Client_Case Client_Case { get; set; }
        public virtual EHCInvoice EHCInvoice { get; set; }
        public virtual ICollection<InvoiceItemDetail> InvoiceItemDetails { get; set; }
        public virtual WSIBInvoice WSIBInvoice { get; set; }
        public virtual WSIBInvoiceProduct WSIBInvoiceProduct { get; set; }
        public virtual EClaimsWSIBInvoice EClaimsWSIBInvoice { get; set; }
        public virtual MVAInvoice MVAInvoice { get; set; }
        public virtual ICollection<PaidInvoiceRelation> PaidInvoiceRelations { get; set; }
    }
}
