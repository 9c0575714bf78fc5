/*
 * Wraps one MIG entry of an OCF-21C report, exposing its stored details read-only and its approved
 * amount as editable. Each amount change is written to the backend entry first, and then the
 * owning form recomputes all its subtotals from the backend lists.
 */
using System;
using Hcai.Vm.Common;
using Veldenia.Models.AbstractLayer;

namespace Hcai.Vm.Ocf21c
{
    public class MigDescriptionVm : AbstractEntity
    {
        private readonly EditOcf21cVm _owner;
        private bool _isSelected;

        public Hcai.Report.Model.Ocf21c.MigDescription Backend { get; }

        public MigDescriptionVm(EditOcf21cVm owner, Hcai.Report.Model.Ocf21c.MigDescription backend)
        {
            _owner = owner;

            Backend = backend;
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

        public DateTime FirstServiceDate => Backend.FirstServiceDate;
        public string Description => Backend.Description;
        public string Code => Backend.Code;
        public double ProposedAmount => Backend.ProposedAmount;
        public double ApprovedAmount
        {
            get => Backend.ApprovedAmount;
            set
            {
                Backend.ApprovedAmount = value;
                RaisePropertyChanged("ApprovedAmount");

                // The owner sums the backend amounts, so this call must come after the backend
                // write above.
                _owner.Recalculate();
            }
        }
    }
}
