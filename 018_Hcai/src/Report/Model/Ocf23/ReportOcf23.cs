using System;
using System.Collections.Generic;

using Hcai.Report.Model.Common;


namespace Hcai.Report.Model.Ocf23
{
    /// <summary>
    /// Form with fee-capped categories. Approval lives only in the two approved subtotals, because
    /// the category and other-service rows carry no approved values.
    /// </summary>
    public class ReportOcf23 : ReportOcfBase
    {
        #region Public Properties


        // internal system reference
        public String PlanReference { get; set; }


        // Employee file ID # - ProviderID Employee File (ProviderID)
        public String ProviderName { get; set; }


        // Sign      EmployeeID (FiscalName + typeProv + IdType + IdValue)
        public String SignProviderName { get; set; }
        // PracticeLossOfIncomeIDs (typeInfo -13 - CollageRegNo)
        public String SignProviderCollageRegNo { get; set; }

        // List of RefProviders
        public List<RefProvider> RefProviders { get; set; } = new List<RefProvider>();

        // #2 - Other/General Services
        public List<CategoryInfo> Categories { get; set; } = new List<CategoryInfo>();

        // #3 - Specific Other Goods and Services 
        public List<OtherServicesInfo> OtherServices { get; set; } = new List<OtherServicesInfo>();

        // CalculateTotal - OcfType23, OcfStatus, OWSINFOEstimateCost.EstimateChargesTotal, OWMEstimateHistory.EstimateRecType / OWSINFOEstimateCost.EstimateChargesTotal
        public double PreApprovedSubtotalMaxFee { get; set; }
        // OwsinfoEstimateCost.EstimateChargesTotal EstimateRecType == 21
        public double PreApprovedSubtotalEstimatedFee { get; set; }
        // Subtotal proposed
        // Sum  (ServicesSupplied->CategoryName == "Subtotal" ? ServicesSupplied.ChargesTotal : 0)      // FeeHeader.SumByHeaderLevel CategoryName == "Subtotal"
        public double PreApprovedSubtotalProposed { get; set; }

        // 17.Subtotal Approved
        public double PreApprovedSubtotalApproved { get; set; }

        // FeeHeader.SumByHeaderLevel true
        public double SubtotalOtherGsProposed { get; set; }
        // AdjChargesTotal
        public double SubtotalOtherGsApproved { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Copies only the two subtotals, since there are no row-level approved figures to copy.
        /// </summary>
        public override void SetApproved()
        {
            PreApprovedSubtotalApproved = PreApprovedSubtotalProposed;
            SubtotalOtherGsApproved = SubtotalOtherGsProposed;
        }

        /// <summary>
        /// Both subtotals must match within a cent, e.g. 250.00 against 250.005 passes.
        /// </summary>
        public override bool CheckIsApproved()
        {
            return Math.Abs(PreApprovedSubtotalApproved - PreApprovedSubtotalProposed) < 0.01
                && Math.Abs(SubtotalOtherGsApproved - SubtotalOtherGsProposed) < 0.01;
        }

        /// <summary>
        /// A form whose proposed subtotals are both zero passes this check and CheckIsApproved at
        /// the same time. Negative approved subtotals also count as not approved.
        /// </summary>
        public override bool CheckIsNotApproved()
        {
            return PreApprovedSubtotalApproved < 0.01
                && SubtotalOtherGsApproved < 0.01;
        }

        #endregion

    }
}
