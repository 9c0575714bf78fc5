using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class InsurerLineModel
    {
        /// <summary>
        /// HCAI attribute name: "Insurer_ID"
        /// Max 6 digits
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// HCAI attribute name: "InsurerNameLine"
        /// Format string [1..70]
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// HCAI attribute name: "InsurerStatus"
        /// Format string [1..1]
        /// </summary>
        public string Status { get; set; }

        public IList<BranchLineModel> Branches { get; set; } = new List<BranchLineModel>();
    }
}
