using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    /// <summary>
    /// Proposed visit counts are uint, so negative counts cannot be stored. Both default to 0.
    /// </summary>
    [Serializable]
    public class ProposedGoodsAndServicesOCF18
    {
        // 6.1
        public uint TreatmentPlanDuration { get; set; }

        // 6.2
        public uint AlreadyProvidedTreatmentVisits { get; set; }

        // 6.3
        public FlagEnum? ApplicantInitialsOnFile { get; set; }

        // 6.4
        public string GoodsAndServicesComments { get; set; }

        //    ¹ Number of treatment visits is the cumulative total of visits that have been provided under this treatment plan. If this treatment plan is for the first 60 visits, and 5 visits have already been provided, the insurer must enter 5.
    }
}
