using Pelterel.HcaiPms.Client.Enums;

namespace Hcai.Models
{
    /// <summary>
    /// Counts documents per status
    /// </summary>
    public class StatusGroup
    {
        /// <summary>
        /// Hcai queue of docs
        /// </summary>
        public HcaiQueue Status { get; set; }
        /// <summary>
        /// Amount of documents in active db
        /// </summary>
        public int CountActive { get; set; }
        /// <summary>
        /// Amount of documents in archive db
        /// </summary>
        public int CountArchive { get; set; }
    }
}
