/*
 * A named role whose users are reached through Users, which the constructor creates empty.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class EXRC_UserRole
    {
        public EXRC_UserRole()
        {
            this.Users = new HashSet<User>();
        }

        public int Id { get; set; }
        public string UserRole { get; set; }

        public virtual ICollection<User> Users { get; set; }
    }
}
