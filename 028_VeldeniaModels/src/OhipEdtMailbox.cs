/*
 * Holds a provider's electronic mailbox credentials and validation state, optionally linked to a
 * group mailbox. For the MOH ID, user ID and password, the group's values take precedence over
 * this mailbox's own. For the master number and service locator, this mailbox's own values take
 * precedence over the group's. NotifyIsValid records each validation result, together with its
 * time and a failure count. CanValidate checks that the credentials are complete before a
 * validation attempt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class OhipEdtMailbox : AbstractEntity, IOhipEdtMailbox
    {
        [NotMapped]
        public OhipEdtGroupMailbox NotifyEdtGroupMailbox
        {
            get => OhipEdtGroupMailbox;
            set
            {
                if (OhipEdtGroupMailbox == value)
                {
                    return;
                }

                OhipEdtGroupMailbox = value;
                RaisePropertyChanged(nameof(NotifyEdtGroupMailbox));
            }
        }

        [NotMapped]
        public string GroupNumber => OhipEdtGroupMailbox?.GroupNumber ?? OhipEdtGroupMailbox.EmptyGroupNumber;

        [NotMapped]
        public string GroupName => OhipEdtGroupMailbox?.GroupName;

        [NotMapped]
        public string ProviderName => Resource?.staff_name;

        /// <summary>
        /// Uses the linked group's validity, and uses this mailbox's own IsValid when the group
        /// yields no value.
        /// </summary>
        [NotMapped]
        public bool? IsValidMailbox => OhipEdtGroupMailbox?.IsValid ?? IsValid;

        /// <summary>
        /// Only disabled mailboxes can be deleted.
        /// </summary>
        [NotMapped]
        public bool CanDelete => !Enabled;

        [NotMapped]
        public string NotifyMOHPassword
        {
            get => MOHPassword;
            set
            {
                if (MOHPassword == value)
                {
                    return;
                }

                MOHPassword = value;
                RaisePropertyChanged(nameof(NotifyMOHPassword));
            }
        }

        /// <summary>
        /// Unmapped and used only by CanValidate to compare against MOHPassword.
        /// </summary>
        [NotMapped]
        public string ConfirmPassword { get; set; }

        [NotMapped]
        public bool NotifyIsValid
        {
            get => IsValid ?? false;
            set
            {
                // Skips only a repeated success; setting false again still counts another failure,
                // and setting true when IsValid is null still records the time.
                if (IsValid == value && value)
                {
                    return;
                }

                IsValid = value;
                // Each change of validity and each failure records the time and updates the
                // counter. A success clears the counter, and each failure adds one to it, starting
                // from 1 when it was null.
                DateValidation = DateTime.Now;

                if (value)
                {
                    AttemptCounter = null;
                }
                else
                {
                    // For example, the sequence failure, failure, success leaves the counter at 1,
                    // then 2, then null.
                    AttemptCounter = (short)((AttemptCounter ?? 0) + 1);
                }

                RaisePropertyChanged(nameof(NotifyIsValid));
                // DateValidation also changes here but raises no change event.
                RaisePropertyChanged(nameof(AttemptCounter));
            }
        }

        /// <summary>
        /// Requires a user ID, a non-empty password with an exactly matching confirmation, and a
        /// registration number.
        /// </summary>
        [NotMapped]
        public bool CanValidate =>
            !string.IsNullOrEmpty(MOHUserId)
            && !string.IsNullOrEmpty(MOHPassword)
            && MOHPassword == ConfirmPassword
            && !string.IsNullOrEmpty(RegistrationNumber)
            ;

        /// <summary>
        /// This mailbox's own master number wins, and the group's is used only when the own value
        /// is null.
        /// </summary>
        [NotMapped]
        public string CompositionMasterNumber => MasterNumber ?? OhipEdtGroupMailbox?.MasterNumber;

        [NotMapped]
        public OhipServiceLocator CompositionOhipServiceLocator => OhipServiceLocator ?? OhipEdtGroupMailbox?.OhipServiceLocator;

        public string GetMohId()
        {
            // The opposite precedence to the master number: the group number wins, and the own
            // registration number is used only without a group.
            return OhipEdtGroupMailbox?.GroupNumber ?? RegistrationNumber;
        }

        public string GetUserId()
        {
            return OhipEdtGroupMailbox?.MOHUserId ?? MOHUserId;
        }

        public string GetUserPassword()
        {
            return OhipEdtGroupMailbox?.MOHPassword ?? MOHPassword;
        }

        public OhipEdtMailbox()
        {
            // Collections are created so that navigation lists are never null on new instances.
            ClientCaseCharges = new HashSet<ClientCaseCharge>();
            OhipEdtMailboxSpecialities = new HashSet<OhipEdtMailboxSpeciality>();
            McedtClaimFileBatches = new HashSet<McedtClaimFileBatch>();
        }

        public int Id { get; set; }
        public bool Enabled { get; set; }
        public string ResourceId { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? DateValidation { get; set; }
        public short? AttemptCounter { get; set; }
        public string MOHUserId { get; set; }
        public string MOHPassword { get; set; }
        public int? ServiceLocatorId { get; set; }
        public string MasterNumber { get; set; }
        public int? GroupId { get; set; }
        public string RegistrationNumber { get; set; }

        public virtual ICollection<ClientCaseCharge> ClientCaseCharges { get; set; }
        public virtual OhipEdtGroupMailbox OhipEdtGroupMailbox { get; set; }
        public virtual OhipServiceLocator OhipServiceLocator { get; set; }
        public virtual ICollection<OhipEdtMailboxSpeciality> OhipEdtMailboxSpecialities { get; set; }
        public virtual ICollection<McedtClaimFileBatch> McedtClaimFileBatches { get; set; }
        public virtual Resource Resource { get; set; }
    }
}
