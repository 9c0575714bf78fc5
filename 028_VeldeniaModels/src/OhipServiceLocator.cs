/*
 * Describes a service location with code, description, numeric status and two optional requirement
 * flags, linked to group mailboxes, preset items and mailboxes. IsAvailable maps Status to a
 * boolean, and FullName joins code and description. Both are excluded from mapping and tagged with
 * the stored columns to sort by.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
	public class OhipServiceLocator : AbstractEntity
	{
		public OhipServiceLocator()
		{
			OhipEdtGroupMailboxes = new HashSet<OhipEdtGroupMailbox>();
			OhipServiceCodeLocationPresetsItems = new HashSet<OhipServiceCodeLocationPresetsItem>();
			OhipEdtMailboxes = new HashSet<OhipEdtMailbox>();
		}

		public int ServiceLocatorID { get; set; }
		public string ServiceLocatorCode { get; set; }
		public string ServiceLocatorDescription { get; set; }
		public int Status { get; set; }
		public bool? Is_InPatientAdmDate_Required { get; set; }
		public bool? Is_MasterNumber_Required { get; set; }

		public virtual ICollection<OhipEdtGroupMailbox> OhipEdtGroupMailboxes { get; set; }
		public virtual ICollection<OhipServiceCodeLocationPresetsItem> OhipServiceCodeLocationPresetsItems { get; set; }
		public virtual ICollection<OhipEdtMailbox> OhipEdtMailboxes { get; set; }

		#region Dynamic

		[NotMapped]
		public bool IsSelected { get; set; }

		[NotMapped]
		[Attributes.Sort("Status")]
		public bool IsAvailable
		{
			// Only a Status of exactly 1 reads as available; a stored 2 reads as false, and
			// writing back replaces it with 0 or 1.
			get { return Status == 1; }
			set
			{
				Status = value ? 1 : 0;
				RaisePropertyChanged(nameof(IsAvailable));

			}
		}

		[NotMapped]
		[Attributes.Sort("ServiceLocatorCode, ServiceLocatorDescription")]
		public string FullName => ServiceLocatorCode + "-" + ServiceLocatorDescription;

		#endregion
	}
}
