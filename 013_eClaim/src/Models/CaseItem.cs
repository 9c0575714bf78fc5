using System;

namespace eClaim.Models
{
    /// <summary>
    /// A case read by the patient search: the client and case fields it shows.
    /// </summary>
    public class CaseItem
    {
        public double? client_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string gender { get; set; }
        public DateTime? DOB { get; set; }
        public string CaseID { get; set; }
        public string CaseType { get; set; }
        public int? CaseStatus { get; set; }
        public DateTime? DOL { get; set; }
    }
}
