/*
 * Wraps one service line of a report for editing, exposing its proposed values read-only and its
 * approved rate and quantity as editable properties that write straight to the wrapped backend
 * item. Changing either one recomputes the approved amount and then asks the owning form view
 * model to refresh its totals, so every edit flows from the line up to the form.
 */
using Hcai.Report.Model.Common;
using System;
using Veldenia.Models;
using Veldenia.Models.AbstractLayer;

namespace Hcai.Vm.Common
{
    public class ServiceDescriptionVm : AbstractEntity
    {
        /// <summary>
        /// The form view model told to recalculate after an approved amount changes; every line of
        /// that form shares it.
        /// </summary>
        private readonly EditOcfBaseVm _owner;
        private readonly ServiceDescription _backend;
        private bool _isSelected;

        public ServiceDescriptionVm(EditOcfBaseVm owner, ServiceDescription backend)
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

        public int ItemOrder => _backend.ItemOrder;
        public string Code => _backend.Code;
        public DateTime FirstServiceDate => _backend.FirstServiceDate;
        public string Pr => _backend.Pr;
        public string Description => _backend.Description;
        public string Measure => _backend.Measure;
        public double Units => _backend.Units;

        public double ProposedRate => _backend.ProposedRate;
        public int ProposedQty => _backend.ProposedQty;
        public string ProposedTax => _backend.ProposedTax;
        public double ProposedAmount => _backend.ProposedAmount;

        public double ApprovedRate
        {
            get => _backend.ApprovedRate;
            set
            {
                _backend.ApprovedRate = value;
                RaisePropertyChanged("ApprovedRate");

                SetApprovedAmount();
            }
        }
        public int ApprovedQty
        {
            get => _backend.ApprovedQty;
            set
            {
                _backend.ApprovedQty = value;
                RaisePropertyChanged("ApprovedQty");

                SetApprovedAmount();
            }
        }
        public string ApprovedTax => _backend.ApprovedTax;
        public double ApprovedAmount
        {
            get => _backend.ApprovedAmount;
            set
            {
                _backend.ApprovedAmount = value;
                RaisePropertyChanged("ApprovedAmount");
            }
        }

        /// <summary>
        /// The amount is stored before the owner recalculates because the owner's subtotals read
        /// each line's stored amount. Example: quantity 3 at rate 12.347 gives 37.041, which is
        /// stored as 37.04.
        /// </summary>
        private void SetApprovedAmount()
        {
            ApprovedAmount = (ApprovedQty * ApprovedRate).RoundTo(2);
            _owner.Recalculate();
        }
    }
}
