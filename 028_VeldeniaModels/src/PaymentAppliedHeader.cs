/*
 * Flat summary of a payment: its id, date, amount and patient name, with invoice ids held in a
 * single string.
 */
using System;

namespace Veldenia.Models
{
   public class PaymentAppliedHeader
    {
        public double PaymentID { get; set; }
        public string InvoiceIDs { get; set; }
        public DateTime? PmtDate { get; set; }
        public string PatientName { get; set; }
        public double? PmtAmount { get; set; }
    }
}
