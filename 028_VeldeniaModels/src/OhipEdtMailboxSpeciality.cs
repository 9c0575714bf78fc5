/*
 * Links one specialty code to one mailbox, with its diagnostic and service code relations, and
 * adds in-memory values for display: a selection flag, a validity flag, a count and an amount.
 * Each of those four setters stores the value and then calls the inherited RaisePropertyChanged
 * with the property's name. IsActiveCharges is a plain property with no such call.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class OhipEdtMailboxSpeciality : AbstractEntity
    {
        public OhipEdtMailboxSpeciality()
        {
            // Relation collections start empty, so a new specialty can take relations without a
            // null check.
            OhipEdtMailboxDiagnosticCodeRelations = new HashSet<OhipEdtMailboxDiagnosticCodeRelation>();
            OhipEdtMailboxServiceCodeRelations = new HashSet<OhipEdtMailboxServiceCodeRelation>();
        }

        public int Id { get; set; }
        /// <summary>
        /// Plain ids kept next to the OhipSpecialityCode and OhipEdtMailbox navigations at the end
        /// of the class.
        /// </summary>
        public int SpecialityCodeId { get; set; }
        public int MailboxId { get; set; }

        /// <summary>
        /// Show if the speciality is Active
        /// </summary>
        [NotMapped]
        public bool IsActiveCharges { get; set; }

        private bool _isSelected;
        /// <summary>
        /// Is Selected
        /// </summary>
        [NotMapped]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // The string must match the property name exactly, so renaming the property
                // without changing it breaks the notification. The call is made even when the new
                // value equals the old one.
                RaisePropertyChanged("IsSelected");
            }
        }

        private bool _isMailboxValid;
        /// <summary>
        /// Is Valid without not used codes
        /// </summary>
        [NotMapped]
        public bool IsMailboxValid
        {
            get => _isMailboxValid;
            set
            {
                _isMailboxValid = value;
                RaisePropertyChanged("IsMailboxValid");
            }
        }

        private int _count;

        [NotMapped]
        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                RaisePropertyChanged("Count");
            }
        }

        private double? _amount;
        /// <summary>
        /// Amount
        /// </summary>
        [NotMapped]
        public double? Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                RaisePropertyChanged("Amount");
            }
        }

        public virtual OhipEdtMailbox OhipEdtMailbox { get; set; }
        public virtual OhipSpecialityCode OhipSpecialityCode { get; set; }
        public virtual ICollection<OhipEdtMailboxDiagnosticCodeRelation> OhipEdtMailboxDiagnosticCodeRelations { get; set; }
        public virtual ICollection<OhipEdtMailboxServiceCodeRelation> OhipEdtMailboxServiceCodeRelations { get; set; }
    }//class OhipEdtMailboxSpeciality
}
