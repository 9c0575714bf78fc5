namespace eClaim.Models
{
    /// <summary>
    /// An insurer of the insurer lists: its Third_Party id as text and its display name.
    /// </summary>
    public class InsuranceCompany
    {
        public string TPID { get; set; }
        public string TPName { get; set; }
    }
}
