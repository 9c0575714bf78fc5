using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    /// <summary>
    /// Rendered acute hospitality goods and services. For comparison to plan.
    /// Maps to OCF21B_LineItem
    /// Maps to OCF21B_ReimbursableGoodsAndServices_LineItem
    /// </summary>
    [Serializable]
    public class AdjusterResponseOCF21BLineItem
    {
        /// <summary>
        /// The PMS unique key for the line item to which the info is supplied by the insurer.
        /// </summary>
        public string PMSGSKey { get; set; }

        /// <summary>
        /// Indicates if the amount approved is subject to a GST tax.
        /// </summary>
        public FlagEnum GST { get; set; }

        /// <summary>
        /// Indicates if the amount approved is subject to a PST tax.
        /// </summary>
        public FlagEnum PST { get; set; }


        /// <summary>
        /// Starts as an empty group, so it is never null on a new instance.
        /// </summary>
        public ReasonCodeGroup Reason { get; set; } = new ReasonCodeGroup();

        /// <summary>
        /// Amount approved by insurer. Dollar amount.
        /// </summary>
        public decimal LineCost { get; set; }
    }
}
