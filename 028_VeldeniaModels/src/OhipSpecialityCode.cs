/*
 * Extends the OHIP speciality code entity with unmapped members used for editing. Disable and
 * delete checks depend on linked EDT mailbox specialities. Group supplies the group name used for
 * sorting, and NotifyGroup is a notifying group reference. NotifyOhipSpecialityCodeRules is an
 * observable view over the speciality rules, whose edits are passed, with
 * RemovedOhipSpecialityCodeRules, to the base OnCollectionChanged.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Collections.ObjectModel;
using Veldenia.Models.Attributes;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public partial class OhipSpecialityCode : AbstractEntity
    {
        /// <summary>
        /// Starts the collections empty so CanDisable, CanDelete and the rule view have something
        /// to read on a new code.
        /// </summary>
        public OhipSpecialityCode()
        {
            this.ClientCaseCharges = new HashSet<ClientCaseCharge>();
            this.OhipEdtMailboxSpecialities = new HashSet<OhipEdtMailboxSpeciality>();
            this.OhipSpecialityCodeRules = new HashSet<OhipSpecialityCodeRule>();
        }
    
        public int Id { get; set; }
        public bool Enabled { get; set; }
        public int GroupId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }

        public virtual ICollection<ClientCaseCharge> ClientCaseCharges { get; set; }
        public virtual ICollection<OhipEdtMailboxSpeciality> OhipEdtMailboxSpecialities { get; set; }
        public virtual OhipSpecialityCodeGroup OhipSpecialityCodeGroup { get; set; }
        public virtual ICollection<OhipSpecialityCodeRule> OhipSpecialityCodeRules { get; set; }

        #region member
        [NotMapped]
        public bool CanDisable
        {
            get
            {
                // Disabling is allowed only when no EDT mailbox speciality refers to this code.
                return !OhipEdtMailboxSpecialities.Any();
            }
        }

        [NotMapped]
        public bool CanDelete
        {
            get
            {
                // Deleting needs both conditions, already disabled and no mailbox speciality link;
                // client case charges are not checked.
                return !Enabled && !OhipEdtMailboxSpecialities.Any();
            }
        }
        
        [NotMapped]
        [Sort("OhipSpecialityCodeGroup.GroupName")]
        public string Group
        {
            get
            {
                // Null when no group is attached.
                return OhipSpecialityCodeGroup?.GroupName;
            }
        }

        [NotMapped]
        public OhipSpecialityCodeGroup NotifyGroup
        {
            get
            {
                return OhipSpecialityCodeGroup;
            }
            set
            {
                OhipSpecialityCodeGroup = value;
                RaisePropertyChanged("NotifyGroup");
            }
        }

        private ObservableCollection<OhipSpecialityCodeRule> _notifyOhipSpecialityCodeRules = null;
        [NotMapped]
        public ObservableCollection<OhipSpecialityCodeRule> NotifyOhipSpecialityCodeRules
        {
            get
            {
                // Created once from the rules present at the first read and then cached. The
                // handler passes each change event, together with the mapped collection and the
                // removed list, to the base class.
                if (_notifyOhipSpecialityCodeRules == null)
                {
                    _notifyOhipSpecialityCodeRules = new ObservableCollection<OhipSpecialityCodeRule>(OhipSpecialityCodeRules);
                    _notifyOhipSpecialityCodeRules.CollectionChanged += (sender, e) =>
                    {
                        OnCollectionChanged<OhipSpecialityCodeRule>(e, OhipSpecialityCodeRules, RemovedOhipSpecialityCodeRules);
                    };
                }
                return _notifyOhipSpecialityCodeRules;
            }
        }
        [NotMapped]
        public List<OhipSpecialityCodeRule> RemovedOhipSpecialityCodeRules { get; set; } = new List<OhipSpecialityCodeRule>();

        #endregion

    }
}
