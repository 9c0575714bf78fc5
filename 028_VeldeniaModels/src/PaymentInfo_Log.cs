/*
 * Snapshot of a payment's case, date, amount, method, reference, card fields and type, tagged with
 * its own decimal RecordID and a non-nullable RecordDateTime. It also stores the user name,
 * computer name and an EventType string. PaymentID is non-nullable, while the payment date and
 * amount may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class PaymentInfo_Log
	{
		public decimal RecordID { get; set; }

		public DateTime RecordDateTime { get; set; }

		public double PaymentID { get; set; }

		public string CaseID { get; set; }

		public DateTime? PmtDate { get; set; }

		public double? PmtAmount { get; set; }

		public string PmtMethod { get; set; }

		public string PmtRefChqNo { get; set; }

		public string PmtCardNo { get; set; }

		public string PmtCardExpDate { get; set; }

		public string UserName { get; set; }

		public string ComputerName { get; set; }

		public string EventType { get; set; }

		public string PmtType { get; set; }
	}
}
