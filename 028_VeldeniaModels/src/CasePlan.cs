/*
 * Maps a row keyed by the double ReportID, holding the A-prefixed type, number, occupation,
 * provider id and provider name as text.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class CasePlan
    {
        public double ReportID { get; set; }
        public string AType { get; set; }
        public string ANumber { get; set; }
        public string AOccupation { get; set; }
        public string AProviderID { get; set; }
        public string AProviderName { get; set; }
    }
}
