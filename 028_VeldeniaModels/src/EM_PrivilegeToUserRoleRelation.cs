/*
 * Join row linking one user role to one privilege by their IDs, with navigation properties to both
 * ends.
 */
namespace Veldenia.Models
{
    public class EM_PrivilegeToUserRoleRelation
    {
        public int Id { get; set; }
        public int UserRoleId { get; set; }
        public int PrivilegeId { get; set; }

        public virtual EM_Privilege EM_Privilege { get; set; }
        public virtual EM_UserRole EM_UserRole { get; set; }
    }
}
