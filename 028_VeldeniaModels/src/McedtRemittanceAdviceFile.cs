/*
 * Holds one remittance advice header for an input file: the payee, payment date, total payable,
 * payment method and address lines, with child collections for balance forwards, claim remittances
 * and transactions. The constructor creates all three collections as empty HashSets, so children
 * can be added to a new header without null checks. TotalAmountPayable is a stored value, and
 * nothing here sums it from the children.
 */
namespace Veldenia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class McedtRemittanceAdviceFile
    {
        public McedtRemittanceAdviceFile()
        {
            this.McedtBalanceForwards = new HashSet<McedtBalanceForward>();
            this.McedtClaimRemittances = new HashSet<McedtClaimRemittance>();
            this.McedtRemittanceTransactions = new HashSet<McedtRemittanceTransaction>();
        }
        public int Id { get; set; }
        public int InputFileId { get; set; }
        public string GroupOrLaboratoryLicenseNumber { get; set; }
        public int HealthCareProviderNumber { get; set; }
        public string Specialty { get; set; }
        public int RemittanceAdviceDataSequence { get; set; }
        public System.DateTime PaymentDate { get; set; }
        public string PayeeName { get; set; }
        public decimal TotalAmountPayable { get; set; }
        public string ChequeNumber { get; set; }
        /// <summary>
        /// IsDirectDeposit and ChequeNumber are set independently, and nothing here clears one when
        /// the other changes.
        /// </summary>
        public bool IsDirectDeposit { get; set; }
        public string BillingAgentName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string OfficeCode { get; set; }
        public string Name { get; set; }
        public string Messages { get; set; }
    
        public virtual ICollection<McedtBalanceForward> McedtBalanceForwards { get; set; }
        public virtual ICollection<McedtClaimRemittance> McedtClaimRemittances { get; set; }
        public virtual ICollection<McedtRemittanceTransaction> McedtRemittanceTransactions { get; set; }
        public virtual McedtInputFile McedtInputFile { get; set; }
    }
}
