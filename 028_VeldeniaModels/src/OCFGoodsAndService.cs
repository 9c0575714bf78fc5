/*
 * Holds one goods-or-service line item: the persisted columns are at the bottom, and the unmapped
 * properties above them compute totals and raise change events for bound views. Each Notify*
 * wrapper writes its underlying column. It then raises change events for itself and for every
 * figure that reads that column, so totals refresh when rate, quantity, GST or PST change. Amount,
 * AmountNoTax, TaxGstAmount and TaxPstAmount are computed from ItemRate, ItemQty, GST and PST on
 * each read and are never stored. Clone gives a shallow copy that shares all referenced objects
 * with the source.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class OCFGoodsAndService : AbstractEntity, ICloneable
    {

        [NotMapped]
        public double? Amount
        {
            get
            {
                // A null GST or PST is treated as zero only for choosing the branch.
                double gst = GST ?? 0;
                double pst = PST ?? 0;
                // If ItemRate or ItemQty is null, every branch returns null through lifted
                // nullable arithmetic.
                if (gst == 0 && pst == 0)
                {
                    // With both taxes zero or null, the amount is just rate times quantity; for
                    // example, 25 × 4 = 100.
                    return ItemRate * ItemQty; 
                }
                else if (gst == 0)
                {
                    // GST is zero here, so the PST percentage is added; for example, rate 50,
                    // quantity 2 and PST 8 give 100 × 8 / 100 + 100 = 108.
                    return (ItemRate * (double?)ItemQty * pst / 100) + (ItemRate * (double?)ItemQty);
                }
                else
                {
                    // Reached whenever GST is non-zero, and only the GST percentage is added; for
                    // example, rate 40, quantity 3 and GST 5 give 120 + 6 = 126.
                    return ItemRate * (double?)ItemQty + (ItemRate * (double?)ItemQty * gst / 100);
                }
            }
        }

        [NotMapped]
        public double? AmountNoTax
        {
            get
            {
                // Pre-tax subtotal; it is null when either operand is null.
                return ItemRate * (double?)ItemQty;
            }
        }

        [NotMapped]
        public double? TaxGstAmount
        {
            get
            {
                // Returns 0 rather than null when GST is null or zero; otherwise it returns the
                // GST share of rate × quantity, for example 120 × 5 / 100 = 6.
                return GST.GetValueOrDefault() != 0 ? ((ItemRate * ItemQty) * GST / 100) : 0;
            }
        }

        [NotMapped]
        public double? TaxPstAmount
        {
            get
            {
                // Same as the GST share but driven by PST: it is 0 when PST is null or zero.
                return PST.GetValueOrDefault() != 0 ? ((ItemRate * ItemQty) * PST / 100) : 0;
            }
        }

        /// <summary>
        /// Selection state exists only in memory and starts unselected for each instance.
        /// </summary>
        bool _isSelected = false;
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

        /// <summary>
        /// Bind to this rather than GST, because a direct write to GST raises no event and the
        /// total columns would not refresh.
        /// </summary>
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

        /// <summary>
        /// In-memory flag only; it is not persisted.
        /// </summary>
        bool _isRegistered = false;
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

        /// <summary>
        /// Minimum used only by NotifyItemMinString; starts at 0, which shows as "pr" for
        /// activities.
        /// </summary>
        int _notifyItemMin = 0;
        [NotMapped]
        public int NotifyItemMin
        {
            get { return _notifyItemMin; }
            set
            {
                _notifyItemMin = value;
                RaisePropertyChanged("NotifyItemMin");
                RaisePropertyChanged("NotifyItemMinString");
            }
        }

        [NotMapped]
        public string NotifyItemMinString
        {
            // Only the exact category "Activity" yields "pr" when the minimum is 0, or else the
            // minimum as text; any other category, including null, yields "gd".
            get { return ItemCategory == "Activity" ? NotifyItemMin == 0 ? "pr" : $"{NotifyItemMin}" : "gd"; }
        }

        [NotMapped]
        public string NotifyItemCategory
        {
            get { return ItemCategory; }
            set
            {
                ItemCategory = value;
                RaisePropertyChanged("NotifyItemCategory");
                // The minimum string depends on the category, so it must be re-raised here as well
                // as from NotifyItemMin.
                RaisePropertyChanged("NotifyItemMinString");
            }
        }

        [NotMapped]
        public string NotifyItemID
        {
            get { return ItemID; }
            set
            {
                ItemID = value;
                RaisePropertyChanged("NotifyItemID");
                // IsAllEmpty is derived from ItemID, so its binding is refreshed whenever the ID
                // changes through this wrapper.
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
        public int? NotifyItemQty
        {
            get { return ItemQty; }
            set
            {
                // Quantity feeds all four computed amounts, so all four are re-raised below.
                ItemQty = value;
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
                // Rate feeds all four computed amounts, so all four are re-raised below.
                ItemRate = value;
                RaisePropertyChanged("NotifyItemRate");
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
            // True when the item ID is null or empty; it reads through NotifyItemID, which returns
            // ItemID.
            get { return string.IsNullOrEmpty(NotifyItemID); }
        }

        /// <summary>
        /// The selected lookups only store the object and raise a change event; none of them copies
        /// anything into the item columns.
        /// </summary>
        ServiceCode _selectedServiceCode;
        [NotMapped]
        public ServiceCode SelectedServiceCode
        {
            get { return _selectedServiceCode; }
            set { _selectedServiceCode = value; RaisePropertyChanged("SelectedServiceCode"); }
        }

        IActivityOrProduct _selectedItem;
        [NotMapped]
        public IActivityOrProduct SelectedItem
        {
            get
            { return _selectedItem; }
            set { _selectedItem = value; RaisePropertyChanged("SelectedItem"); }
        }

        Tax _selectedTax;

        [NotMapped]
        public Tax SelectedTax
        {
            get { return _selectedTax; }
            set { _selectedTax = value; RaisePropertyChanged("SelectedTax"); }
        }

        /// <summary>
        /// MemberwiseClone copies fields one by one, so the copy shares SelectedItem, SelectedTax,
        /// SelectedServiceCode, OCF18 and OCF23 with the source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Persisted columns start here; the unmapped members above read and write them.
        /// </summary>
        public double? ReportID { get; set; }
        public int? ItemOrder { get; set; }
        public string ItemCategory { get; set; }
        public string ItemType { get; set; }
        public string ItemID { get; set; }
        public string ItemDescription { get; set; }
        public string ItemPR { get; set; }
        public int? ItemQty { get; set; }
        public double? ItemRate { get; set; }
        public double? ItemAmount { get; set; }
        public double? GST { get; set; }
        public double? PST { get; set; }
        public string ItemTaxID { get; set; }
        public string ItemServiceCode { get; set; }
        public string ItemMeasure { get; set; }
        public double? ItemBaseUnit { get; set; }
        public string ItemOccupation { get; set; }
        public string ItemProviderID { get; set; }
        public short ItemVCForShow { get; set; }
        public double? aItemRate { get; set; }
        public int? aItemQty { get; set; }
        public double? aItemAmount { get; set; }
        public double? aGST { get; set; }
        public double? aPST { get; set; }
        public string aAdjusterReasonCode { get; set; }
        public string aAdjusterReasonCodeDesc { get; set; }
        public string aAdjusterReasonOtherCodeDesc { get; set; }
        public string ItemAttribute { get; set; }
        public string ItemProviderHCAINo { get; set; }
        public decimal? EHC1BsID { get; set; }
        public double? EHC1Total { get; set; }
        public string EHC1Coverage { get; set; }
        public decimal? EHC2BsID { get; set; }
        public double? EHC2Total { get; set; }
        public string EHC2Coverage { get; set; }
        public string OHIPDiagCode { get; set; }
        public string OHIPRefDrNumber { get; set; }
        public byte? OHIPManualReview { get; set; }
        public decimal? BlockID { get; set; }
        public DateTime? BlockStartDate { get; set; }
        public DateTime? BlockEndDate { get; set; }
        public decimal? RefToBlockID { get; set; }
        public string blkItemProviderName { get; set; }
        public string blkItemType { get; set; }
        public short? blkItemRegulated { get; set; }
        public string blkItemNumber { get; set; }
        public string blkItemHourRate { get; set; }
        public byte? blkIsPP { get; set; }
        public int? BlockDuration { get; set; }
        public int eClaimsId { get; set; }
        public string ItemServiceCodeDescription { get; set; }

        /// <summary>
        /// Navigation properties to the parent form records.
        /// </summary>
        public virtual OCF18 OCF18 { get; set; }
        public virtual OCF23 OCF23 { get; set; }
    }
}
