/*
 * Row types for the OCF-23 report's category and other-services sections, plus a line type with
 * one proposed and one approved figure. None has behaviour. ReportOcf23's approval methods read
 * only its own subtotals, not these rows.
 */
using System;


namespace Hcai.Report.Model.Ocf23
{
    // #2 - Other/General Services
    public class CategoryInfo
    {
        public String Name { get; set; }            // "Opioid Subtotal:"
        public String Description { get; set; }     // "Opioid analgesics and sedatives (not exceeding 42 days)"
        /// <summary>
        /// MaxFee and EstimatedFee are stored separately, and nothing here derives one from the
        /// other.
        /// </summary>
        public double MaxFee { get; set; }
        public double EstimatedFee { get; set; }    // OWSINFOEstimateCost.EstimateChargesTotal EstimateRecType == 21;
    }


    // #3 - Specific Other Goods and Services 
    public class OtherServicesInfo
    {
        public int ItemOrder { get; set; }
        public String Code { get; set; }
        public String Description { get; set; }
        public String Views { get; set; }
        public double MaxFee { get; set; }
        public double EstimatedFee { get; set; }
    }


    /// <summary>
    /// Holds a single Proposed and Approved number, rather than the rate, quantity and amount pairs
    /// of ServiceDescription.
    /// </summary>
    public class ServiceDescriptionOcf23
    {
        public int ItemOrder { get; set; }
        public String Pr { get; set; }
        public String Code { get; set; }
        public String Description { get; set; }
        public String Measure { get; set; }
        public double Units { get; set; }

        public double Proposed { get; set; }
        public double Approved { get; set; }

        public string AdjusterResponce { get; set; }
    }
}
