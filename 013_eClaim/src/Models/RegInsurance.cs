namespace eClaim.Models
{
    /// <summary>
    /// An insurer registered for eClaims, read by the patient search.
    /// </summary>
    public class RegInsurance
    {
        public double ThirdPartyID { get; set; }
        public string eClaimsDisplayCompanyName { get; set; }
    }
}
