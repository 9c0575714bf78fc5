/*
 * Holds a group of injury codes. The constructor starts InjuryCodes as an empty HashSet, so codes
 * can be added to a new group without a null check, though the public setter can still replace the
 * set.
 */
namespace Veldenia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class InjuryCodesGroup
    {
        public InjuryCodesGroup()
        {
            this.InjuryCodes = new HashSet<InjuryCode>();
        }
        public double InjuryGroupID { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
    
        public virtual ICollection<InjuryCode> InjuryCodes { get; set; }
    }
}
