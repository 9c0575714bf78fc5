/*
 * Models the OCF-21C invoice report with two priced sections: MIG entries carrying only amounts,
 * and ServiceDescription lines carrying quantity, rate, tax and amount. Each section has its own
 * subtotals, followed by an adjuster summary of subtotal, MOH, two other totals, tax and interest.
 * SetApproved copies proposed into approved in the order MIGs, service lines, subtotals, then
 * summary totals. CheckIsApproved checks in a similar order and returns false at the first
 * difference of 0.01 or more. CheckIsNotApproved reads only the two approved subtotal amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Hcai.Annotations;
using Hcai.Report.Model.Common;


namespace Hcai.Report.Model.Ocf21c
{
    /// <summary>
    /// A MIG entry with a single proposed and approved amount. SetApproved copies only the amount
    /// and leaves AdjusterResponce untouched.
    /// </summary>
    public class MigDescription
    {
        public decimal? PMSGSKey { get; set; }

        /// <summary>
        /// ItemOrder is nullable here, unlike ServiceDescription.ItemOrder.
        /// </summary>
        public int? ItemOrder { get; set; }

        // service/Mig start
        public DateTime FirstServiceDate { get; set; }

        public string Description { get; set; }
        public string Code { get; set; }
        public string Providers { get; set; }
        public double ProposedAmount { get; set; }
        public double ApprovedAmount { get; set; }
        public string AdjusterResponce { get; set; }
    }


    public class ReportOcf21c : ReportOcfBase
    {
        #region Public Properties

        // List of RefProviders
        public List<RefProvider> RefProviders { get; set; } = new List<RefProvider>();


        // List of Mig Descriptions
        public List<MigDescription> Migs { get; set; } = new List<MigDescription>();

        // List of Service Descriptions
        public List<ServiceDescription> ServiceDescriptions { get; set; } = new List<ServiceDescription>();


        // Plan Indo
        public String PlanReference { get; set; }
        /// <summary>
        /// The plan reference and status fields are not read or written by the approval methods.
        /// </summary>
        public Boolean PlanIsActual { get; set; }
        public Int32 PlanStatus { get; set; }
        public String PlanOcfStatus { get; set; }


        // Summary 
        public double SubtotalMigProposedAmount { get; set; }
        public double SubtotalMigApprovedAmount { get; set; }

        // Subtotalproposed  items count
        public int SubtotalServicesProposedQty { get; set; }
        
        // If both approved and proposed > 0 fill ApprovedSubtotal
        public double SubtotalServicesProposedAmount { get; set; }
        /// <summary>
        /// SubtotalServicesApprovedQty is copied by SetApproved but not compared by CheckIsApproved
        /// or CheckIsNotApproved.
        /// </summary>
        public int SubtotalServicesApprovedQty { get; set; }
        public double SubtotalServicesApprovedAmount { get; set; }
        public String EobComments { get; set; }

        // Adjuster Summary
        public double TotalProposedSubtotal { get; set; }
        public double TotalProposedMOH { get; set; }
        public double TotalProposedOther1 { get; set; }
        public double TotalProposedOther2 { get; set; }
        public double TotalProposedTax { get; set; }
        public double TotalProposedInterest { get; set; }
        public double TotalApprovedSubtotal { get; set; }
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
        /// Copies the MIG amounts first, then each service's quantity, rate, tax and amount, then
        /// the subtotals and the six summary totals. The base TotalApproved is left unchanged.
        /// </summary>
        public override void SetApproved()
        {
            foreach (MigDescription mig in Migs)
            {
                mig.ApprovedAmount = mig.ProposedAmount;
            }

            foreach (ServiceDescription service in ServiceDescriptions)
            {
                service.ApprovedQty = service.ProposedQty;
                service.ApprovedRate = service.ProposedRate;
                service.ApprovedTax = service.ProposedTax;
                service.ApprovedAmount = service.ProposedAmount;
            }

            SubtotalMigApprovedAmount = SubtotalMigProposedAmount;
            SubtotalServicesApprovedQty = SubtotalServicesProposedQty;
            SubtotalServicesApprovedAmount = SubtotalServicesProposedAmount;
            TotalApprovedSubtotal = TotalProposedSubtotal;
            TotalApprovedMOH = TotalProposedMOH;
            TotalApprovedOther1 = TotalProposedOther1;
            TotalApprovedOther2 = TotalProposedOther2;
            TotalApprovedTax = TotalProposedTax;
            TotalApprovedInterest = TotalProposedInterest;
        }

        public override bool CheckIsApproved()
        {
            // The order of checks is MIG subtotal, each MIG, services subtotal amount, each
            // service line, then the summary totals.
            if (Math.Abs(SubtotalMigApprovedAmount - SubtotalMigProposedAmount) >= 0.01)
                return false;

            // With no MIGs this step passes, so only the MIG subtotal guards that section.
            if (!Migs.All(m => Math.Abs(m.ApprovedAmount - m.ProposedAmount) < 0.01))
                return false;

            if (Math.Abs(SubtotalServicesApprovedAmount - SubtotalServicesProposedAmount) >= 0.01)
                return false;

            // Line quantities must match exactly, while amounts and rates pass within 0.01; tax
            // strings are ignored.
            if (!ServiceDescriptions.All(s => s.ApprovedQty == s.ProposedQty &&
                                              Math.Abs(s.ApprovedAmount - s.ProposedAmount) < 0.01 &&
                                              Math.Abs(s.ApprovedRate - s.ProposedRate) < 0.01))
                return false;

            // TotalApprovedSubtotal
            // TotalApprovedMOH
            // TotalApprovedOther1
            // TotalApprovedOther2
            // TotalApprovedTax
            // TotalApprovedInterest
            if (Math.Abs(TotalApprovedSubtotal - TotalProposedSubtotal) >= 0.01 ||
                Math.Abs(TotalApprovedMOH - TotalProposedMOH) >= 0.01 ||
                Math.Abs(TotalApprovedOther1 - TotalProposedOther1) >= 0.01 ||
                Math.Abs(TotalApprovedOther2 - TotalProposedOther2) >= 0.01 ||
                Math.Abs(TotalApprovedTax - TotalProposedTax) >= 0.01 ||
                Math.Abs(TotalApprovedInterest - TotalProposedInterest) >= 0.01)
                return false;

            // Reached only when every comparison above passed.
            return true;
        }

        public override bool CheckIsNotApproved()
        {
            // For example, an approved MIG subtotal of 0.00 and a services subtotal of 0.004 count
            // as not approved. Line items and summary totals are not read, and no quantity is
            // checked.
            return SubtotalMigApprovedAmount < 0.01 &&
                   SubtotalServicesApprovedAmount < 0.01;
        }

        #endregion
    }
}
