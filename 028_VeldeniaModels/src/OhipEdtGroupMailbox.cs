/*
 * Stores one group mailbox's credentials, group and master numbers, enabled flag and the outcome
 * of its last validation, and links it to a service locator and a set of mailboxes. Members
 * excluded from mapping adapt it for editing: NotifyMOHPassword and NotifyIsValid write through to
 * stored fields and raise change notifications via the base class. CanValidate and CanDelete
 * report whether their conditions hold, and CanValidate needs ConfirmPassword set to the same
 * password first.
 */
using System.Linq;
using Veldenia.Models.AbstractLayer;
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
	public class OhipEdtGroupMailbox : AbstractEntity, IOhipEdtMailbox
	{
		public OhipEdtGroupMailbox()
		{
			this.OhipEdtMailboxes = new HashSet<OhipEdtMailbox>();
		}

		public int Id { get; set; }
		public bool Enabled { get; set; }
		public bool? IsValid { get; set; }
		public DateTime? DateValidation { get; set; }
		public Int16? AttemptCounter { get; set; }
		public string MOHUserId { get; set; }
		public string MOHPassword { get; set; }
		public string GroupNumber { get; set; }
		public int? ServiceLocatorId { get; set; }
		public string MasterNumber { get; set; }
		public string GroupName { get; set; }


		public virtual OhipServiceLocator OhipServiceLocator { get; set; }
		public virtual ICollection<OhipEdtMailbox> OhipEdtMailboxes { get; set; }

		#region Dynamic

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string ProviderName => string.Empty;   // not available
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string RegistrationNumber => string.Empty;     // not available

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string NotifyMOHPassword
		{
			get { return MOHPassword; }
			set
			{
				// Assigning the current value returns early, so no notification fires for an
				// unchanged password.
				if (MOHPassword == value) return;
				MOHPassword = value;
				RaisePropertyChanged(nameof(NotifyMOHPassword));
			}
		}

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string ConfirmPassword { get; set; }

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public bool CanValidate => !string.IsNullOrEmpty(MOHUserId) && !string.IsNullOrEmpty(MOHPassword)
			&& MOHPassword == ConfirmPassword
			&& !string.IsNullOrEmpty(GroupNumber);

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public bool NotifyIsValid
		{
			// A null IsValid reads as false, so a mailbox never validated reads the same as one
			// that failed.
			get { return IsValid ?? false; }
			set
			{
				// A stored null never equals either value, so the first assignment always stamps
				// the time and updates the counter.
				if (IsValid == value && value) return;
				IsValid = value;
				// Every change of validity and every failure stamps the local time. Setting true
				// again returns early and leaves the stamp and counter alone.
				DateValidation = DateTime.Now;
				// A success clears the counter. Each failure adds one starting from zero, so two
				// failures in a row give 2.
				AttemptCounter = value ? null : (short?)((AttemptCounter ?? 0) + 1);
				RaisePropertyChanged(nameof(NotifyIsValid));
				// AttemptCounter is announced by name as well, since this setter changed it and it
				// raises nothing of its own.
				RaisePropertyChanged(nameof(AttemptCounter));
			}
		}


		public static string EmptyGroupNumber => "0000";

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public bool CanDelete => !Enabled && !OhipEdtMailboxes.Any();

		#endregion
	}
}
