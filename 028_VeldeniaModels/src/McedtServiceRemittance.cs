/*
 * Holds one service row of a claim remittance: service date and code, number of services, amounts
 * submitted and paid, an explanatory code, an optional reconciliation flag and any parsing error
 * text. It belongs to one parent remittance and owns a set of payment records. It has two members
 * that are excluded from mapping: a computed fee total and a description string that a caller
 * fills in.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace Veldenia.Models
{
    public class McedtServiceRemittance
    {
        public McedtServiceRemittance()
        {
            // The payments set starts empty rather than null, so it can be enumerated or filled
            // right after construction.
            this.McedtServicePayments = new HashSet<McedtServicePayment>();
        }

        public int Id { get; set; }
        public int ClaimRemmitanceId { get; set; }
        public string MinistryReferenceNumber { get; set; }
        public bool IsOriginalClaim { get; set; }
        public DateTime ServiceDate { get; set; }
        public int NumberOfServices { get; set; }
        public string ServiceCode { get; set; }
        public decimal AmountSubmitted { get; set; }
        public decimal AmountPaid { get; set; }
        public string ExplanatoryCode { get; set; }
        public bool? IsReconsiled { get; set; }
        public string ParsingErrors { get; set; }

        public virtual McedtClaimRemittance McedtClaimRemittance { get; set; }
        public virtual ICollection<McedtServicePayment> McedtServicePayments { get; set; }

        #region Dynamic

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public decimal SumFeeSubmitted
        {
            // Multiplies the count by the per-service amount, so 3 services at 25.50 give 76.50; a
            // count of zero gives zero.
            get { return (decimal)NumberOfServices * AmountSubmitted; }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string ExplanatoryCodeDescription { get; set; }

        #endregion
    }

}
