using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    /// <summary>
    /// Goods or service line that needs insurer approval. GsRef is a non-nullable int, so "NULL" in
    /// the comments below can only show up as 0 here. Quantities and costs are decimal and default
    /// to 0. Projected totals are stored as given and are not derived from the estimates in this
    /// class.
    /// </summary>
    [Serializable]
    public class ProposedGsRequiringInsurerApproval
    {
        /// <summary>
        /// Identification number for the GS.
        /// </summary>
        public int GsRef { get; set; }

        /// <summary>
        /// Name of the GS
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Product code of the goods and services that the insurer must approve. Required if GsRef is NULL. The insurer may send this value if available.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Attribute of the goods and services that the insurer must approve. Required if GsRef is NULL and the GS has an attribute.
        /// </summary>
        public string Attribute { get; set; }

        /// <summary>
        /// The provider of the goods and services that the insurer must approve.
        /// </summary>
        public string ProviderRef { get; set; }

        /// <summary>
        /// Estimated unit of measure of the goods and services that the insurer must approve.
        /// </summary>
        public string EstimatedMeasure { get; set; }

        /// <summary>
        /// Estimated quantity of the units of measure.
        /// </summary>
        public decimal EstimatedQuantity { get; set; }

        /// <summary>
        /// Proposed amount of the associated goods and services to total to the proposed cost of goods and services line item.
        /// </summary>
        public decimal EstimatedCost { get; set; }

        /// <summary>
        /// Total number of the GS proposed
        /// </summary>
        public decimal ProjectedTotalCount { get; set; }

        /// <summary>
        /// The total cost of the GS proposed.
        /// </summary>
        public decimal ProjectedTotalCost { get; set; }
    }
}
