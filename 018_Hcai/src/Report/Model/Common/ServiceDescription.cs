/*
 * Holds one billed service line with parallel proposed and approved rate, quantity, tax and
 * amount. On full approval, the OCF-18, 21B and 21C reports copy the proposed values into the
 * approved ones, and their checks compare the two within 0.01.
 */
using System;


namespace Hcai.Report.Model.Common
{
    public class ServiceDescription
    {
        public decimal? PMSGSKey { get; set; }
        public int ItemOrder { get; set; }
        public String Code { get; set; }
        public DateTime FirstServiceDate { get; set; }
        public String Pr { get; set; }
        public String Description { get; set; }
        public String Measure { get; set; }
        public double Units { get; set; }

        public double ProposedRate { get; set; }
        public int ProposedQty { get; set; }
        /// <summary>
        /// The RemQty values are neither copied by those reports' SetApproved nor compared in their
        /// approval checks.
        /// </summary>
        public double ProposedRemQty { get; set; }
        public String ProposedTax { get; set; }
        public double ProposedAmount { get; set; }

        public double ApprovedRate { get; set; }
        public int ApprovedQty { get; set; }
        public double ApprovedRemQty { get; set; }
        public String ApprovedTax { get; set; }
        public double ApprovedAmount { get; set; }

        public String AdjusterReason { get; set; }

        // Tax in %%
        public double? GST { get; set; }

        // Tax in %%
        public double? PST { get; set; }
    }
}
