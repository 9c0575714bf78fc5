using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Answer;
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models.AR
{
    /// <summary>
    /// Response to an invoice under an OCF23. The other insurance amounts reuse the OCF21b type.
    /// </summary>
    [Serializable]
    public class ArOCF21c : ArBase
    {
        /// <summary>
        /// The OCF23 document that had previously been sent to the insurer.
        /// </summary>
        public string HCAI_OCF23_Document_Number { get; set; }
        /// <summary>
        /// Total dollar amount that other insurance will cover for the same goods and services under the TAP process.
        /// </summary>
        public OtherInsuranceAmountsOCF21b OtherInsuranceAmountsOCF21C { get; set; } = new OtherInsuranceAmountsOCF21b();

		public InsurerTotalsOCF21c InsurerTotalsOCF21C { get; set; } = new InsurerTotalsOCF21c();
        /// <summary>
        /// Reimbursable PAF lines and other reimbursable lines are held in separate lists. Both
        /// start empty.
        /// </summary>
        public IList<AdjusterResponseOCF21CPAFReimbursableLineItem> OCF21C_PAFReimbursable_LineItem { get; set; } = new List<AdjusterResponseOCF21CPAFReimbursableLineItem>();
        public IList<AdjusterResponseOCF21COtherReimbursableLineItem> OCF21C_OtherReimbursable_LineItem { get; set; } = new List<AdjusterResponseOCF21COtherReimbursableLineItem>();

        public string OCF21C_PAFReimbursableFees_AdjusterResponseExplanation { get; set; }

        public DateTime? OCF21C_InsurerSignature_ClaimFormReceivedDate { get; set; }

        /// <summary>
        /// Claim form received from service provider.
        /// </summary>
        public FlagEnum OCF21C_InsurerSignature_ClaimFormReceived { get; set; }

        public FlagEnum OCF21C_Payee_FacilityIsPayee { get; set; }
    }
}
