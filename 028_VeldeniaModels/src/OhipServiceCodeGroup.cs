/*
 * Extends the OHIP service code group so it can fill the same IOhipServiceCodeGroup slot as a
 * subgroup: IsGroup marks it as a group, and SubgroupName stays null. It also adds a selection
 * flag, a name alias that notifies both names, a comma-joined subgroup list and a delete check.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public partial class OhipServiceCodeGroup: AbstractEntity, IOhipServiceCodeGroup
    {
        /// <summary>
        /// New groups start with empty collections, so SubgroupList and CanDelete work on them.
        /// </summary>
        public OhipServiceCodeGroup()
        {
            this.OhipServiceCodeSubgroups = new HashSet<OhipServiceCodeSubgroup>();
            this.OhipServiceCodes = new HashSet<OhipServiceCode>();
        }
    
        public int GroupId { get; set; }
        public bool Enabled { get; set; }
        public string GroupName { get; set; }

        public virtual ICollection<OhipServiceCodeSubgroup> OhipServiceCodeSubgroups { get; set; }
        public virtual ICollection<OhipServiceCode> OhipServiceCodes { get; set; }

        #region member

        [NotMapped]
        public bool IsGroup
        {
            get
            {
                return true;
            }
        }
        private bool _isSelected;
        [NotMapped]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Raises a change on every assignment, even when the value is unchanged.
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        [NotMapped]
        public string SubgroupName { get; }

        [NotMapped]
        public string CompositionGroupName
        {
            get
            {
                return GroupName;
            }
            set
            {
                if (GroupName == value)
                    return;
                GroupName = value;
                RaisePropertyChanged("CompositionGroupName");
                RaisePropertyChanged("GroupName");
            }
        }

        [NotMapped]
        public string SubgroupList
        {
            get
            {
                // Subgroups named X and Y give "X, Y"; no subgroups give an empty string.
                var arr = OhipServiceCodeSubgroups.Select(item => item.SubgroupName).ToArray();
                return string.Join(", ",arr);
            }
        }

        [NotMapped]
        public bool CanDelete
        {
            get
            {
                // Depends only on subgroups; attached service codes are not counted.
                return !OhipServiceCodeSubgroups.Any();
            }
        }
        #endregion
    }
}
