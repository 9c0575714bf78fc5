/*
 * Wraps one service inside a Form1 service group, with proposed values read-only and approved
 * minutes per visit and visits per week editable. Changing either one recomputes the approved
 * weekly minutes. That setter pushes the change up to the group, which refreshes its subtotal and
 * the form's monthly hours.
 */
using Hcai.Report.Model.Form1;
using Veldenia.Models.AbstractLayer;

namespace Hcai.Vm.Form1
{
    public class ServicePartVm : AbstractEntity
    {
        private readonly ServicePartInfoVm _owner;
        private readonly ServicePart _backend;
        private bool _isSelected;

        public ServicePartVm(ServicePartInfoVm owner, ServicePart backend)
        {
            _owner = owner;
            _backend = backend;
        }

        public string ACSItemID => _backend.ACSItemID;
        public string ServiceName => _backend.ServiceName;
        public int ProposedNumberOfMinutes => _backend.ProposedNumberOfMinutes;
        public int ProposedTimesPerWeek => _backend.ProposedTimesPerWeek;
        public int ProposedTotalMinutesPerWeek => _backend.ProposedTotalMinutesPerWeek;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public int ApprovedNumberOfMinutes
        {
            get => _backend.ApprovedNumberOfMinutes;
            set
            {
                _backend.ApprovedNumberOfMinutes = value;
                RaisePropertyChanged("ApprovedNumberOfMinutes");

                // Example: 30 minutes at 3 times a week stores 90 weekly minutes. The product is
                // computed as an int, so unless overflow checking is enabled, very large inputs
                // wrap around instead of throwing.
                ApprovedTotalMinutesPerWeek = ApprovedNumberOfMinutes * ApprovedTimesPerWeek;
            }
        }
        public int ApprovedTimesPerWeek
        {
            get => _backend.ApprovedTimesPerWeek;
            set
            {
                _backend.ApprovedTimesPerWeek = value;
                RaisePropertyChanged("ApprovedTimesPerWeek");

                ApprovedTotalMinutesPerWeek = ApprovedNumberOfMinutes * ApprovedTimesPerWeek;
            }
        }
        public int ApprovedTotalMinutesPerWeek
        {
            get => _backend.ApprovedTotalMinutesPerWeek;
            // This setter is private, so weekly minutes change only as the product of the two
            // inputs, and each change triggers the group's Recalculate.
            private set
            {
                _backend.ApprovedTotalMinutesPerWeek = value;
                RaisePropertyChanged("ApprovedTotalMinutesPerWeek");

                _owner.Recalculate();
            }
        }
    }
}
