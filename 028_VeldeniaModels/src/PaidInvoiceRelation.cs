/*
 * Pairs a payment with an invoice and an amount, using nullable double ids and amount. It adds
 * virtual navigation properties to PaymentInfo and InvoceGeneralInfo.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class PaidInvoiceRelation
	{
		public double? PaymentID { get; set; }
		public double? InvoiceID { get; set; }
		public double? PaidAmount { get; set; }
		public int Id { get; set; }

		public virtual InvoceGeneralInfo InvoceGeneralInfo { get; set; }
		public virtual PaymentInfo PaymentInfo { get; set; }
	}
}
