/*
 * Adjuster-response line items for an OCF21C. The first class carries a reference number, code,
 * provider and GST and PST flags; the second has only a key, a cost and a reason. Both create an
 * empty ReasonCodeGroup, so Reason is non-null until it is set.
 */
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class AdjusterResponseOCF21COtherReimbursableLineItem
    {
        public int ReferenceNumber { get; set; }
        public string Code { get; set; }
        public string Attribute { get; set; }
        public string Description { get; set; }

        public ProviderReference Provider { get; set; }

        public string PMSGSKey { get; set; }
        /// <summary>
        /// GST and PST default to No (0) until set.
        /// </summary>
        public FlagEnum GST { get; set; }
        public FlagEnum PST { get; set; }
        public decimal LineCost { get; set; }
        public ReasonCodeGroup Reason { get; set; } = new ReasonCodeGroup();
    }

    [Serializable]
    public class AdjusterResponseOCF21CPAFReimbursableLineItem
    {
        public string PMSGSKey { get; set; }
        public decimal LineCost { get; set; }
        public ReasonCodeGroup Reason { get; set; } = new ReasonCodeGroup();
    }
}
