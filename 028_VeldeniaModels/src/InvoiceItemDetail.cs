/*
 * Represents one invoice line as a flat set of mostly nullable columns. These cover item identity
 * and description, quantity, rate, amount and two tax amounts, a parallel set of a-prefixed
 * amounts with reason codes, balances of a referenced invoice, and delivery and adjudication
 * status strings. The single navigation property reaches the parent general-info object. Clone
 * gives a shallow copy, so a caller can change the copy's scalar fields without touching the
 * original while both still share that parent object.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    public class InvoiceItemDetail
    {
        public double InvoiceID { get; set; }
        public Nullable<System.DateTime> ItemDate { get; set; }
        public string ItemCategory { get; set; }
        public string ItemType { get; set; }
        public string ItemID { get; set; }
        public string ItemDescription { get; set; }
        public string ItemPR { get; set; }
        public Nullable<int> ItemQty { get; set; }
        public Nullable<double> ItemRate { get; set; }
        public Nullable<double> ItemAmount { get; set; }
        public Nullable<double> GST { get; set; }
        public Nullable<double> PST { get; set; }
        public string ItemTaxID { get; set; }
        public Nullable<short> ItemVCForShow { get; set; }
        public Nullable<int> ItemOrder { get; set; }
        public string ItemServiceCode { get; set; }
        public string ItemMeasure { get; set; }
        public Nullable<double> ItemBaseUnit { get; set; }
        public string ItemOccupation { get; set; }
        public string ItemMake { get; set; }
        public string ItemModelNo { get; set; }
        public string ItemSerialNo { get; set; }
        public string ItemPreNo { get; set; }
        public string ItemProviderID { get; set; }
        public string ItemAttribute { get; set; }
        /// <summary>
        /// The a-prefixed amounts have the same types as ItemRate, ItemQty, ItemAmount, GST and
        /// PST, and sit next to three reason code strings; nothing in this class keeps the two sets
        /// in step.
        /// </summary>
        public Nullable<double> aItemRate { get; set; }
        public Nullable<int> aItemQty { get; set; }
        public Nullable<double> aItemAmount { get; set; }
        public Nullable<double> aGST { get; set; }
        public Nullable<double> aPST { get; set; }
        public string aAdjusterReasonCode { get; set; }
        public string aAdjusterReasonCodeDesc { get; set; }
        public string aAdjusterReasonOtherCodeDesc { get; set; }
        public Nullable<decimal> PMSGSKey { get; set; }
        public string ItemProviderHCAINo { get; set; }
        public string ItemProviderCode { get; set; }
        /// <summary>
        /// InvoiceID and RecordID are the only non-nullable columns, so a new instance starts with
        /// both at zero while every other column starts null.
        /// </summary>
        public decimal RecordID { get; set; }
        public Nullable<double> RefInvAmt { get; set; }
        public Nullable<double> RefInvPaidAmt { get; set; }
        public Nullable<double> RefOutstandingAmt { get; set; }
        public Nullable<double> OutstandingDays { get; set; }
        public Nullable<double> RefInvoiceID { get; set; }
        public Nullable<decimal> RefChargeID { get; set; }
        public string DeliveryLocationCode { get; set; }
        public string PaymentRequestId { get; set; }
        public string AdjudicationExplanationCodes { get; set; }
        public string DeliveryStatus { get; set; }
        public string AdjudicationStatus { get; set; }
        public string LineID { get; set; }
        public Nullable<decimal> BlockID { get; set; }
        public string ItemPR1 { get; set; }
        public string ItemPR2 { get; set; }
        public string ItemPR3 { get; set; }
        public Nullable<byte> WhichItemPRPrimary { get; set; }
        public Nullable<System.DateTime> FirstDateOfService { get; set; }
        public string ItemServiceCodeDescription { get; set; }
        public Nullable<double> ReportID { get; set; }

        public virtual InvoceGeneralInfo InvoceGeneralInfo { get; set; }


        /// <summary>
        /// MemberwiseClone copies each field as it stands. Value and nullable fields become
        /// independent, strings are shared but immutable, and InvoceGeneralInfo still refers to the
        /// same object, so edits made through the copy's parent appear on the original.
        /// </summary>
        public InvoiceItemDetail Clone()
        {
            // MemberwiseClone returns an object of this instance's runtime type, which is
            // InvoiceItemDetail or a subclass, so the as cast never yields null here.
            return this.MemberwiseClone() as InvoiceItemDetail;
        }
    }
}
