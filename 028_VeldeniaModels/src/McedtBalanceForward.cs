/*
 * Holds four decimal adjustment totals for one remittance advice file, linked by
 * RemittanceAdviceFileId and by the McedtRemittanceAdviceFile reference, plus any ParsingErrors
 * text.
 */
namespace Veldenia.Models
{
    public partial class McedtBalanceForward
    {
        public int Id { get; set; }
        public int RemittanceAdviceFileId { get; set; }
        public decimal ClaimsAdjustment { get; set; }
        public decimal Advances { get; set; }
        public decimal Reductions { get; set; }
        public decimal Deductions { get; set; }
        public string ParsingErrors { get; set; }
    
        public virtual McedtRemittanceAdviceFile McedtRemittanceAdviceFile { get; set; }
    }
}
