/*
 * Links one OhipEdtMailboxSpeciality to an optional OhipDiagnosticCode through id properties
 * paired with virtual navigation properties. A null DiagnosticCodeId leaves the diagnostic-code
 * side unset.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class OhipEdtMailboxDiagnosticCodeRelation
	{
		public int Id { get; set; }

		public int? DiagnosticCodeId { get; set; }

		public int OhipEdtMailboxSpecialityId { get; set; }

		public virtual OhipDiagnosticCode OhipDiagnosticCode { get; set; }
		public virtual OhipEdtMailboxSpeciality OhipEdtMailboxSpeciality { get; set; }
	}
}
