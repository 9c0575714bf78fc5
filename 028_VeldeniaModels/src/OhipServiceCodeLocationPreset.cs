/*
 * Describes a preset of service locations through a description and a set of preset items, and
 * lists the service codes that use it. ServiceLocatorsList joins the items' locator codes with
 * commas. CanDelete is true only when no service code refers to the preset.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Veldenia.Models.AbstractLayer;
using System.Collections.Generic;

namespace Veldenia.Models
{
	public class OhipServiceCodeLocationPreset : AbstractEntity
	{
		public OhipServiceCodeLocationPreset()
		{
			this.OhipServiceCodeLocationPresetsItems = new HashSet<OhipServiceCodeLocationPresetsItem>();
			this.OhipServiceCodes = new HashSet<OhipServiceCode>();
		}

		public int Id { get; set; }
		public string Description { get; set; }

		public virtual ICollection<OhipServiceCodeLocationPresetsItem> OhipServiceCodeLocationPresetsItems { get; set; }
		public virtual ICollection<OhipServiceCode> OhipServiceCodes { get; set; }

		#region Dynamic

		[NotMapped]
		public string ServiceLocatorsList => string.Join(", ", OhipServiceCodeLocationPresetsItems.Select(item => item?.OhipServiceLocator?.ServiceLocatorCode ));

		[NotMapped]
		public bool CanDelete => !OhipServiceCodes.Any();

		#endregion
	}

}
