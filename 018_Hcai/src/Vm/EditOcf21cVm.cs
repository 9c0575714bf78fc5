/*
 * Presents an OCF-21C report as two editable lists, MIG entries and service lines, each with its
 * own approved subtotals in the backend report. Items of both kinds call Recalculate after an
 * approved amount changes, and it recomputes all three subtotals at once, so an edit in either
 * list refreshes all of them. Each list keeps its own single selection, independent of the other.
 * Proposed subtotals come straight from the backend and are never recomputed.
 */
using Hcai.Report.Model.Ocf21c;
using Hcai.Vm.Common;
using Hcai.Vm.Ocf21c;
using System.Collections.ObjectModel;
using System.Linq;
using Veldenia.Models;

namespace Hcai.Vm
{
    public class EditOcf21cVm : EditOcfBaseVm
    {
        private ServiceDescriptionVm _selectedService;
        private MigDescriptionVm _selectedMigDescription;

        public ReportOcf21c Backend => BackendBase as ReportOcf21c;
        public ObservableCollection<MigDescriptionVm> Migs { get; set; } = new ObservableCollection<MigDescriptionVm>();
        public ObservableCollection<ServiceDescriptionVm> ServiceDescriptions { get; set; } = new ObservableCollection<ServiceDescriptionVm>();

        public EditOcf21cVm(ReportOcf21c backend)
            : base(backend)
        {
            // The item wrappers are built before Calculate, so the subtotals are set once the view
            // model is complete; the sums themselves read the backend lists.
            foreach (var item in Backend.Migs)
            {
                Migs.Add(new MigDescriptionVm(this, item));
            }

            foreach (var item in Backend.ServiceDescriptions)
            {
                ServiceDescriptions.Add(new ServiceDescriptionVm(this, item));
            }

            Calculate();
        }

        private void Calculate()
        {
            // Sums the backend amounts without rounding, and an empty list gives 0. Example: MIG
            // amounts of 100.5 and 49.5 give 150.
            SubtotalMigApprovedAmount = Backend.Migs.Any() ? Backend.Migs.Sum((s) => s.ApprovedAmount) : 0;

            // Quantity and amount are summed over the same backend service lines, so they always
            // describe the same set of items.
            SubtotalServicesApprovedQty = Backend.ServiceDescriptions.Any() ? Backend.ServiceDescriptions.Sum((s) => s.ApprovedQty) : 0;
            SubtotalServicesApprovedAmount = Backend.ServiceDescriptions.Any() ? Backend.ServiceDescriptions.Sum((s) => s.ApprovedAmount) : 0;
        }

        public override void Recalculate()
        {
            Calculate();
        }

        public double SubtotalMigProposedAmount => Backend.SubtotalMigProposedAmount;
        public double SubtotalMigApprovedAmount
        {
            get => Backend.SubtotalMigApprovedAmount;
            // This setter is private, so only Calculate changes the stored subtotal; the UI sees
            // the change through the property-changed event.
            private set
            {
                Backend.SubtotalMigApprovedAmount = value;
                RaisePropertyChanged("SubtotalMigApprovedAmount");
            }
        }

        public MigDescriptionVm SelectedMigDescription
        {
            get => _selectedMigDescription;
            set
            {
                // Selecting a MIG entry does not touch SelectedService; the two selections are
                // tracked separately.
                if (_selectedMigDescription == value)
                    return;

                if (_selectedMigDescription != null)
                    _selectedMigDescription.IsSelected = false;

                _selectedMigDescription = value;
                RaisePropertyChanged("SelectedMigDescription");

                if (_selectedMigDescription != null)
                    _selectedMigDescription.IsSelected = true;
            }
        }

        public ServiceDescriptionVm SelectedService
        {
            get => _selectedService;
            set
            {
                // Same pattern as the MIG selection: ignore a repeat, unflag the old item, store
                // and announce the new one, then flag it.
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

        public int SubtotalServicesProposedQty => Backend.SubtotalServicesProposedQty;
        public double SubtotalServicesProposedAmount => Backend.SubtotalServicesProposedAmount;
        public int SubtotalServicesApprovedQty
        {
            get => Backend.SubtotalServicesApprovedQty;
            private set
            {
                Backend.SubtotalServicesApprovedQty = value;
                RaisePropertyChanged("SubtotalServicesApprovedQty");
            }
        }
        public double SubtotalServicesApprovedAmount
        {
            get => Backend.SubtotalServicesApprovedAmount;
            private set
            {
                Backend.SubtotalServicesApprovedAmount = value;
                RaisePropertyChanged("SubtotalServicesApprovedAmount");
            }
        }
    }
}
