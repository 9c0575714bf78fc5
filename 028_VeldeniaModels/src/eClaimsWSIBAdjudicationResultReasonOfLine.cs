/*
 * Holds one adjudicated invoice line, with submitted and adjudicated figures kept as raw strings,
 * and belongs to one reason record. Members excluded from mapping parse these strings:
 * SubmittedAmt multiplies units by charge, and AdjudicatedAmt parses the adjudicated amount.
 * SubmittedLineIdString drops the part of the line id up to its first dot.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class eClaimsWSIBAdjudicationResultReasonOfLine : AbstractEntity
    {
        public int Id { get; set; }
        public int AdjudicationResultReasonOfId { get; set; }
        public string SubmittedLineId { get; set; }
        public string SubmittedServiceCode { get; set; }
        public string SubmittedUnitsCount { get; set; }
        public string SubmittedChargePerUnit { get; set; }
        public string AdjudicatedAmount { get; set; }
        public string AdjudicationStatus { get; set; }
        public string AdjudicatorsInvoiceLineId { get; set; }
        public string AdjudicationExplanationCode { get; set; }

        public virtual eClaimsWSIBAdjudicationResultReasonOf eClaimsWSIBAdjudicationResultReasonOf { get; set; }

        #region Dynamic

        [NotMapped]
        public decimal SubmittedAmt
        {
            get
            {
                var amt = 0m;

                // Both values must parse or the result stays 0; units must be a whole number, so 2
                // units at 15.25 give 30.50 while "2.0" units give 0.
                if (int.TryParse(SubmittedUnitsCount, out var unitsCount) 
                    && decimal.TryParse(SubmittedChargePerUnit, out var chargePerUnit))
                {
                    amt = unitsCount * chargePerUnit;
                }

                return amt;
            }
        }

        [NotMapped]
        public decimal? AdjudicatedAmt
        {
            get
            {
                // Unparsable or empty text gives null rather than zero, so a missing amount stays
                // distinct from a zero amount.
                return decimal.TryParse(AdjudicatedAmount, out var adjudicatedAmt) 
                    ? adjudicatedAmt 
                    : (decimal?)null;
            }
        }

        [NotMapped]
        public string SubmittedLineIdString
        {
            get
            {
                // Null or empty ids return as they are, before IndexOf is called.
                if (string.IsNullOrEmpty(SubmittedLineId)) return SubmittedLineId;

                // IndexOf gives -1 when there is no dot, so Substring(0) returns the whole id;
                // "12.3" gives "3" and "1.2.3" gives "2.3".
                var index = SubmittedLineId.IndexOf(".", StringComparison.Ordinal);

                return SubmittedLineId.Substring(index + 1);
            }
        }

        #endregion
    }
}
