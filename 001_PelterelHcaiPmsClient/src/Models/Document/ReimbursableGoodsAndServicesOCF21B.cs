using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    /// <summary>
    /// Previously rendered acute hospitality goods and services. For comparison to plan.
    /// </summary>
    [Serializable]
    public class ReimbursableGoodsAndServicesOCF21B
    {
        /// <summary>
        /// Unique key to identify a specific GS line item. Used for Adjuster to respond with allocated amounts.
        /// </summary>
        public string Estimated_PMSGSKey { get; set; }

        /// <summary>
        /// Product code of the rendered goods and service. For facility/hospital accessed from FSCO's (now HCAI) reference list.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Attribute associated with the goods or services. This is optional depending on specific good or service. For facility/hospital accessed from FSCO's (now HCAI) reference list.
        /// </summary>
        public string Attribute { get; set; }

        /// <summary>
        /// The search result ID or community ID that identifies the providers licence as per HCAI database.
        /// </summary>
        public int ProviderReference_ProviderRegistryID { get; set; }

        /// <summary>
        /// Occupation of the provider for the report.
        /// </summary>
        public string ProviderReference_Occupation { get; set; }

        /// <summary>
        /// Number of units of measure for each specific goods or services.
        /// </summary>
        public decimal Quantity { get; set; }

        /// <summary>
        /// Units of measure for the prices in development, complete and approved plan. For facility/hospital accessed from FSCO's (now HCAI) reference list.
        /// </summary>
        public string Measure { get; set; }

        /// <summary>
        /// Date of service
        /// </summary>
        public DateTime DateOfService { get; set; } // The insurer will automatically calculate the date based on variables (# of items approved): 30 days to submit attachments + 2 business days to send insurer response + 30 days for the insurer to receive documentation +10 days for the service provider to receive the insurer's response = to be determined: “MM/DD/YYYY”

        /// <summary>
        /// Indicates if the estimated goods and services is subject to a GST tax.
        /// </summary>
        public FlagEnum Estimated_GST { get; set; }

        /// <summary>
        /// Indicates if the estimated goods and services is subject to a PST tax.
        /// </summary>
        public FlagEnum Estimated_PST { get; set; }

        /// <summary>
        /// Estimated cost of the reimbursable goods and services line item. Dollar amount.
        /// </summary>
        public decimal Estimated_LineCost { get; set; }

        /// <summary>
        /// Identification number for the GS.
        /// </summary>
        public int ReferenceNumber { get; set; }

        /// <summary>
        /// Name of the item rendered.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The unique key for this provider, must match a key in the ProvidrerReferences list.
        /// </summary>
        public Guid ProviderId { get; set; }

        /// <summary>
        /// The college registration number for this provider instance.
        /// </summary>
        public string CollegeRegistrationNumber { get; set; }
    }
}
