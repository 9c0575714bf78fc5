/*
 * Presents an OCF-21B report as an editable list of service lines, with approved quantity and
 * amount subtotals stored in the backend report. Lines call Recalculate when their approved amount
 * changes, and only one line at a time can be marked selected.
 */
using Hcai.Report.Model.Ocf21b;
using Hcai.Vm.Common;
using System.Collections.ObjectModel;
using System.Linq;
using Veldenia.Models;

namespace Hcai.Vm
{
    public class EditOcf21bVm : EditOcfBaseVm
    {
        private ServiceDescriptionVm _selectedService;

        public ReportOcf21b Backend => BackendBase as ReportOcf21b;
        /// <summary>
        /// Filled once in the constructor from the backend lines; the subtotals below do not read
        /// this collection.
        /// </summary>
        public ObservableCollection<ServiceDescriptionVm> ServiceDescriptions { get; set; } = new ObservableCollection<ServiceDescriptionVm>();

        public EditOcf21bVm(ReportOcf21b backend)
            : base(backend)
        {
            foreach (var item in Backend.ServiceDescriptions)
            {
                ServiceDescriptions.Add(new ServiceDescriptionVm(this, item));
            }

            Calculate();
        }

        private void Calculate()
        {
            // Sums the backend items directly rather than the wrappers, and an empty list gives 0.
            // Unlike OCF-18, the amount is not rounded here, so it keeps whatever precision the
            // stored line amounts have.
            SubtotalApprovedQty = Backend.ServiceDescriptions.Any() ? Backend.ServiceDescriptions.Sum((s) => s.ApprovedQty) : 0;
            SubtotalApprovedAmount = Backend.ServiceDescriptions.Any() ? Backend.ServiceDescriptions.Sum((s) => s.ApprovedAmount) : 0;
        }

        public override void Recalculate()
        {
            Calculate();
        }

        public ServiceDescriptionVm SelectedService
        {
            get => _selectedService;
            set
            {
                // Assigning the same line again does nothing; otherwise the old line is unflagged
                // before the new one is flagged.
                if (_selectedService == value)
                    return;

                if (_selectedService != null)
                    _selectedService.IsSelected = false;

                _selectedService = value;
                RaisePropertyChanged("SelectedService");

                if (_selectedService != null)
                    _selectedService.IsSelected = true;
            }
        }

        public int SubtotalProposedQty => Backend.SubtotalProposedQty;
        public double SubtotalProposedAmount => Backend.SubtotalProposedAmount;
        public int SubtotalApprovedQty
        {
            get => Backend.SubtotalApprovedQty;
            private set
            {
                Backend.SubtotalApprovedQty = value;
                RaisePropertyChanged("SubtotalApprovedQty");
            }
        }
        public double SubtotalApprovedAmount
        {
            get => Backend.SubtotalApprovedAmount;
            private set
            {
                Backend.SubtotalApprovedAmount = value;
                RaisePropertyChanged("SubtotalApprovedAmount");
            }
        }
    }
}
