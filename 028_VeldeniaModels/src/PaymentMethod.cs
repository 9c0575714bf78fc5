/*
 * Describes a payment method keyed by the string PaymentMethod1, with an optional short status, a
 * description and the IseClaimDefault flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class PaymentMethod
	{
		public string PaymentMethod1 { get; set; }

		public short? Status { get; set; }
		public string Description { get; set; }

		public bool IseClaimDefault { get; set; }
	}
}
