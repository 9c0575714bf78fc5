/*
 * Holds an OCF18's prior condition, concurrent condition and PAF answers under the section numbers
 * in the comments, each paired with an explanation string.
 */
using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    [Serializable]
    public class PriorAndConcurrentConditionsOCF18
    {
        // 5.1
        public FlagWithUnknown? PriorCondition_Response { get; set; }
        public string PriorCondition_Explanation { get; set; }

        // 5.2
        public FlagWithUnknown? PriorCondition_InvestigationOrTreatment_Response { get; set; }
        public string PriorCondition_InvestigationOrTreatment_Explanation { get; set; }

        // 5.3
        public FlagWithUnknown? ConcurrentCondition_Response { get; set; }
        public string ConcurrentCondition_Explanation { get; set; }

        // 5.4
        public string IsPAF_Circumstance { get; set; }
        public string IsPAF_Explanation { get; set; }
        /// <summary>
        /// Unlike the other answers, which start as null, IsPAF_Response starts as No, so an
        /// untouched instance already carries an answer for 5.4.
        /// </summary>
        public FlagWithNotApplicable? IsPAF_Response { get; set; } = FlagWithNotApplicable.No;
    }
}
