/*
 * Stores a rule for one OhipSpecialityCode as an integer OperationId with two string values. The
 * class only holds them and does not evaluate the rule.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class OhipSpecialityCodeRule
	{
		public int Id { get; set; }

		public int SpecialityCodeId { get; set; }

		public int OperationId { get; set; }

		public string Value1 { get; set; }

		public string Value2 { get; set; }

		public virtual OhipSpecialityCode OhipSpecialityCode { get; set; }
	}
}
