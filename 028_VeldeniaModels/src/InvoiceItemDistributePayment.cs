/*
 * Records an amount paid from one PaymentID toward one InvoiceID, and carries both a decimal
 * RecordID and an int Id.
 */
namespace Veldenia.Models
{
    public partial class InvoiceItemDistributePayment
    {
        public decimal RecordID { get; set; }
        public double PaymentID { get; set; }
        public double PaidAmt { get; set; }
        public double InvoiceID { get; set; }
        public int Id { get; set; }
    }
}
