using Pelterel.HcaiPms.Client.Models.Answer;
using System;

namespace Pelterel.HcaiPms.Client.Models.AR
{
    [Serializable]
    public class SessionHeaderLineItemAR
    {
    }

    /// <summary>
    /// The adjuster's answer to one OCF23 other goods and services line, matched by PMSGSKey.
    /// </summary>
    [Serializable]
    public class OtherGSLineItemAR
    {
        public string PMSGSKey { get; set; }
        public decimal LineCost { get; set; }
        public ReasonCodeGroup Reason { get; set; } = new ReasonCodeGroup();
    }
}
