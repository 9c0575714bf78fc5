using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    /// <summary>
    /// Registry ID and occupation pair that identifies a provider on a report.
    /// </summary>
    [Serializable]
    public class ProviderReference
    {
        /// <summary>
        /// The registry ID of the provider.
        /// </summary>
        public int ProviderRegistryID { get; set; }

        /// <summary>
        /// Occupation of the provider for the report.
        /// </summary>
        public string Occupation { get; set; }
    }
}
