/*
 * Models the OCF-21B invoice report: ServiceDescription lines, plan reference and status fields,
 * quantity and amount subtotals, and an adjuster summary of MOH, two other totals, tax and
 * interest. SetApproved copies each proposed line value and total into its approved counterpart.
 * CheckIsApproved walks the same fields, stopping at the first mismatch. CheckIsNotApproved reads
 * only the approved subtotal. The plan fields, comments and nullable debit fields are not used by
 * these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Hcai.Report.Model.Common;

namespace Hcai.Report.Model.Ocf21b
{
    public class ReportOcf21b : ReportOcfBase
    {
        #region Public Properties


        // List of RefProviders
        public List<RefProvider> RefProviders { get; set; } = new List<RefProvider>();

        // List of Service Descriptions
        public List<ServiceDescription> ServiceDescriptions { get; set; } = new List<ServiceDescription>();


        // Plan Indo
        public String PlanReference { get; set; }
        public Boolean PlanIsActual { get; set; }
        public Int32 PlanStatus { get; set; }
        public String PlanOcfStatus { get; set; }


        // Subtotalproposed  items count
        // If both approved and proposed > 0 fill ApprovedSubtotal
        public int SubtotalProposedQty { get; set; }
        public double SubtotalProposedAmount { get; set; }
        public int SubtotalApprovedQty { get; set; }
        public double SubtotalApprovedAmount { get; set; }
        public String AdditionalComments { get; set; }



        // Adjuster Summary
        public double TotalProposedMOH { get; set; }
        public double TotalProposedOther1 { get; set; }
        public double TotalProposedOther2 { get; set; }
        public double TotalProposedTax { get; set; }
        public double TotalProposedInterest { get; set; }
        public double TotalApprovedMOH { get; set; }
        public double TotalApprovedOther1 { get; set; }
        public double TotalApprovedOther2 { get; set; }
        public double TotalApprovedTax { get; set; }
        public double TotalApprovedInterest { get; set; }

        // 25 Adjuster's Calculation of MSP.... --- OcfControl.csv ...
        public double? MOHTotalApprovedLineCost_Debit { get; set; }
        /// <summary>
        /// The nullable debit fields are neither set by SetApproved nor read by the checks, so null
        /// stays distinct from zero.
        /// </summary>
        public double? EHC1TotalApprovedLineCost_Debit { get; set; }
        public double? EHC2TotalApprovedLineCost_Debit { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Works the same way as the OCF-18 copy, with Other1, Other2 and Interest added. Unlike
        /// ReportOcf18, it does not assign the base TotalApproved, which keeps its previous value,
        /// 0 by default.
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
            TotalApprovedOther1 = TotalProposedOther1;
            TotalApprovedOther2 = TotalProposedOther2;
            TotalApprovedTax = TotalProposedTax;
            TotalApprovedInterest = TotalProposedInterest;
        }

        public override bool CheckIsApproved()
        {
            // Checks the subtotal quantity and amount first, then the lines, then the totals. For
            // example, 100.00 against 100.005 passes, while 100.00 against 100.02 returns false.
            if (SubtotalApprovedQty != SubtotalProposedQty ||
                Math.Abs(SubtotalApprovedAmount - SubtotalProposedAmount) >= 0.01)
                return false;

            // An empty ServiceDescriptions list passes this step, because All over no items is
            // true.
            if (!ServiceDescriptions.All(s => s.ApprovedQty == s.ProposedQty &&
                                              Math.Abs(s.ApprovedAmount - s.ProposedAmount) < 0.01 &&
                                              Math.Abs(s.ApprovedRate - s.ProposedRate) < 0.01))
                return false;

            // Interest is compared here as one of the five summary totals, each within 0.01.
            if (Math.Abs(TotalApprovedMOH - TotalProposedMOH) >= 0.01 ||
                Math.Abs(TotalApprovedOther1 - TotalProposedOther1) >= 0.01 ||
                Math.Abs(TotalApprovedOther2 - TotalProposedOther2) >= 0.01 ||
                Math.Abs(TotalApprovedTax - TotalProposedTax) >= 0.01 ||
                Math.Abs(TotalApprovedInterest - TotalProposedInterest) >= 0.01)
                return false;

            return true;
        }

        public override bool CheckIsNotApproved()
        {
            // Only the approved subtotal is read, so non-zero approved MOH, other, tax or interest
            // do not change the result.
            return SubtotalApprovedQty == 0 &&
                   SubtotalApprovedAmount < 0.01;   
        }

        #endregion
    }
}
