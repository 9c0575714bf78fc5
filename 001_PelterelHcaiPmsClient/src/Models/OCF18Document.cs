using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// Treatment plan document. The practitioner objects are not created up front and may be null.
    /// </summary>
    [System.Serializable]
    public class OCF18Document : DocumentBase
    {
        /// <summary>
        /// HCAI attribute name: "OCF18_Header_PlanNumber"
        /// Format string [1..8]
        /// </summary>
        public string OCF18_Header_PlanNumber { get; set; } = "";

        /// <summary>
        /// Information about your clients health practitioner who signed this form
        /// </summary>
        public HealthPractitioner HealthPractitioner { get; set; }

        /// <summary>
        /// Information about your clients other health practitioner who signed this form
        /// </summary>
        public OtherHealthPractitionerOCF18 OtherHealthPractitioner { get; set; }

        /// <summary>
        /// Information about your clients regulated healthcare professional who signed this form
        /// </summary>
        public HealthPractitioner RegulatedHealthProfessional { get; set; }

        /// <summary>
        /// Prior and concurrent conditions
        /// </summary>
        public PriorAndConcurrentConditionsOCF18 PriorAndConcurrentConditions { get; set; } = new PriorAndConcurrentConditionsOCF18();

        /// <summary>
        /// Past and/or present functional abilities
        /// </summary>
        public ActivityLimitationsOCF18 ActivityLimitations { get; set; } = new ActivityLimitationsOCF18();

        /// <summary>
        /// Details of the plan & provision of goods and services
        /// </summary>
        public PlanGoalsOutcomesAndMethodsOCF18 PlanGoalsOutcomesAndMethods { get; set; } = new PlanGoalsOutcomesAndMethodsOCF18();

        /// <summary>
        /// Details of proposed session-based goods and services
        /// </summary>
        public ProposedGoodsAndServicesOCF18 ProposedGoodsAndServices { get; set; } = new ProposedGoodsAndServicesOCF18();

        /// <summary>
        /// Details of proposed non-session-based goods and services
        /// </summary>
        public IList<NonSessionGoodsAndServicesItemsOCF18> NonSessionItems { get; set; } = new List<NonSessionGoodsAndServicesItemsOCF18>();

        /// <summary>
        /// Summary of proposed session-based goods and services
        /// </summary>
        public InsurerTotalsOCF18 InsurerTotals { get; set; } = new InsurerTotalsOCF18();

        /// <summary>
        /// The injury list starts empty, never null.
        /// </summary>
        public IList<InjuriesAndSequelaeOCF> InjuriesAndSequelaes { get; set; } = new List<InjuriesAndSequelaeOCF>();

        /// <summary>
        /// Sets the same version the base constructor already sets, and fixes the document type.
        /// </summary>
        public OCF18Document()
        {
            this.OCFVersion = 6;
            this.HCAI_Document_Type = DocumentType.OCF18;
        }
    }
}
