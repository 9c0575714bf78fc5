/*
 * Maps an insurer or other paying party: its company name, type and nullable status. It then holds
 * the eClaims settings, which are an availability flag, a flag for automatic payment distribution,
 * identifiers, display texts and the set of eClaimsBranch strings. All members are plain settable
 * properties with no logic.
 */
namespace Veldenia.Models
{
    /// <summary>
    /// An insurer or other paying party.
    /// </summary>
    public class Third_Party
    {
        /// <summary>
        /// ThirdPartyID is a double, like InvoiceID and ReportID in the other models.
        /// </summary>
        public double ThirdPartyID { get; set; }
        public string CompanyName { get; set; }
        public string Type { get; set; }
        public int? Status { get; set; }
        public bool eClaimsIsAvailable { get; set; }
        public bool eClaimAutoPaymentDistribution { get; set; }
        public string eClaimsInsurerID { get; set; }
        public string eClaimsOidRoot { get; set; }
        public string eClaimsDisplayCompanyName { get; set; }
        public string eClaimsDisplayName { get; set; }
        public string eClaimsDescription { get; set; }
        /// <summary>
        /// Stored as text, like ServiceCodesGroup.eClaimsSystemCodeId.
        /// </summary>
        public string eClaimsSystemCode { get; set; }
        public string eClaimsBranchAdjudicatedResultsIdentifier { get; set; }
        public string eClaimsBranchAdjudicatorId { get; set; }
        public string eClaimsBranchCarrierId { get; set; }
        public string eClaimsBranchEventIdentifier { get; set; }
        public string eClaimsBranchPolicyHolderIdentifier { get; set; }
        public string eClaimsBranchPolicyId { get; set; }
        public string eClaimsBranchReceiverApplicationIdentifier { get; set; }
        public string eClaimsBranchRequiredActionIdentifier { get; set; }
        public string eClaimsBranchRoutingName { get; set; }
        public string eClaimsBranchSendingApplicationIdentifier { get; set; }
    }
}
