/*
 * Presents an OCF-18 report as an editable list of service lines with approved subtotals. Each
 * line view model calls Recalculate after its approved amount changes. That re-sums quantity and
 * amount across the wrapped lines and writes both subtotals into the backend report, while the
 * proposed subtotals are read straight from the backend. Only one line at a time can be marked
 * selected.
 */
using Hcai.Vm.Common;
using Hcai.Report.Model.Ocf18;
using System.Collections.ObjectModel;
using System.Linq;
using Veldenia.Models;

namespace Hcai.Vm
{
    public class EditOcf18Vm : EditOcfBaseVm
    {
        private ServiceDescriptionVm _selectedService;

        public ReportOcf18 Backend => BackendBase as ReportOcf18;
        public ObservableCollection<ServiceDescriptionVm> ServiceDescriptions { get; } = new ObservableCollection<ServiceDescriptionVm>();

        public EditOcf18Vm(ReportOcf18 backend)
            : base(backend)
        {
            foreach (var item in Backend.ServiceDescriptions)
            {
                ServiceDescriptions.Add(new ServiceDescriptionVm(this, item));
            }

            Calculate();
        }

        public ServiceDescriptionVm SelectedService
        {
            get => _selectedService;
            set
            {
                // Setting the same line again is ignored; otherwise the previous line is cleared
                // before the new one is flagged, so at most one line has IsSelected set.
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

        private void Calculate()
        {
            SubtotalApprovedQty = ServiceDescriptions.Sum((g) => g.ApprovedQty);
            // Sums over the view model lines, which read the backend amounts, then rounds; the
            // integer quantity needs no rounding.
            SubtotalApprovedAmount = ServiceDescriptions.Sum((g) => g.ApprovedAmount).RoundTo(2);
        }

        public override void Recalculate()
        {
            Calculate();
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
