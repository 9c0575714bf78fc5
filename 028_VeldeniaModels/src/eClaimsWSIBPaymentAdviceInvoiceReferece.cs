/*
 * Maps a row tied by the required integer eClaimsWSIBPaymentAdviceId to its
 * eClaimsWSIBPaymentAdvice navigation.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eClaimsWSIBPaymentAdviceInvoiceReferece
    {
        public int Id { get; set; }
        public int eClaimsWSIBPaymentAdviceId { get; set; }
        public virtual eClaimsWSIBPaymentAdvice eClaimsWSIBPaymentAdvice { get; set; }
    }
}
