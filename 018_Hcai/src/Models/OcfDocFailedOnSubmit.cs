/*
 * Records an OCF document id and type, an error text and two flags for a failed submission.
 */
namespace Hcai.Models
{
    public class OcfDocFailedOnSubmit
    {
        public long Id { get; set; }
        public string OcfType { get; set; }
        public bool IsException { get; set; }
        public bool IsRejectedSABS { get; set; }
        public string Error { get; set; }
    }
}
