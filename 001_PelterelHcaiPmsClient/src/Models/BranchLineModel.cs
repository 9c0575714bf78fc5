using System;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// Id is kept as text even though the exchange documents it as an integer.
    /// </summary>
    [Serializable]
    public class BranchLineModel
    {
        /// <summary>
        /// HCAI attribute name: "Branch_ID"
        /// Format integer [1..6]
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// HCAI attribute name: "Brunch_Name"
        /// Format string [1..40]
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// HCAI attribute name: "Branch_Status_Code"
        /// Format string [1..1]
        /// </summary>
        public string Status { get; set; }
    }
}
