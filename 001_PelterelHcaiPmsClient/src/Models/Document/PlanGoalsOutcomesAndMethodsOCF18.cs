/*
 * Holds an OCF18 plan's goals, functional goals, progress evaluation, barriers to recovery,
 * concurrent treatment and consistency answers, grouped under the section numbers in the comments.
 * Yes/no answers are nullable FlagEnum values, so null means no answer was set. Each answer is
 * paired with a string for its explanation, and the 3.7 consistency answer is itself a plain
 * string.
 */
using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    [Serializable]
    public class PlanGoalsOutcomesAndMethodsOCF18
    {
        // 3.1
        public FlagEnum? Goals_PainReduction { get; set; }
        public FlagEnum? Goals_IncreaseInStrength { get; set; }
        public FlagEnum? Goals_IncreasedRangeOfMotion { get; set; }
        /// <summary>
        /// Each Other flag has a free-text description beside it, but the class does not require
        /// that text when the flag is set.
        /// </summary>
        public FlagEnum? Goals_Other { get; set; }
        public string Goals_OtherDescription { get; set; }

        // 3.2
        public FlagEnum? FunctionalGoals_ReturnToNormalLiving { get; set; }
        public FlagEnum? FunctionalGoals_ReturnToModifiedWorkActivities { get; set; }
        public FlagEnum? FunctionalGoals_ReturnToPreAccidentWorkActivities { get; set; }
        public FlagEnum? FunctionalGoals_Other { get; set; }
        public string FunctionalGoals_OtherDescription { get; set; }

        // 3.3
        public string Evaluation_ProgressEvaluation { get; set; }
        public string Evaluation_PreviousPlanImpact { get; set; }

        // 3.4
        public FlagEnum? BarriersToRecovery_Response { get; set; }
        public string BarriersToRecovery_Explanation { get; set; }

        // 3.5
        public FlagEnum? BarriersToRecovery_Recommendations_Response { get; set; }
        public string BarriersToRecovery_Recommendations_Explanation { get; set; }

        // 3.6
        public FlagEnum? ConcurrentTreatment_Response { get; set; }
        public string ConcurrentTreatment_Explanation { get; set; }

        // 3.7
        // a
        public string Consistency_Response { get; set; }
        // b
        public string Consistency_Explanation { get; set; }
    }
}
