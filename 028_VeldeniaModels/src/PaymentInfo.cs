/*
 * Entity class for one payment on a case, holding its type, date, amount, method and references,
 * and linked to the invoices it pays through PaidInvoiceRelations.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class PaymentInfo
    {
        public PaymentInfo()
        {
            // Starts the collection empty, so a newly built payment can have relations added
            // without a null check.
            PaidInvoiceRelations = new HashSet<PaidInvoiceRelation>();
        }

        public double PaymentID { get; set; }
        public string CaseID { get; set; }
        public string PmtType { get; set; }
        public DateTime? PmtDate { get; set; }
        public double? PmtAmount { get; set; }
        public string PmtMethod { get; set; }
        public string PmtCardNo { get; set; }
        public string PmtCardExpDate { get; set; }
        public string PmtMemo { get; set; }
        public string PmtRefChqNo { get; set; }
        public string OhipRemittanceFileName { get; set; }
        public string OhipAccountingNumber { get; set; }
        public DateTime? RecordCreationDate { get; set; }
        public string UserName { get; set; }
        public string ComputerName { get; set; }
        public bool? IsAutoPaymentDistribution { get; set; }
        public string ModuleName { get; set; }
        public string ServiceCode { get; set; }
        public virtual Client_Case Client_Case { get; set; }
        /// <summary>
        /// Virtual so that Entity Framework can lazy-load the related invoice links.
        /// </summary>
        public virtual ICollection<PaidInvoiceRelation> PaidInvoiceRelations { get; set; }
    }
}
