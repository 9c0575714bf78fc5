/*
 * Describes a code paired with its value, plus two collections linking the code to service code
 * groups and staff types.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class EClaimsSystemCode
    {
        /// <summary>
        /// Starts both collections as empty sets, so callers can add to them on a new instance
        /// without a null check.
        /// </summary>
        public EClaimsSystemCode()
        {
            this.ServiceCodesGroups = new HashSet<ServiceCodesGroup>();
            this.StaffTypes = new HashSet<StaffType>();
        }

        public string Code { get; set; }
        public string CodeValue { get; set; }

        public virtual ICollection<ServiceCodesGroup> ServiceCodesGroups { get; set; }
        public virtual ICollection<StaffType> StaffTypes { get; set; }
    }
}
