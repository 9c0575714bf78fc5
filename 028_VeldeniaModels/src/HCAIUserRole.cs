/*
 * Holds one HCAI user role: an id, its name in UserRole, and bool permission flags for submitting
 * and previewing documents, syncing OCFs, changing or locking HCAI status, account configuration,
 * user management and default module choice. Users link to it through HCAIUserParameter, the same
 * type that User.HCAIUserParameters holds.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class HCAIUserRole : IUserRole
    {
        /// <summary>
        /// Starts the parameter set empty, so it is non-null on a new role.
        /// </summary>
        public HCAIUserRole()
        {
            this.HCAIUserParameters = new HashSet<HCAIUserParameter>();
        }
    
        public int Id { get; set; }
        public string UserRole { get; set; }
        public bool SubmitDocument { get; set; }
        public bool PreviewDocumentSummary { get; set; }
        public bool PreviewDocumentAuditLog { get; set; }
        public bool PrintDocumentList { get; set; }
        public bool PreviewModuleAuditLog { get; set; }
        public bool SyncSingleOCFs { get; set; }
        public bool SyncOCFsInBulk { get; set; }
        public bool ChangeHCAIStatus { get; set; }
        public bool LockHCAIStatus { get; set; }
        public bool ConfigureHCAIAccount { get; set; }
        public bool ManageUsers { get; set; }
        public bool ChooseDefaultModule { get; set; }
    
        public virtual ICollection<HCAIUserParameter> HCAIUserParameters { get; set; }
    }
}
