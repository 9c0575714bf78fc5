using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// Invoice document of type B.
    /// </summary>
    [System.Serializable]
    public class OCF21bDocument : DocumentBase
    {
        /// <summary>
        /// Document number of the approved plan this invoice refers to, settable like the
        /// property in OCF21cDocument.
        /// </summary>
        public string HCAI_Plan_Document_Number { get; set; }

        /// <summary>
        /// Information about the invoice and services rendered
        /// </summary>
        public InvoiceInformationOCF21 InvoiceInformation { get; set; } = new InvoiceInformationOCF21();

        /// <summary>
        /// Account activity between dates
        /// </summary>
        public AccountActivityOCF21 AccountActivity { get; set; }

        /// <summary>
        /// Details of the attendant care services provided
        /// </summary>
        public PreviouslyApprovedGoodsAndServicesOCF21 PreviouslyApprovedGoodsAndServices { get; set; } = new PreviouslyApprovedGoodsAndServicesOCF21();

        /// <summary>
        /// Amounts paid or payable from other sources
        /// </summary>
        public OtherInsuranceAmountsOCF21 OtherInsuranceAmounts { get; set; } = new OtherInsuranceAmountsOCF21();

        /// <summary>
        /// Summary of account related to this invoice
        /// </summary>
        public InsurerTotalsOCF21B InsurerTotals { get; set; } = new InsurerTotalsOCF21B();

        /// <summary>
        /// Reimbursable good and services details
        /// </summary>
        public IList<ReimbursableGoodsAndServicesOCF21B> ReimbursableGoodsAndServices { get; set; } = new List<ReimbursableGoodsAndServicesOCF21B>();

        /// <summary>
        /// Injuries and sequelae that this invoice is for
        /// </summary>
        public IList<InjuriesAndSequelaeOCF> InjuriesAndSequelaes { get; set; } = new List<InjuriesAndSequelaeOCF>();

        /// <summary>
        /// HCAI attribute name: "OtherInformation"
        /// Format string [1..36000]
        /// </summary>
        public string OtherInformation { get; set; }

        /// <summary>
        /// Version 5 replaces the base value of 6 after the base constructor has run.
        /// </summary>
        public OCF21bDocument()
        {
            OCFVersion = 5;
            HCAI_Document_Type = DocumentType.OCF21B;
        }
    }
}
