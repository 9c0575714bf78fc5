/*
 * Holds one accounting transaction from a remittance advice file. Two in-memory properties turn
 * its transaction code and cheque indicator into readable text without touching the database.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class McedtRemittanceTransaction 
    {
        public int Id { get; set; }
        public int RemittanceAdviceFileId { get; set; }
        public string TransactionCode { get; set; }
        public string ChequeIndicator { get; set; }
        public DateTime TransactionDate { get; set; }
        public decimal TransactionAmount { get; set; }
        public string TransactionMessage { get; set; }
        public string ParsingErrors { get; set; }

        public virtual McedtRemittanceAdviceFile McedtRemittanceAdviceFile { get; set; }

        /// <summary>
        /// TransactionCodeFull
        /// </summary>
        [NotMapped]
        public string TransactionCodeFull
        { 
            get
            {
                // Codes "30" and "70" both read "Unused", so the text cannot tell them apart.
                switch (TransactionCode)
                {
                    //Source OHIP MCEDT XML Specification 4.5: DATA_ELEM_DESCS>>>130 TRANSACTION_CODE
                    case "10": return "Advance";
                    case "20": return "Reduction";
                    case "30": return "Unused";
                    case "40": return "Payment";
                    case "50": return "Estimated";
                    case "70": return "Unused";
                    // Any other code, including null, is returned unchanged, so "60" shows as
                    // "60".
                    default: return TransactionCode;
                }
            }
        }

        /// <summary>
        /// ChequeIndicatorFull
        /// </summary>
        [NotMapped]
        public string ChequeIndicatorFull
        {
            get
            {
                // Matching is exact and case-sensitive, so "m" or "M " falls through to the
                // default and is shown as given.
                switch (ChequeIndicator)
                {
                    //Source OHIP MCEDT XML Specification 4.5: DATA_ELEM_DESCS>>>129 CHEQUE_INDICATOR
                    case "M": return "Manual Cheque issued";
                    case "C": return "Computer Cheque issued";
                    case "I": return "Interim payment Cheque / Direct Bank Deposit issued";
                    default: return ChequeIndicator;
                }
            }
        }
    }//class McedtRemittanceTransaction
}
