/*
 * Holds one service line of a Response as unparsed text in auto-properties, so changing a value
 * raises no notification.
 */
namespace eClaim.Models
{
    public class ResponseItem
    {
        public string Date { get; set; }
        public string ServiceDescription { get; set; }
        public string SubmittedAmt { get; set; }
        public string EligibleAmt { get; set; }
        public string DedactibleAmt { get; set; }
        public string PayableAt { get; set; }
        public string PaidAmt { get; set; }
        public string Note { get; set; }
    }
}
