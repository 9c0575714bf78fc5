/*
 * Joins one invoice item detail with one invoice item payment distribution, holding only the two
 * references.
 */
namespace Veldenia.Models
{
    public class InvoiceItemDistributePaymentToInvoiceItemDetail
    {
        public InvoiceItemDetail InvoiceItemDetail { get; set; }
        public InvoiceItemDistributePayment InvoiceItemDistributePayment { get; set; }
    }
}
