/*
 * Wraps one invoice record as a row for a WPF grid. It exposes read-only, formatted projections of
 * the backend item and raises change notifications for the two settable flags. Setting IsSelected
 * stores the value and notifies first. It then recomputes the parent view model's
 * selection-dependent action flags and its tri-state select-all value by scanning every row in the
 * parent's Invoices collection. Display properties read the backend on every get, so they raise no
 * notifications of their own.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Pelterel.HcaiPms.Client.Enums;
using Hcai.Annotations;
using Hcai.ViewModels.HcaiInvoices;

namespace Hcai.Models
{
    /// <summary>
    /// model for each graphic row in the invoices
    /// </summary>
    public class HcaiTableLineVm : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Parent view model shared by all rows; IsSelected reads its Invoices collection and
        /// writes its flags.
        /// </summary>
        private readonly HcaiInvoicesViewModel _vm;
        /// <summary>
        /// Source record behind every display property below.
        /// </summary>
        private readonly HcaiTableLineItem _backend;

        private bool _isSelected;
        private bool _statusChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public HcaiTableLineItem Backend => this._backend;
        public HcaiTableLineVm(HcaiInvoicesViewModel vm,HcaiTableLineItem backend)
        {
            this._vm = vm;
            this._backend = backend;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Returning on an unchanged value skips both the notification and the full rescan
                // of Invoices.
                if (_isSelected == value)
                    return;
                _isSelected = value;
                NotifyPropertyChanged();
                // The new value is already stored, so this row is counted with its current state.
                var rowCount = this._vm.Invoices.Count();
                var selectedCount = this._vm.Invoices.Count(d => d.IsSelected);

                this._vm.IsSelectedInvoice = selectedCount > 0;

                // Unlike the All-based flags below, this needs only one selected row that is not
                // locked.
                this._vm.IsSelectedSyncInvoice = this._vm.Invoices.Any(d => d.IsSelected && !d.LockStatus);

                // Each flag is guarded by selectedCount > 0 because All() returns true on an empty
                // selection, which would enable actions with nothing selected.
                this._vm.IsSearchActiveAdjusts = selectedCount > 0 && this._vm.Invoices.Where(d => d.IsSelected).All(d => !d.Archived && d.Status.GetQueue() == HcaiQueue.InvoicesToSubmit);
                this._vm.IsSearchInActiveAdjusts = selectedCount > 0 && this._vm.Invoices.Where(d => d.IsSelected).All(d => d.Archived && d.Status.GetQueue() == HcaiQueue.InvoicesToSubmit);

                this._vm.IsSearchOnlyReady2Submit = selectedCount > 0 && this._vm.Invoices.Where(d => d.IsSelected).All(d => (d.Archived == false && d.Status.GetQueue() == HcaiQueue.InvoicesToSend));
                this._vm.IsSearchSyncReady = selectedCount > 0 && this._vm.Invoices.Where(d => d.IsSelected).All(d => (d.Archived == false && (d.Status.GetQueue() == HcaiQueue.PendingInvoices || d.Status.GetQueue() == HcaiQueue.InvoicesToSubmit)));
                this._vm.IsSearchOverwriteReplyReady = selectedCount > 0 && this._vm.Invoices.Where(d => d.IsSelected).All(d => d.Archived == false && d.Status.GetQueue() == HcaiQueue.InvoicesToSubmit);

                // Select-all is tri-state: false with no rows or none selected, true when every
                // row is selected, and null for a partial selection. For example, 10 rows with 3
                // selected gives null.
                if (rowCount <= 0)
                {
                    this._vm.IsSelectedAll = false;
                    return;
                }
                if (selectedCount == 0)
                {
                    this._vm.IsSelectedAll = false;
                    return;
                }
                if (rowCount == selectedCount)
                {
                    this._vm.IsSelectedAll = true;
                    return;
                }
                this._vm.IsSelectedAll = null;
            }
        }

        public bool StatusChanged
        {
            get => this._statusChanged;
            set
            {
                // Unlike IsSelected, this notifies even when the value is unchanged.
                this._statusChanged = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Falls back to StatusDate when the record date is null.
        /// </summary>
        public DateTime RecordDate => this._backend.RecordDate ?? this._backend.StatusDate;

        public DateTime Date => this._backend.StatusDate;

        public DateTime DocumentDate => this._backend.DocumentDate;

        public long OcfId => this._backend.OCFID;

        public string OcfType => this._backend.OCFType;

        public string OcfTypeList => this._backend.OCFType.ToUpper();

        /// <summary>
        /// The match is case-sensitive on the raw OCFType, unlike OcfTypeList. OCF21B and OCF21C
        /// pad OCFID to seven digits, so 4521 becomes "0004521". Other types give an empty string.
        /// </summary>
        public string Reference => this._backend.OCFType switch
        {
            "OCF18" => this.PlanNo,
            "OCF23" => this.PlanNo,
            "OCF21B" => $"{this._backend.OCFID:D7}",
            "OCF21C" => $"{this._backend.OCFID:D7}",
            _ => "",
        };           
        

        public HcaiStatus Status => (HcaiStatus)this._backend.OCFStatus;

        /// <summary>
        /// Values below 0 or above 15 show as the raw number, e.g. 22 shows as "22", instead of a
        /// status name.
        /// </summary>
        public string OcfStatus => this._backend.OCFStatus < 0 || this._backend.OCFStatus > 15 ? $"{this._backend.OCFStatus}" : HcaiStatusHelper.ToName((HcaiStatus)this._backend.OCFStatus);

        public bool Archived => this._backend.Archived;

        /// <summary>
        /// Archived rows render grey, others black.
        /// </summary>
        public SolidColorBrush ColorBrush => !this.Archived ? Brushes.Black : Brushes.Gray;

        public double ClientId => this._backend.client_id;

        /// <summary>
        /// Keeps the text before the first underscore, so "A12_3" becomes "A12".
        /// StringSplitOptions.None keeps a leading empty piece, so "_x" becomes "".
        /// </summary>
        public string CaseId => !this._backend.CaseID.Contains("_") ? this._backend.CaseID : this._backend.CaseID.Split(new string[]
        {
            "_"
        }, StringSplitOptions.None)[0];

        /// <summary>
        /// Formats as "last, first"; interpolation turns a null part into an empty string.
        /// </summary>
        public string PatientName => $"{this._backend.last_name}" + ", " + $"{this._backend.first_name}";

        public string PatientNameWithCaseId => this._backend.last_name + " " + this._backend.first_name + " (" + this.CaseId + ")";


        public string InsurerName => this._backend.MVAInsName;

        public string AdjusterName => this._backend.MVAALastName + " " + this._backend.MVAAFirstName;

        public double Total => this._backend.Total;

        public string InvoiceVersion => this._backend.InvoiceVersion;

        /// <summary>
        /// Only statuses 13 and 14 show the backend ATotal; every other status shows 0.0.
        /// </summary>
        public double ATotal => this._backend.OCFStatus != 14 && this._backend.OCFStatus != 13 ? 0.0 : this._backend.ATotal;

        /// <summary>
        /// A null or non-positive plan number gives an empty string, which also blanks Reference
        /// for OCF18 and OCF23.
        /// </summary>
        public string PlanNo => !this._backend.PlanNo.HasValue || this._backend.PlanNo.Value <= 0 ? string.Empty : this._backend.PlanNo.Value.ToString();

        /// <summary>
        /// A null day count shows as 0.
        /// </summary>
        public int Delay => this._backend.NumberOfDays ?? 0;

        public bool IsYellow => this._backend.IsYellow;

        public string CategoryName => this._backend.CategoryName;

        /// <summary>
        /// A null sent date gives an empty string instead of a formatted date.
        /// </summary>
        public string MinSentDate => this._backend.MinSentDate?.ToString("MM/dd/yyyy") ?? string.Empty;

        public string HcaiNumber => this._backend.HCAINumber;

        public bool LockStatus => this._backend.LockStatus;

        public string Ehc1CompanyName => this._backend.EHC1CompanyName;

        public string Ehc2CompanyName => this._backend.EHC2CompanyName;

        /// <summary>
        /// FORM1 is matched case-insensitively through ToUpper and gets a blank cell; other types
        /// show Yes or No.
        /// </summary>
        public string Ehc => this._backend.OCFType.ToUpper() == "FORM1" ? string.Empty : (!this._backend.IsEhc ? "No" : "Yes");

        public HcaiStatus TpStatus => (HcaiStatus)this._backend.TpOcfStatus;

        public string TpName => this._backend.TpName;

        public string TpOcfStatus
        {
            // Unlike OcfStatus, zero and out-of-range values give an empty string, not the raw
            // number.
            get => this._backend.TpOcfStatus <= 0 || this._backend.TpOcfStatus > 15 ? string.Empty : HcaiStatusHelper.ToName((HcaiStatus)this._backend.TpOcfStatus);
        }

        public string ErrorMsg => this._backend.ErrorMsg;
    }

}
