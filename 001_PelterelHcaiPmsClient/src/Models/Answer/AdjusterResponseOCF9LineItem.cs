/*
 * Interest amount for one line, plus the line's reference number, kept as a string, and a code.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class AdjusterResponseOCF9LineItem
    {
        public decimal InterestPayable { get; set; }
        public string ReferenceNumber { get; set; }
        public string Code { get; set; }
    }
}
