/*
 * Holds a province's nullable decimal ProvID and code, its Province, and its set of
 * OhipPrnValidationRule items. The constructor starts that set empty, so rules can be added to a
 * new instance without a null check.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class OhipProvince
	{
		public OhipProvince()
		{
			OhipPrnValidationRules = new HashSet<OhipPrnValidationRule>();
		}

		public int OhipProvinceId { get; set; }

		public decimal? ProvID { get; set; }

		public string ProvCode { get; set; }

		public virtual ICollection<OhipPrnValidationRule> OhipPrnValidationRules { get; set; }
		public virtual Province Province { get; set; }
	}
}
