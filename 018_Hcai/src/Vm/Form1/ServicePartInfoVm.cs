/*
 * Wraps one Form1 service group and its per-service minute approvals. Each service view model
 * calls Recalculate after its weekly minutes change. That re-sums the group's approved weekly
 * minutes into the backend and then has the owning form recompute monthly hours for all parts.
 * Selection among the group's services is single, as on the other lists.
 */
using Hcai.Report.Model.Form1;
using System.Collections.ObjectModel;
using System.Linq;
using Veldenia.Models;
using Veldenia.Models.AbstractLayer;

namespace Hcai.Vm.Form1
{
    public class ServicePartInfoVm : AbstractEntity
    {
        private readonly EditForm1Vm _owner;
        private readonly ServicePartInfo _backend;
        private ServicePartVm _selectedServicePart;

        public ObservableCollection<ServicePartVm> ServiceParts { get; set; } = new ObservableCollection<ServicePartVm>();

        public ServicePartInfoVm(EditForm1Vm owner, ServicePartInfo backend)
        {
            _owner = owner;
            _backend = backend;

            // While the form is being constructed, Parts is still empty, so the owner
            // recalculation triggered here finds nothing to update until the form's own full pass
            // runs.
            foreach (var item in _backend.ServiceParts)
            {
                ServiceParts.Add(new ServicePartVm(this, item));
            }

            Calculate();
        }

        private void Calculate()
        {
            // Example: services with 90 and 60 approved weekly minutes give a subtotal of 150; a
            // group with no services gives 0.
            SubtotalApproved = ServiceParts.Any() ? ServiceParts.Sum((s) => s.ApprovedTotalMinutesPerWeek) : 0;
            _owner.Recalculate();
        }

        public void Recalculate()
        {
            Calculate();
            _owner.Recalculate();
        }

        public int PartNumber => _backend.PartNumber;
        public string PartInfo => _backend.PartInfo;

        public ServicePartVm SelectedServicePart
        {
            get => _selectedServicePart;
            set
            {
                if (_selectedServicePart == value)
                    return;

                if (_selectedServicePart != null)
                    _selectedServicePart.IsSelected = false;

                _selectedServicePart = value;
                RaisePropertyChanged("SelectedServicePart");

                if (_selectedServicePart != null)
                    _selectedServicePart.IsSelected = true;
            }
        }

        public int SubtotalProposed => _backend.SubtotalProposed;
        public int SubtotalApproved
        {
            get => _backend.SubtotalApproved;
            private set
            {
                _backend.SubtotalApproved = value;
                RaisePropertyChanged("SubtotalApproved");
            }
        }
    }
}
