/*
 * Holds the header of one invoice or predetermination document: ids, case, date, amount, status,
 * sent and reply times, approved amounts, provider and patient names, and batch data. Members
 * excluded from mapping build display text. These are full provider and patient names, plus a
 * readable label for the two-letter reply status. Their Sort attributes name the stored columns to
 * order by instead.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class eClaimInvoiceAndPredeterminationHeader : AbstractEntity
    {
        public double Id { get; set; }
        public string DocumentId { get; set; }
        public string CaseID { get; set; }
        public System.DateTime? Date { get; set; }
        public double? Amount { get; set; }
        public short DocumentStatus { get; set; }
        public System.DateTime? Sent { get; set; }
        public System.DateTime? Replied { get; set; }
        public double? ApprovedAmount { get; set; }
        public string RequestType { get; set; }
        public string BillTo { get; set; }
        public string ResponseId { get; set; }
        public string ProviderFistName { get; set; }
        public string ProviderLastName { get; set; }
        public string PatientFistName { get; set; }
        public string PatientLastName { get; set; }
        public string RepliedStatus { get; set; }
        public double? ApprovedAmt { get; set; }
        public string DocumentComments { get; set; }
        public decimal? BatchNo { get; set; }
        public string InsuranceCompanyClaimId { get; set; }

        #region Dynamic

        [NotMapped]
        [Attributes.Sort("ProviderFistName, ProviderLastName")]
        public string Provider => ProviderFistName + " " + ProviderLastName;

        [NotMapped]
        [Attributes.Sort("PatientFistName, PatientLastName")]
        public string Patient => PatientFistName + " " + PatientLastName;

        [NotMapped]
        [Attributes.Sort("RepliedStatus")]
        public string ClarificationOfRepliedStatus
        {
            get
            {
                // Matching is exact and case-sensitive, so lowercase codes, null or any other
                // value give an empty string.
                switch (RepliedStatus)
                {
                    case "AA":
                        return "Partially Approved";
                    case "AR":
                        return "Not Approved";
                    case "AS":
                        return "Approved";
                    default:
                        return string.Empty;
                }
            }

        }
        #endregion
    }
}
