/*
 * A payment advice message with its message, interaction and payment identifiers, period, date,
 * total and amounts. The invoices it references are held as a child collection.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eClaimsWSIBPaymentAdvice
    {
        /// <summary>
        /// Starts the invoice reference collection empty, so it is never null on a new instance.
        /// </summary>
        public eClaimsWSIBPaymentAdvice()
        {
            this.eClaimsWSIBPaymentAdviceInvoiceRefereces = new HashSet<eClaimsWSIBPaymentAdviceInvoiceReferece>();
        }

        public int Id { get; set; }
        public string MessageId { get; set; }
        public string InteractionId { get; set; }
        public string ReceivingApplicationId { get; set; }
        public string PaymentId { get; set; }
        public string PaymentPeriod { get; set; }
        /// <summary>
        /// The date is kept both as a nullable DateTime and as raw text, so the text can be present
        /// while the DateTime is null.
        /// </summary>
        public Nullable<System.DateTime> PaymentDate { get; set; }
        public string PaymentDateString { get; set; }
        /// <summary>
        /// The total is held as text, like Amt, and needs parsing before arithmetic.
        /// </summary>
        public string TotalPaymentAmount { get; set; }
        public string Ind { get; set; }
        public string Amt { get; set; }
        public virtual ICollection<eClaimsWSIBPaymentAdviceInvoiceReferece> eClaimsWSIBPaymentAdviceInvoiceRefereces { get; set; }
    }
}
