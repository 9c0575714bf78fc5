/*
 * Stores, under a string Id, the last submitted file, batch and claim sequence numbers, each held
 * as a decimal.
 */
namespace Veldenia.Models
{
    public class EdtSubmitUidsDocument
    {
        public string Id { get; set; }
        public decimal LastSubmittedFileSequenceNumber { get; set; }
        public decimal LastSubmittedBatchSequenceNumber { get; set; }
        public decimal LastSubmittedClaimSequenceNumber { get; set; }
    }
}
