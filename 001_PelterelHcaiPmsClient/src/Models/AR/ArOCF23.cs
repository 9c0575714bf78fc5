/*
 * Insurer response to an OCF23, returned by ArBase.MakeAdjusterResponse for "OCF23", with approved
 * totals, signature flags and other goods and services line items.
 */
using Pelterel.HcaiPms.Client.Enums;
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models.AR
{
    [Serializable]
    public class ArOCF23 : ArBase
    {
        public string OCF23_OtherGoodsAndServices_AdjusterResponseExplanation { get; set; }

        /// <summary>
        /// The three totals are independent decimals defaulting to 0, and nothing here derives the
        /// auto insurer total from the two subtotals or checks that they agree.
        /// </summary>
        public decimal OCF23_InsurerTotals_AutoInsurerTotal_Approved { get; set; }
        public decimal OCF23_InsurerTotals_SubTotalOtherGoodsandServices_Approved { get; set; }
        public decimal OCF23_InsurerTotals_SubTotalPreApproved_Approved { get; set; }

        public FlagEnum OCF23_InsurerSignature_ApplicantSignatureWaived { get; set; }
        public FlagEnum OCF23_InsurerSignature_ResponseForOtherGoodsAndServices { get; set; }
        public FlagEnum OCF23_InsurerSignature_PolicyInForceConfirmation { get; set; }

        public IList<OtherGSLineItemAR> OCF23_OtherGS_LineItem { get; set; } = new List<OtherGSLineItemAR>();
    }
}
