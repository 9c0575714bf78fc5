/*
 * Holds an OCF23's prior-condition answers under the numbered sections. Employment at the time of
 * the accident uses a nullable FlagEnum, while the two prior-condition answers use nullable
 * FlagWithUnknown, each with an explanation string.
 */
using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    [Serializable]
    public class PriorAndConcurrentConditionsOCF23
    {
        // 5.1
        public FlagEnum? EmployedAtTimeOfAccident { get; set; }


        // 5.2
        public FlagWithUnknown? PriorCondition_Response { get; set; }
        public string PriorCondition_Explanation { get; set; }

        // 5.3
        public FlagWithUnknown? PriorCondition_InvestigationOrTreatment_Response { get; set; }
        public string PriorCondition_InvestigationOrTreatment_Explanation { get; set; }
    }
}
