using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    /// <summary>
    /// One rendered line on the invoice. PMSGSKey is the key the insurer echoes back, so it must
    /// stay unique within the document and unchanged across a resubmission. The provider is carried
    /// three ways: registry ID with occupation, the ProviderReference string and the ProviderId
    /// Guid. All three are settable on their own and nothing here keeps them in step. DateOfService
    /// is non-nullable and defaults to DateTime.MinValue when unset.
    /// </summary>
    [Serializable]
    public class RenderedGoodsAndServicesItemsOCF21C
    {
        /// <summary>
        /// Unique key to identify a specific GS line item. Used for Adjuster to respond with adjustments.
        /// </summary>
        public string PMSGSKey { get; set; }

        /// <summary>
        /// Product code of the goods and service. Accessed from FSCO's (now HCAI) reference list.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Attribute associated with the goods or services. This is optional depending on specific good or service. Accessed from FSCO's (now HCAI) reference list.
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
        /// Units of measure for the prices in development, complete and approved plan. Accessed from FSCO's (now HCAI) reference list.
        /// </summary>
        public string Measure { get; set; }

        /// <summary>
        /// Date of service
        /// </summary>
        public DateTime DateOfService { get; set; } // The insurer will automatically calculate the date based on variables (# of items approved): 30 days to submit attachments + 2 business days to send insurer response + 30 days for the insurer to receive documentation +10 days for the service provider to receive the insurer's response = to be determined: “MM/DD/YYYY”

        /// <summary>
        /// The unique ID for this provider, must match a key in the ProvideReferences list.
        /// </summary>
        public string ProviderReference { get; set; }

        /// <summary>
        /// The account of operation.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Guid.Empty when not assigned.
        /// </summary>
        public Guid ProviderId { get; set; }

        /// <summary>
        /// The college registration number for this provider instance.
        /// </summary>
        public string CollegeRegistrationNumber { get; set; }
    }
}
