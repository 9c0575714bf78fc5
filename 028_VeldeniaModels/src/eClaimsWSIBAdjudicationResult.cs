/*
 * Stores one adjudication result message: message, interaction and application ids, an effective
 * date kept both as a date and as raw text, a payment intent id and the total payment as text. It
 * owns a set of reason records. Two members excluded from mapping format data for display: a count
 * of those records and the total payment as currency when it parses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Veldenia.Models;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class eClaimsWSIBAdjudicationResult : AbstractEntity
    {
        public eClaimsWSIBAdjudicationResult()
        {
            this.eClaimsWSIBAdjudicationResultReasonOfs = new HashSet<eClaimsWSIBAdjudicationResultReasonOf>();
        }

        public int Id { get; set; }
        public string MessageId { get; set; }
        public string InteractionId { get; set; }
        public string ReceivingApplicationId { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public string EffectiveDateString { get; set; }
        public string AdjPaymentIntentId { get; set; }
        public string TotalPayment { get; set; }

        public virtual ICollection<eClaimsWSIBAdjudicationResultReasonOf> eClaimsWSIBAdjudicationResultReasonOfs { get; set; }

        /// <summary>
        /// =============================================================================================================
        /// Dynamic
        /// =============================================================================================================
        /// </summary>        
        [NotMapped]
        public string TotalInvoicesCountInfo
        {
            get
            {
                // The count comes from a list copy of the set: five records read "5 invoice
                // adjudications", and none read "0 invoice adjudications".
                var invoiceLines = eClaimsWSIBAdjudicationResultReasonOfs.ToList();

                return string.Format("{0} invoice adjudications", invoiceLines.Count);
            }
        }

        [NotMapped]
        public string TotalPaymentString
        {
            get
            {
                // Parsing and the C format both follow the current culture. Text that does not
                // parse, including null or empty, comes back unchanged, so "120.5" shows as
                // currency while "N/A" shows as is.
                return decimal.TryParse(this.TotalPayment, out var total) ? total.ToString("C") : this.TotalPayment;
            }
        }
    }
}
