/*
 * Holds one conversion detail row under a governance report file, with billing numbers, a full
 * name and decimal payment, percentage and approved claims amounts. ConversionPaymentAmount is
 * stored as given and is not derived from the other amounts here.
 */
namespace Veldenia.Models
{
    public partial class McedtGovernanceConversionDetail
    {
        public int Id { get; set; }
        public int ReportFileId { get; set; }
        public string GroupBillingNumber { get; set; }
        public string SoloBillingNumber { get; set; }
        public string GovernanceFullName { get; set; }
        public decimal ConversionPaymentAmount { get; set; }
        public decimal ConversionPercentage { get; set; }
        public decimal ApprovedClaimsAmount { get; set; }
    
        public virtual McedtGenericGovernanceReportFile McedtGenericGovernanceReportFile { get; set; }
    }
}
