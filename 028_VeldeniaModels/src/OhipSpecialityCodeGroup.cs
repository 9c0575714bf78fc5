/*
 * Adds two unmapped checks to the OHIP speciality code group: it can be disabled only when it
 * holds no speciality codes, and deleted only when it is also already disabled.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Veldenia.Models
{
    public partial class OhipSpecialityCodeGroup
    {
        /// <summary>
        /// The set starts empty so both checks work on a new group.
        /// </summary>
        public OhipSpecialityCodeGroup()
        {
            this.OhipSpecialityCodes = new HashSet<OhipSpecialityCode>();
        }
    
        public int GroupId { get; set; }
        public bool Enabled { get; set; }
        public string GroupName { get; set; }

        public virtual ICollection<OhipSpecialityCode> OhipSpecialityCodes { get; set; }
        #region member
        [NotMapped]
        public bool CanDisable
        {
            get
            {
                return !OhipSpecialityCodes.Any();
            }
        }

        [NotMapped]
        public bool CanDelete
        {
            get
            {
                return !Enabled && !OhipSpecialityCodes.Any();
            }
        }
        #endregion
    }
}
