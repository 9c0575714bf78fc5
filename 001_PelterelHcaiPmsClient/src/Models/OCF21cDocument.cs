using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// Invoice document of type C. AccountActivity is created up front here, while the type B
    /// invoice leaves it null.
    /// </summary>
    [System.Serializable]
    public class OCF21cDocument : DocumentBase
    {
        public string HCAI_Plan_Document_Number { get; set; }

        /// <summary>
        /// Information about the invoice and services rendered
        /// </summary>
        public InvoiceInformationOCF21 InvoiceInformation { get; set; } = new InvoiceInformationOCF21();

        /// <summary>
        /// HCAI attribute name: "PAFReimbursableFees_PAFType"
        /// </summary>
        public PAFTypeEnum PAFReimbursableFees_PAFType { get; set; }

        /// <summary>
        /// Amounts paid or payable from other sources
        /// </summary>
        public OtherInsuranceAmountsOCF21 OtherInsuranceAmounts { get; set; } = new OtherInsuranceAmountsOCF21();

        /// <summary>
        /// Account activity between dates
        /// </summary>
        public AccountActivityOCF21 AccountActivity { get; set; } = new AccountActivityOCF21();

        /// <summary>
        /// Summary of account related to this invoice
        /// </summary>
        public InsurerTotalsOCF21C InsurerTotals { get; set; } = new InsurerTotalsOCF21C();

        /// <summary>
        /// Details of the attendant care services provided
        /// </summary>
        public PreviouslyApprovedGoodsAndServicesOCF21 PreviouslyApprovedGoodsAndServices { get; set; } = new PreviouslyApprovedGoodsAndServicesOCF21();

        /// <summary>
        /// Injuries and sequelae that this invoice is for
        /// </summary>
        public IList<InjuriesAndSequelaeOCF> InjuriesAndSequelaes { get; set; } = new List<InjuriesAndSequelaeOCF>();

        /// <summary>
        /// Rendered goods and serices details
        /// </summary>
        public IList<RenderedGoodsAndServicesItemsOCF21C> RenderedGoodsAndServicesItems { get; set; } = new List<RenderedGoodsAndServicesItemsOCF21C>();

        /// <summary>
        /// Professional artistic and recreational Services (PAF) reimbursable fees
        /// </summary>
        public IList<PAFReimbursableFeesItemsOCF21C> PafReimbursableFeesItems { get; set; } = new List<PAFReimbursableFeesItemsOCF21C>();

        /// <summary>
        /// Other reimbursable details
        /// </summary>
        public IList<OtherReimbursableGoodsAndServicesItemsOCF21C> OtherReimbursableGoodsAndServicesItems { get; set; } = new List<OtherReimbursableGoodsAndServicesItemsOCF21C>();

        /// <summary>
        /// HCAI attribute name: "OtherInformation"
        /// Format string [1..36000]
        /// </summary>
        public string OtherInformation { get; set; }

        /// <summary>
        /// Runs after the base constructor and fixes the document type to OCF21C.
        /// </summary>
        public OCF21cDocument()
        {
            OCFVersion = 6;
            HCAI_Document_Type = DocumentType.OCF21C;
        }
    }
}
