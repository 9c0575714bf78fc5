/*
 * An entity linking a service code to a staff type by their IDs, with both related records as
 * navigation properties and a notifying wrapper for binding.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class EClaimsWSIBServeCodeToProviderTypeRelation : AbstractEntity
    {
        /// <summary>
        /// Writes through to StaffType and raises a change notification so bound views refresh.
        /// </summary>
        [NotMapped]
        public StaffType NotifyStaffType { get { return this.StaffType; } set { this.StaffType = value; RaisePropertyChanged("NotifyStaffType"); } }

        public int ID { get; set; }
        public double ServiceCodeID { get; set; }
        public int StaffTypeID { get; set; }
        public virtual StaffType StaffType { get; set; }
        public virtual ServiceCode ServiceCode { get; set; }
    }
}
