/*
 * One adjuster-response line keyed by PMSGSKey, with GST and PST flags defaulting to No and a
 * reason group that starts empty rather than null.
 */
using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class AdjusterResponseOCF22LineItem
    {
        public string PMSGSKey { get; set; }
        public FlagEnum GST { get; set; }
        public FlagEnum PST { get; set; }
        public decimal LineCost { get; set; }
        public ReasonCodeGroup Reason { get; set; } = new ReasonCodeGroup();
    }
}
