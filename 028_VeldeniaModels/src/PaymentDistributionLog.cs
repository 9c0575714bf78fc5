/*
 * Log entry for a payment-distribution change. It records a non-nullable ChangeDate, a
 * description, module and user name, and flags marking automatic and insurer distributions, plus a
 * navigation property to User.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class PaymentDistributionLog
	{
		public int Id { get; set; }

		public DateTime ChangeDate { get; set; }

		public string Description { get; set; }

		public bool IsAutoPaymentDistribution { get; set; }

		public string ModuleName { get; set; }

		public string UserName { get; set; }

		public bool IsInsurerPaymentDistribution { get; set; }

		public virtual User User { get; set; }
	}
}
