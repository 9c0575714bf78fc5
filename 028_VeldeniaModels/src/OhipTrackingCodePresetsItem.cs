/*
 * Joins one OhipTrackingCodePreset to one OhipServiceCode through two non-nullable int ids. Each
 * id is paired with a virtual navigation property to its entity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class OhipTrackingCodePresetsItem
	{
		public int Id { get; set; }

		public int OhipTrackingCodePresetId { get; set; }

		public int OhipServiceCodeId { get; set; }

		public virtual OhipServiceCode OhipServiceCode { get; set; }
		public virtual OhipTrackingCodePreset OhipTrackingCodePreset { get; set; }
	}
}
