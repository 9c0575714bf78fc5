using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Answer;
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models.AR
{
    /// <summary>
    /// Response to an invoice against a plan. The totals, other insurance and line item list start
    /// non-null.
    /// </summary>
    [Serializable]
    public class ArOCF21b : ArBase
    {
        /// <summary>
        /// Total dollar amount that other insurance will cover for the same goods and services under the TAP process.
        /// </summary>
        public OtherInsuranceAmountsOCF21b OtherInsuranceAmountsOCF21B { get; set; } = new OtherInsuranceAmountsOCF21b();
        public InsurerTotalsOCF21b InsurerTotalsOCF21B { get; set; } = new InsurerTotalsOCF21b();
        public IList<AdjusterResponseOCF21BLineItem> OCF21B_LineItem { get; set; } = new List<AdjusterResponseOCF21BLineItem>();
        public string OCF21B_ReimbursableGoodsAndServices_AdjusterResponseExplanation { get; set; }

        /// <summary>
        /// DocumentNumber to reference original plan. Only submitted if different then corresponding OCF18. This may be necessary when a provider submits a reduced treatment plan (due to a dispute) and wants to do the billing under the previous plan.
        /// </summary>
        public string HCAI_Plan_Document_Number { get; set; }
        /// <summary>
        /// Flags default to the first FlagEnum member when not set.
        /// </summary>
        public FlagEnum OCF21B_Payee_FacilityIsPayee { get; set; }
        public DateTime? OCF21B_InsurerSignature_ClaimFormReceivedDate { get; set; }

        /// <summary>
        /// Pairs with ClaimFormReceivedDate, which stays null when no date is given.
        /// </summary>
        public FlagEnum OCF21B_InsurerSignature_ClaimFormReceived { get; set; }
    }
}
