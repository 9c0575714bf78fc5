/*
 * Models the OCF-18 plan report: a list of ServiceDescription lines plus proposed and approved
 * subtotals and MOH, other and tax totals. SetApproved copies each line's and each total's
 * proposed values into the approved ones, then sets the base TotalApproved from the approved
 * subtotal amount. CheckIsApproved compares the pairs. CheckIsNotApproved looks only at the
 * approved subtotal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hcai.Report.Model.Common;


namespace Hcai.Report.Model.Ocf18
{
    public class ReportOcf18 : ReportOcfBase
    {
        #region Public Properties

        
        // List of RefProviders
        public List<RefProvider> RefProviders { get; set; } = new List<RefProvider>();

        // Service Descriptions
        public List<ServiceDescription> ServiceDescriptions { get; set; } = new List<ServiceDescription>();

        // OCF-18 Plan No
        public string PlanNo { get; set; }


        // Subtotalproposed  items count
        // If both approved and proposed > 0 fill ApprovedSubtotal
        public int SubtotalProposedQty { get; set; }
        /// <summary>
        /// The RemQty subtotals are neither copied by SetApproved nor compared by CheckIsApproved.
        /// </summary>
        public double SubtotalProposedRemQty { get; set; }
        public double SubtotalProposedAmount { get; set; }
        public int SubtotalApprovedQty { get; set; }
        public double SubtotalApprovedRemQty { get; set; }
        public double SubtotalApprovedAmount { get; set; }

        public double TotalProposedMOH { get; set; }
        public double TotalProposedOther { get; set; }
        public double TotalProposedTax { get; set; }
        public double TotalApprovedMOH { get; set; }
        public double TotalApprovedOther { get; set; }
        public double TotalApprovedTax { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// For each line, quantity, rate, tax and amount are copied, while AdjusterReason and
        /// RemQty stay untouched. The totals follow.
        /// </summary>
        public override void SetApproved()
        {
            foreach (ServiceDescription service in ServiceDescriptions)
            {
                service.ApprovedQty = service.ProposedQty;
                service.ApprovedRate = service.ProposedRate;
                service.ApprovedTax = service.ProposedTax;
                service.ApprovedAmount = service.ProposedAmount;
            }

            SubtotalApprovedQty = SubtotalProposedQty;
            SubtotalApprovedAmount = SubtotalProposedAmount;
            TotalApprovedMOH = TotalProposedMOH;
            TotalApprovedOther = TotalProposedOther;
            TotalApprovedTax = TotalProposedTax;

            // Must follow the subtotal copy. For example, a proposed subtotal of 250.00 gives
            // TotalApproved 250.00, whatever the MOH, other or tax totals are.
            TotalApproved = SubtotalApprovedAmount;
        }

        public override bool CheckIsApproved()
        {
            // Quantities are integers, so they are compared exactly before the line-level and
            // total checks.
            if (SubtotalApprovedQty != SubtotalProposedQty)
                return false;

            // SubTotalProposedAmount
            // TotalProposedMOH, TotalProposedOther, TotalProposedTax
            if (ServiceDescriptions.All(s => s.ApprovedQty == s.ProposedQty &&
                                             Math.Abs(s.ApprovedAmount - s.ProposedAmount) < 0.01 &&
                                             Math.Abs(s.ApprovedRate - s.ProposedRate) < 0.01) &&
                Math.Abs(SubtotalApprovedAmount - SubtotalProposedAmount) < 0.01 &&
                Math.Abs(TotalApprovedMOH - TotalProposedMOH) < 0.01 &&
                Math.Abs(TotalApprovedOther - TotalProposedOther) < 0.01 &&
                Math.Abs(TotalApprovedTax - TotalProposedTax) < 0.01)
                return true;

            // Reached when any line, subtotal or total differs by 0.01 or more. Tax strings are
            // not compared, even though SetApproved copies them.
            return false;
        }

        public override bool CheckIsNotApproved()
        {
            // Line items and the MOH, other and tax totals are ignored. For example, a zero
            // approved quantity with an approved amount of 0.005 counts as not approved.
            return SubtotalApprovedQty == 0 && SubtotalApprovedAmount < 0.01;
        }

        #endregion
    }

}
