namespace eClaim.Models
{
    /// <summary>
    /// The insurer of a case's active primary coverage, read by the patient search.
    /// </summary>
    public class PolicyItem
    {
        public string CaseID { get; set; }
        public double? EHCTPID { get; set; }
    }
}
