/*
 * Pairs an amount with a reason group. The group starts empty, not null.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class InsurerTotalsArOCF { public decimal LineCost { get; set; } public ReasonCodeGroup Reason { get; set; } = new ReasonCodeGroup(); }
}
