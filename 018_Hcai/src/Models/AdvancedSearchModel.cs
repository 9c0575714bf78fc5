using System;
using Pelterel.HcaiPms.Client.Enums;

namespace Hcai.Models
{
    /// <summary>
    /// Criteria of the advanced search over a queue list; a null or empty value does not filter.
    /// </summary>
    public class AdvancedSearchModel
    {
        public HcaiStatus? Status { get; set; }
        public DateTime? DocumentDate { get; set; }
        public DateTime? StatusDate { get; set; }
        public string OcfType { get; set; }
        public string CaseId { get; set; }
        public string HcaiNumber { get; set; }
        public string PatientName { get; set; }
        public string MvaInsName { get; set; }
    }
}
