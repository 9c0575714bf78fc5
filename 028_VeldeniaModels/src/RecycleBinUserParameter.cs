/*
 * Models recycle bin permissions. Each role carries preview, restore, delete and manage-users
 * flags. Each user parameter row points to one role through RoleId and to one User.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
	public class RecycleBinUserParameter
	{
		public int Id { get; set; }
		public string UserName { get; set; }
		public int RoleId { get; set; }
		public bool IsAvailable { get; set; }
		public virtual RecycleBinUserRole RecycleBinUserRole { get; set; }
		public virtual User User { get; set; }
	}

	public class RecycleBinUserRole
	{
		public RecycleBinUserRole()
		{
			// Starting with an empty set means the collection is never null after construction.
			RecycleBinUserParameters = new HashSet<RecycleBinUserParameter>();
		}

		public int Id { get; set; }
		public string UserRole { get; set; }
		public bool PreviewFile { get; set; }
		public bool RestoreFile { get; set; }
		public bool DeleteFile { get; set; }
		public bool ManageUsers { get; set; }

		/// <summary>
		/// ForeignKey marks RoleId on the parameter class as the key joining parameters to this
		/// role.
		/// </summary>
		[ForeignKey("RoleId")]
		public virtual ICollection<RecycleBinUserParameter> RecycleBinUserParameters { get; set; }
	}
}
