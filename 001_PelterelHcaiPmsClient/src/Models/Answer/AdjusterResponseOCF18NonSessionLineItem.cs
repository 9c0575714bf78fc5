/*
 * The insurer's approved amount for one OCF18 non-session line item, keyed by the PMS goods and
 * services key.
 */
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class AdjusterResponseOCF18NonSessionLineItem
    {
        public string PMSGSKey { get; set; }

        public FlagEnum GST { get; set; }
        public FlagEnum PST { get; set; }

        /// <summary>
        /// The total of GST and PST and LineCost.
        /// </summary>
        public decimal TotalLineCost { get; set; }
        /// <summary>
        /// Reason starts as a new ReasonCodeGroup, so it is non-null unless reassigned.
        /// TotalLineCost above is stored, not computed from LineCost and the tax flags.
        /// </summary>
        public ReasonCodeGroup Reason { get; set; } = new ReasonCodeGroup();
        /// <summary>
        /// The count is unsigned, so it cannot be negative.
        /// </summary>
        public uint Approved_Count { get; set; }
        public decimal LineCost { get; set; }
    }
}
