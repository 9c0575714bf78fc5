using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    /// <summary>
    /// Reference to a plan approved earlier, used when invoicing against it. Amounts are decimal
    /// and default to 0 when not set.
    /// </summary>
    [Serializable]
    public class PreviouslyApprovedGoodsAndServicesOCF21
    {
        /// <summary>
        /// Type of treatment and assessment plan that the insurer has previously received and approved.
        /// </summary>
        public OcfTypeOfPlanEnum? Type { get; set; }

        /// <summary>
        /// Date of the treatment and assessment plan that the insurer has previously received and approved.
        /// </summary>
        public DateTime? PlanDate { get; set; }

        /// <summary>
        /// Document number of the treatment and assessment plan document that the insurer has previously received and approved. This is the composite HCAI plan document number.
        /// </summary>
        public string PlanNumber { get; set; }

        /// <summary>
        /// Processing of the goods and services currently being billed will not cause the total amount approved to exceed $6500.
        /// </summary>
        public decimal AmountApproved { get; set; }

        /// <summary>
        /// Total amount of goods and services previously billed under this treatment and assessment plan.
        /// </summary>
        public decimal PreviouslyBilled { get; set; }

        /// <summary>
        /// True only when Type is OCF18OR22. A null Type gives false, as does any other plan type.
        /// </summary>
        public bool HasOcf18Plan
        {
            get
            {
                return Type == OcfTypeOfPlanEnum.OCF18OR22;
            }
        }
    }
}
