using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Answer;
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models.AR
{
    /// <summary>
    /// Response to a treatment plan. Unlike the other response types, both line item lists here
    /// start null, so callers must check before iterating.
    /// </summary>
    [Serializable]
    public class ArOCF18 : ArBase
    {
        /// <summary>
        /// Free text explaining the adjuster's decision on the proposed goods and services as a
        /// whole.
        /// </summary>
        public string OCF18_ProposedGoodsAndServices_AdjusterResponseExplanation { get; set; }

        /// <summary>
        /// Session list items. All sessions must be returned, except if the entire GA goes in dispute and nothing is provided to the insurere. The insurer must return the entire GA info.
        /// </summary>
        public IList<SessionHeaderLineItemAR> OCF18_Session_LineItem { get; set; }

        /// <summary>
        /// Insurer’s allocated amount for the proposed goods and services line items for the active treatment plan. The insurer is responding to the OCF 18 submitted by the service provider.
        /// </summary>
        public IList<AdjusterResponseOCF18NonSessionLineItem> OCF18_NonSessionGA_ItemsApproved { get; set; }
        /// <summary>
        /// Flags default to the first FlagEnum member when not set.
        /// </summary>
        public FlagEnum OCF18_InsurerSignature_ApplicantSignatureWaived { get; set; }
        public FlagEnum OCF18_ProposedGoodsAndServices_ApplicantInitialsOnFile { get; set; }

        /// <summary>
        /// Provider LTC license number.
        /// </summary>
        public string OCF18_OtherHealthPractitioner_LicenseNumber { get; set; }

        /// <summary>
        /// The insurer totals.
        /// </summary>
        public InsurerTotalsArOCF18 OCF18_InsurerTotals { get; set; } = new InsurerTotalsArOCF18();
    }
}
