/*
 * Links one OhipEdtMailboxSpeciality to an optional OhipServiceCode through id properties paired
 * with virtual navigation properties. A null ServiceCodeId leaves the service-code side unset.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class OhipEdtMailboxServiceCodeRelation
	{
		public int Id { get; set; }

		public int? ServiceCodeId { get; set; }

		public int OhipEdtMailboxSpecialityId { get; set; }

		public virtual OhipEdtMailboxSpeciality OhipEdtMailboxSpeciality { get; set; }
		public virtual OhipServiceCode OhipServiceCode { get; set; }
	}
}
