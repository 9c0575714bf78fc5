/*
 * A named user role with the users holding it and its privileges. The privileges are reached
 * through the EM_PrivilegeToUserRoleRelation join rows, not directly.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class EM_UserRole
    {
        /// <summary>
        /// Starts both collections empty, so neither is null on a new instance.
        /// </summary>
        public EM_UserRole()
        {
            this.EM_PrivilegeToUserRoleRelation = new HashSet<EM_PrivilegeToUserRoleRelation>();
            this.Users = new HashSet<User>();
        }

        public int Id { get; set; }
        public string UserRole { get; set; }

        public virtual ICollection<EM_PrivilegeToUserRoleRelation> EM_PrivilegeToUserRoleRelation { get; set; }
        public virtual ICollection<User> Users { get; set; }
    }
}
