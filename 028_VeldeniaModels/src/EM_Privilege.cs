/*
 * Represents one privilege with a textual PermissionType, linked to user roles through a
 * collection of relation entities that the constructor starts as an empty set. The string
 * constants give fixed privilege names, so code can refer to them without repeating the literal
 * text.
 */
using System.Collections.Generic;

namespace Veldenia.Models {
    public class EM_Privilege : Models.AbstractLayer.AbstractEntity
    {
        public EM_Privilege()
        {
            this.EM_PrivilegeToUserRoleRelation = new HashSet<EM_PrivilegeToUserRoleRelation>();
        }

        public const string ConfigureSmsServerSettings = "Configure SMS server settings";
        public const string ConfigureMailServerSettings = "Configure mail server settings";
        public const string ManageeBroadcastUsers = "Manage eBroadcast users";
        public const string ConfigureNotifications = "Configure notifications";
        public const string BrowseAndSearchQueueLog = "Browse and search queue log";
        public const string CreateAndManageSmsBroadcasts = "Create and manage SMS broadcasts";
        public const string CreateAndManageEmailBroadcasts = "Create and manage Email broadcasts";
        public const string CreateAndManageTemplates = "Create and manage Templates";
        public const string OnlyViewBroadcasts = "Only view broadcasts";

        /// <summary>
        /// Id and PermissionType are the privilege's own data, and roles are reached only through
        /// the relation collection.
        /// </summary>
        public int Id { get; set; }
        public string PermissionType { get; set; }

        public virtual ICollection<EM_PrivilegeToUserRoleRelation> EM_PrivilegeToUserRoleRelation { get; set; }
    }
}
