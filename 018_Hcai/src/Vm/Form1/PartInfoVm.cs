/*
 * Wraps one Form1 part for editing: approved monthly hours and hourly rate are written to the
 * backend part, and each change recomputes the part's monthly care benefit. The benefit step then
 * re-sums the benefit of every part on the owning form into its approved total, so the total stays
 * current after any single edit.
 */
using Hcai.Report.Model.Form1;
using System.Linq;
using Veldenia.Models;
using Veldenia.Models.AbstractLayer;

namespace Hcai.Vm.Form1
{
    public class PartInfoVm : AbstractEntity
    {
        private readonly EditForm1Vm _owner;
        private readonly PartInfo _backend;
        private bool _isSelected;

        public PartInfoVm(EditForm1Vm owner, PartInfo backend)
        {
            _owner = owner;
            _backend = backend;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public string PartName => _backend.PartName;

        public double ProposedTotalMonthHours => _backend.ProposedTotalMonthHours;
        public double ProposedHourlyRate => _backend.ProposedHourlyRate;
        public double ProposedMonthlyCareBenefit => _backend.ProposedMonthlyCareBenefit;

        public double ApprovedTotalMonthHours
        {
            get => _backend.ApprovedTotalMonthHours;
            set
            {
                _backend.ApprovedTotalMonthHours = value;
                RaisePropertyChanged("ApprovedTotalMonthHours");

                // EditForm1Vm.Calculate sets the hours on every part, so each pass rebuilds the
                // benefits and the total from fresh hours.
                SetCareBenefit();
            }
        }
        public double ApprovedHourlyRate
        {
            get => _backend.ApprovedHourlyRate;
            set
            {
                _backend.ApprovedHourlyRate = value;
                RaisePropertyChanged("ApprovedHourlyRate");

                SetCareBenefit();
            }
        }
        public double ApprovedMonthlyCareBenefit
        {
            get => _backend.ApprovedMonthlyCareBenefit;
            set
            {
                _backend.ApprovedMonthlyCareBenefit = value;
                RaisePropertyChanged("ApprovedMonthlyCareBenefit");
            }
        }

        private void SetCareBenefit()
        {
            // Example: 6.45 hours at 20.00 an hour gives 129.00. The owner's total is summed
            // across all parts, including this one with its new benefit.
            ApprovedMonthlyCareBenefit = (ApprovedTotalMonthHours * ApprovedHourlyRate).RoundTo(2);
            _owner.TotalApprovedMonthlyCareBenefit = _owner.Parts.Sum((p) => p.ApprovedMonthlyCareBenefit).RoundTo(2);
        }
    }
}
