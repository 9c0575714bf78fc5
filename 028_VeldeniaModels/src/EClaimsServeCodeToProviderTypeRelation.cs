/*
 * Join entity linking a service code, whose key is a double, to a staff type, with mapped foreign
 * keys and navigations. The class also has one unmapped wrapper that replaces the StaffType
 * navigation and raises a change notification.
 */
using Veldenia.Models.AbstractLayer;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.Enums;

namespace Veldenia.Models
{
    #region Properties Declarations
    public partial class EClaimsServeCodeToProviderTypeRelation : AbstractEntity
    {

        public int ID { get; set; }
        public double ServiceCodeID { get; set; }
        public int StaffTypeID { get; set; }

        #region Not Mapped Properties

        /// <summary>
        /// Assigns only the navigation and raises a notification under the wrapper's name;
        /// StaffTypeID is not touched by this setter.
        /// </summary>
        [NotMapped]
        public StaffType NotifyStaffType
        {
            get { return StaffType; }
            set
            {
                StaffType = value;
                RaisePropertyChanged(nameof(NotifyStaffType));
            }
        }
        #endregion

        #region Navigation Properties

        public virtual StaffType StaffType { get; set; }
        public virtual ServiceCode ServiceCode { get; set; }

        #endregion
    }
    #endregion
}
