/*
 * One charge line on a client case: stored columns plus unmapped properties for a bound editing
 * view. Each Notify-prefixed wrapper sets a stored column and raises change events, both for
 * itself and for the computed totals that depend on it (Amount, AmountNoTax, TaxGstAmount,
 * TaxPstAmount), so bound views re-read them. Amount builds a rounded total from rate, quantity
 * and a single tax percentage. When IsBlockPOS holds, setting Amount or NotifyItemQty works the
 * other way: it re-derives ItemRate so the pre-tax total stays fixed. IsBlockPOS depends on
 * SelectedServiceCode, which the view supplies. Clone gives a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;
using Veldenia.Models.Attributes;

namespace Veldenia.Models
{
    /// <summary>
    /// ICloneable is met through MemberwiseClone, so copies share every referenced object.
    /// </summary>
    public class ClientCaseCharge : AbstractEntity, ICloneable
    {
        /// <summary>
        /// BilledToStatus values: 0 while the charge is on no invoice, 1 once an invoice bills it.
        /// </summary>
        public enum ChargeStatus : short
        {
            Accepted = 0,
            Billed = 1
        }

        /// <summary>
        /// These are const fields, so their values are compiled into any calling code, and that
        /// code must be rebuilt when a value changes.
        /// </summary>
        public const string OhipCaseType = "OHIP";
        public const string OhipItemCategory = "Activity";
        public const string OhipItemType = "Treatment";
        public const string OhipItemMeasure = "pr";

        /// <summary>
        /// These backing fields hold view state only; they are not stored and start at their
        /// defaults on each load.
        /// </summary>
        private bool _isSelected;
        private bool _isTransfered;
        private bool _isRegistered;
        private bool _isProviderAvailable;
        private string _notifyItemProviderName;
        private int _notifyItemMin;
        private ServiceCode _selectedServiceCode;
        private IActivityOrProduct _selectedItem;
        private Tax _selectedTax;

        public ClientCaseCharge()
        {
            // The billable items collection starts empty, so items can be added to a new charge
            // without a null check.
            McedtBillableItems = new HashSet<McedtBillableItem>();
        }

        // ReSharper disable once InconsistentNaming
        public decimal ChargeID { get; set; }

        public string CaseID { get; set; }
        public Nullable<System.DateTime> ChargeDate { get; set; }
        public string ItemCategory { get; set; }
        public string ItemType { get; set; }
        public string ItemID { get; set; }
        public string ItemDescription { get; set; }
        public Nullable<int> ItemQty { get; set; }
        public Nullable<double> ItemRate { get; set; }
        public Nullable<double> GST { get; set; }
        public Nullable<double> PST { get; set; }
        public string ItemTaxID { get; set; }
        public string ItemServiceCode { get; set; }
        public string ItemMeasure { get; set; }
        public Nullable<double> ItemBaseUnit { get; set; }
        public string ItemOccupation { get; set; }
        public string ItemProviderID { get; set; }
        public string ItemAttribute { get; set; }
        public Nullable<double> InvoiceID { get; set; }
        public Nullable<double> ReportID { get; set; }
        public Nullable<short> BilledToStatus { get; set; }
        public string CaseType { get; set; }
        public string ItemProviderDisplay { get; set; }
        public Nullable<double> BookID { get; set; }
        public string ItemProviderCode { get; set; }
        public Nullable<decimal> ScheduleBookChargeID { get; set; }
        public string OHIPDiagCode { get; set; }
        public string OHIPRefDrNumber { get; set; }
        public Nullable<byte> OHIPManualReview { get; set; }
        public string OHIPStatus { get; set; }
        public string OHIPErrorMsg { get; set; }
        public Nullable<double> OHIPPaidAmt { get; set; }
        public Nullable<System.DateTime> OHIPFileDate { get; set; }
        public Nullable<int> OHIPaccountingNumber { get; set; }
        public Nullable<System.DateTime> OHIPAccountDate { get; set; }
        public string OHIPPaymentProgram { get; set; }
        public string OHIPPayee { get; set; }
        public string OHIPFileID { get; set; }
        public Nullable<decimal> BlockID { get; set; }
        public string OHIPServiceLocationIndicator { get; set; }
        public string OHIPMasterKey { get; set; }
        public string PmtExplCode { get; set; }
        public string PmtCode { get; set; }
        public Nullable<System.DateTime> LastModifiedDate { get; set; }
        public Nullable<System.DateTime> RecordCreationDate { get; set; }
        public string UserName { get; set; }
        public string ComputerName { get; set; }
        public string ItemProviderEHCCode { get; set; }
        public string ItemServiceCodeDescription { get; set; }
        public string ItemProviderWSIBCode { get; set; }
        public bool IsNewProgram { get; set; }
        public Nullable<System.DateTime> InPatientAdmissionDate { get; set; }
        public string ReferingLaboratoryLicenseNumber { get; set; }
        public Nullable<int> OhipEdtMailboxId { get; set; }
        public Nullable<int> OhipSpecialityCodeId { get; set; }

        /// <summary>
        /// ClientName reads through this navigation and its Client, so both must be loaded before
        /// that property is used.
        /// </summary>
        public virtual Client_Case Client_Case { get; set; }
        public virtual OhipEdtMailbox OhipEdtMailbox { get; set; }
        public virtual OhipSpecialityCode OhipSpecialityCode { get; set; }
        public virtual ICollection<McedtBillableItem> McedtBillableItems { get; set; }

        [NotMapped]
        public bool IsTransfered
        {
            get { return _isTransfered; }
            set
            {
                _isTransfered = value;
                // The event carries the property name as a literal string, so renaming the
                // property needs the string changed too.
                RaisePropertyChanged("IsTransfered");
            }
        }

        [NotMapped]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        [NotMapped]
        public bool IsBlockPOS
        {
            // This is true only with a non-empty category and a selected service code whose
            // POCCode is set. SelectedServiceCode is not stored, so a freshly loaded charge
            // reports false until the view assigns one.
            get { return !string.IsNullOrEmpty(ItemCategory) && SelectedServiceCode != null && SelectedServiceCode.POCCode; }
        }

        [NotMapped]
        [Sort("Client_Case.Client.first_name, Client_Case.Client.last_name")]
        public string ClientName
        {
            // Throws NullReferenceException when Client_Case or its Client is null.
            get { return Client_Case.Client.ClientName; }
        }

        [NotMapped]
        public double? Amount
        {
            get
            {
                // A missing tax percentage counts as 0.
                var gst = GST ?? 0;
                var pst = PST ?? 0;
                var amount = (double?)0;
                // At most one tax is applied: a nonzero GST wins and PST is then ignored. For
                // example, rate 50, quantity 2, GST 13 and PST 8 give 100 + 13 = 113; with GST 0
                // the same line gives 100 + 8 = 108.
                if (gst == 0 && pst == 0)
                {
                    // A null rate or quantity makes the product null, and the rounding below turns
                    // that into 0.
                    amount = ItemRate * ItemQty;
                }
                else
                {
                    double? gstAmt;
                    if (gst == 0)
                    {
                        gstAmt = ItemRate * ItemQty * pst / 100;
                        amount = gstAmt + ItemRate * ItemQty;
                    }
                    else
                    {
                        gstAmt = ItemRate * ItemQty * gst / 100;
                        amount = gstAmt + ItemRate * ItemQty;
                    }
                }
                // The value is rounded as a decimal to two places, away from zero, so 10.125
                // becomes 10.13.
                amount = (double?)Math.Round((decimal)amount.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
                return amount;
            }
            set
            {
                // For charges that are not block POS, an assigned total is discarded and the
                // getter keeps computing from rate and quantity.
                if (!IsBlockPOS)
                {
                    return;
                }
                // The value is divided by quantity only, with no tax removed, so it becomes the
                // pre-tax total. For example, 100 at quantity 3 gives a rate of 33.333333, and
                // AmountNoTax reads back 100.00.
                var amount = value;
                // A null quantity is treated as 1. A null value makes the division null and .Value
                // throws; a quantity of 0 keeps the rate, as no rate gives the total.
                var qty = (ItemQty.HasValue ? ItemQty.Value : 1);
                if (qty != 0)
                {
                    ItemRate = (double?)Math.Round((decimal)(amount / qty).Value, 6, MidpointRounding.AwayFromZero);
                }
                // These events make bound views re-read the new rate and the values derived from
                // it.
                RaisePropertyChanged("NotifyItemRate");
                RaisePropertyChanged("AmountNoTax");
                RaisePropertyChanged("TaxGstAmount");
                RaisePropertyChanged("TaxPstAmount");
            }
        }

        [NotMapped]
        public double? AmountNoTax
        {
            get
            {
                // A null rate or quantity gives null, which rounds to 0.
                var amount = ItemRate * (double?)ItemQty;
                amount = (double?)Math.Round((decimal)amount.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
                return amount;
            }
        }

        [NotMapped]
        public double? TaxGstAmount
        {
            get
            {
                var gst = GST ?? 0;
                if (gst == 0)
                {
                    return 0;
                }
                // The tax is taken on the already rounded pre-tax amount: 100.00 at GST 13 gives
                // 13.00.
                var amount = (double?)Math.Round((decimal)(AmountNoTax.GetValueOrDefault() * gst / 100), 2, MidpointRounding.AwayFromZero);
                return amount;
            }
        }

        [NotMapped]
        public double? TaxPstAmount
        {
            get
            {
                var pst = PST ?? 0;
                // A null or zero PST returns 0 directly, so no tax amount is shown.
                if (pst == 0)
                {
                    return 0;
                }
                var amount = (double?)Math.Round((decimal)(AmountNoTax.GetValueOrDefault() * pst / 100), 2, MidpointRounding.AwayFromZero);
                return amount;
            }
        }

        [NotMapped]
        public string PaymentProgram
        {
            get
            {
                // The payee is appended even when it is null, which gives a value such as "X-".
                return OHIPPaymentProgram == null ? string.Empty : OHIPPaymentProgram + "-" + OHIPPayee;
            }
        }

        [NotMapped]
        public bool IsRegistered
        {
            get { return _isRegistered; }
            set
            {
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }

        [NotMapped]
        public bool IsProviderAvailable
        {
            get { return _isProviderAvailable; }
            set
            {
                _isProviderAvailable = value;
                RaisePropertyChanged("IsProviderAvailable");
            }
        }

        [NotMapped]
        public string NotifyItemProviderId
        {
            // The id and code are joined with "||"; null parts become empty text, so two nulls
            // give "||".
            get { return ItemProviderID + "||" + ItemProviderCode; }
            set
            {
                // A null or empty value clears only ItemProviderID; ItemProviderCode keeps its old
                // value.
                if (string.IsNullOrEmpty(value))
                {
                    ItemProviderID = value;
                }
                else
                {
                    // Empty pieces are dropped, so "A||B" sets the id A and code B. "A" alone sets
                    // only the id and leaves the code unchanged, and "||B" puts B into the id.
                    var idAndCode = value.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                    ItemProviderID = idAndCode[0];
                    if (idAndCode.Length == 2)
                    {
                        ItemProviderCode = idAndCode[1];
                    }
                }
                RaisePropertyChanged("NotifyItemProviderId");
            }
        }

        [NotMapped]
        public string NotifyItemProviderDisplay
        {
            get { return ItemProviderDisplay; }
            set
            {
                ItemProviderDisplay = value;
                RaisePropertyChanged("NotifyItemProviderDisplay");
            }
        }

        [NotMapped]
        public string NotifyItemProviderName
        {
            get { return _notifyItemProviderName; }
            set
            {
                _notifyItemProviderName = value;
                RaisePropertyChanged("NotifyItemProviderName");
            }
        }

        [NotMapped]
        public Nullable<System.DateTime> NotifyChargeDate
        {
            get { return ChargeDate; }
            set
            {
                ChargeDate = value;
                RaisePropertyChanged("NotifyChargeDate");
            }
        }

        [NotMapped]
        public int NotifyItemMin
        {
            get { return _notifyItemMin; }
            set
            {
                _notifyItemMin = value;
                RaisePropertyChanged("NotifyItemMin");
                // NotifyItemMinString is derived from the minutes, so its listeners are told as
                // well.
                RaisePropertyChanged("NotifyItemMinString");
            }
        }

        [NotMapped]
        public string NotifyItemMinString
        {
            get
            {
                // Any category other than exactly "Activity" shows "gd". An Activity shows its
                // minutes, such as "30", or "pr" when the minutes are 0.
                if (ItemCategory != "Activity")
                {
                    return "gd";
                }
                return NotifyItemMin != 0 ? $"{NotifyItemMin}" : "pr";
            }
        }

        [NotMapped]
        public string NotifyItemCategory
        {
            get { return ItemCategory; }
            set
            {
                ItemCategory = value;
                RaisePropertyChanged("NotifyItemCategory");
                // The category feeds both IsBlockPOS and NotifyItemMinString, so both are
                // re-announced.
                RaisePropertyChanged("IsBlockPOS");
                RaisePropertyChanged("NotifyItemMinString");
            }
        }

        [NotMapped]
        public bool IsActivity
        {
            // Every category except exactly "Product", including null, counts as an activity.
            get { return ItemCategory != "Product"; }
        }

        [NotMapped]
        public string NotifyItemID
        {
            get { return ItemID; }
            set
            {
                ItemID = value;
                RaisePropertyChanged("NotifyItemID");
                // IsAllEmpty is computed from ItemID, so it is re-announced here.
                RaisePropertyChanged("IsAllEmpty");
            }
        }

        [NotMapped]
        public string NotifyItemDescription
        {
            get { return ItemDescription; }
            set
            {
                ItemDescription = value;
                RaisePropertyChanged("NotifyItemDescription");
            }
        }

        [NotMapped]
        public string NotifyOHIPDiagCode
        {
            get { return OHIPDiagCode; }
            set
            {
                OHIPDiagCode = value;
                RaisePropertyChanged("NotifyOHIPDiagCode");
            }
        }

        [NotMapped]
        public int? NotifyItemQty
        {
            get { return ItemQty; }
            set
            {
                // Only block POS charges keep their pre-tax total when the quantity changes.
                if (IsBlockPOS)
                {
                    // Read AmountNoTax before ItemQty changes so the total stays fixed while the rate
                    // is re-derived for the new quantity. This path rounds to even, unlike the
                    // Amount setter.
                    var amount = AmountNoTax;
                    // A null quantity counts as 1; a quantity of 0 keeps the rate, as no rate gives
                    // the total.
                    var qty = (value.HasValue ? value.Value : 1);
                    if (qty != 0)
                    {
                        ItemRate = (double?)Math.Round((decimal)(amount / qty).Value, 6, MidpointRounding.ToEven);
                    }
                    ItemQty = value;
                    RaisePropertyChanged("NotifyItemRate");
                }
                else
                {
                    // On this path the rate stays as it was, so the total moves with the quantity:
                    // rate 40 at a new quantity of 3 gives 120.
                    ItemQty = value;
                }
                RaisePropertyChanged("NotifyItemQty");
                RaisePropertyChanged("Amount");
                RaisePropertyChanged("AmountNoTax");
                RaisePropertyChanged("TaxGstAmount");
                RaisePropertyChanged("TaxPstAmount");
            }
        }

        [NotMapped]
        public double? NotifyItemRate
        {
            get { return ItemRate; }
            set
            {
                ItemRate = value;
                // A rate change alters every total, so each dependent property is re-announced.
                RaisePropertyChanged("NotifyItemRate");
                RaisePropertyChanged("Amount");
                RaisePropertyChanged("AmountNoTax");
                RaisePropertyChanged("TaxGstAmount");
                RaisePropertyChanged("TaxPstAmount");
            }
        }

        [NotMapped]
        public double? NotifyGst
        {
            get { return GST; }
            set
            {
                GST = value;
                RaisePropertyChanged("NotifyGst");
                RaisePropertyChanged("Amount");
                RaisePropertyChanged("AmountNoTax");
                RaisePropertyChanged("TaxGstAmount");
                RaisePropertyChanged("TaxPstAmount");
            }
        }

        [NotMapped]
        public double? NotifyPst
        {
            get { return PST; }
            set
            {
                PST = value;
                RaisePropertyChanged("NotifyPst");
                RaisePropertyChanged("Amount");
                RaisePropertyChanged("AmountNoTax");
                RaisePropertyChanged("TaxGstAmount");
                RaisePropertyChanged("TaxPstAmount");
            }
        }

        [NotMapped]
        public string NotifyItemServiceCode
        {
            get { return ItemServiceCode; }
            set
            {
                ItemServiceCode = value;
                RaisePropertyChanged("NotifyItemServiceCode");
            }
        }

        [NotMapped]
        public string NotifyItemTaxId
        {
            get { return ItemTaxID; }
            set
            {
                ItemTaxID = value;
                RaisePropertyChanged("NotifyItemTaxId");
            }
        }

        [NotMapped]
        public bool IsAllEmpty
        {
            // True when ItemID is null or empty.
            get { return string.IsNullOrEmpty(NotifyItemID); }
        }

        [NotMapped]
        public ServiceCode SelectedServiceCode
        {
            get { return _selectedServiceCode; }
            set
            {
                _selectedServiceCode = value;
                RaisePropertyChanged("SelectedServiceCode");
                // IsBlockPOS reads the selected service code, so it is re-announced with it.
                RaisePropertyChanged("IsBlockPOS");
            }
        }

        [NotMapped]
        public IActivityOrProduct SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        [NotMapped]
        public Tax SelectedTax
        {
            get { return _selectedTax; }
            set
            {
                _selectedTax = value;
                RaisePropertyChanged("SelectedTax");
            }
        }

        [NotMapped]
        public string ErrorMessage { get; set; }

        [NotMapped]
        public bool Enable4Submit { get; set; }

        public object Clone()
        {
            // MemberwiseClone copies field values only: the copy shares Client_Case,
            // McedtBillableItems and the selected objects with the original.
            return MemberwiseClone();
        }
    }
}
