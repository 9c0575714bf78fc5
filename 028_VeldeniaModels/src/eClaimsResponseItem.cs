/*
 * One line item of a response, linked through ResponseId. It carries the service, quantity,
 * pricing, submitted, eligible and paid amounts, and the adjudication result and reason codes.
 */
namespace Veldenia.Models
{
    public class eClaimsResponseItem
    {
        public int Id { get; set; }
        public int ResponseId { get; set; }
        /// <summary>
        /// ItemOrder is text, so sorting it as a string puts "10" before "2"; parse it to get
        /// numeric order.
        /// </summary>
        public string ItemOrder { get; set; }
        public string ItemType { get; set; }
        public string ItemServiceCode { get; set; }
        /// <summary>
        /// Quantity, price and every amount below are strings, so a total such as 2 × "35.00" must
        /// be computed after parsing.
        /// </summary>
        public string ItemQty { get; set; }
        public string ItemPrice { get; set; }
        public string ItemTotal { get; set; }
        public string ItemMeasure { get; set; }
        public string ServiceDate { get; set; }
        public string ServiceDescription { get; set; }
        public string SubmittedAmt { get; set; }
        public string EligibleAmt { get; set; }
        public string Deductible { get; set; }
        public string PayableAt { get; set; }
        public string PaidAmt { get; set; }
        public string Note { get; set; }
        public string AdjudicationResultCode { get; set; }
        public string AdjudicationReasonCode { get; set; }

        public virtual eClaimsResponse eClaimsResponse { get; set; }
    }
}
