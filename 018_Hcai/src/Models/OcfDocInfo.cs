/*
 * Identifies one OCF document by id and type, with its status, HCAI number and names.
 */
namespace Hcai.Models
{
    public class OcfDocInfo
    {
        public long Id { get; set; }
        public string OcfType { get; set; }
        public int OcfStatus { get; set; }
        public string HCAIDocNumber { get; set; }
        public string DocName { get; set; }
        public string PatientName { get; set; }
    }
}
