/*
 * Joins one OhipServiceCodeLocationPreset to one OhipServiceLocator. Both ids are non-nullable
 * ints, so every item names both ends, each with a virtual navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class OhipServiceCodeLocationPresetsItem
	{
		public int Id { get; set; }

		public int ServiceCodeLocationPresetId { get; set; }

		public int ServiceLocatorID { get; set; }

		public virtual OhipServiceCodeLocationPreset OhipServiceCodeLocationPreset { get; set; }
		public virtual OhipServiceLocator OhipServiceLocator { get; set; }
	}
}
