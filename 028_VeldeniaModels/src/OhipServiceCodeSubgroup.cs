/*
 * Represents a subgroup of service codes under one parent group, exposed through the same group
 * interface with IsGroup fixed to false. CompositionGroupName edits SubgroupName and notifies
 * under both names. IsSelected is a selection flag that is not stored. Clone returns a shallow
 * copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class OhipServiceCodeSubgroup : AbstractEntity, IOhipServiceCodeGroup, ICloneable
    {
        public OhipServiceCodeSubgroup()
        {
            OhipServiceCodes = new HashSet<OhipServiceCode>();
        }

        public int SubgroupId { get; set; }
        public bool Enabled { get; set; }
        public int GroupId { get; set; }
        public string SubgroupName { get; set; }

        public virtual OhipServiceCodeGroup OhipServiceCodeGroup { get; set; }
        public virtual ICollection<OhipServiceCode> OhipServiceCodes { get; set; }


        #region Dynamic

        [NotMapped]
        public bool IsGroup => false;

        [NotMapped]
        public string GroupName => OhipServiceCodeGroup.GroupName;

        [NotMapped]
        public string CompositionGroupName
        {
            get { return SubgroupName; }
            set
            {
                if (SubgroupName == value) return;
                SubgroupName = value;
                RaisePropertyChanged(nameof(CompositionGroupName));
                RaisePropertyChanged(nameof(SubgroupName));
            }
        }

        private bool _isSelected;
        [NotMapped]
        public bool IsSelected
        {
            get { return _isSelected; }
            // Unlike CompositionGroupName, this setter notifies even when the value does not
            // change.
            set { _isSelected = value; RaisePropertyChanged(nameof(IsSelected)); }
        }

        public object Clone()
        {
            // The copy shares the parent group and the same OhipServiceCodes set, so a code added
            // through one shows in the other; IsSelected carries over.
            return this.MemberwiseClone();
        }

        #endregion

    }
}
