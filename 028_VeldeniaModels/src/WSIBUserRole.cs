/*
 * Holds one WSIB user role: an id, its name in UserRole, and bool permission flags. The flags
 * cover deleting drafts, creating, submitting, previewing and voiding invoices, editing memos,
 * audit log previews, user management, and configuring providers, codes and provider types. Users
 * link to it through WSIBUserParameter, the same type that User.WSIBUserParameters holds.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class WSIBUserRole : IUserRole
    {
        /// <summary>
        /// Starts the parameter set empty, so it is non-null on a new role.
        /// </summary>
        public WSIBUserRole()
        {
            this.WSIBUserParameters = new HashSet<WSIBUserParameter>();
        }
    
        public int Id { get; set; }
        public string UserRole { get; set; }
        public bool DeleteDraft { get; set; }
        public bool CreateInvoice { get; set; }
        public bool SubmitInvoice { get; set; }
        public bool Preview { get; set; }
        public bool VoidInvoice { get; set; }
        public bool PreviewDocumentAuditLog { get; set; }
        public bool PreviewModuleAuditLog { get; set; }
        public bool ConfigureProviders { get; set; }
        public bool ManageUsers { get; set; }
        public bool ConfigureDeliveryAndLocationCodes { get; set; }
        public bool ConfigureProviderTypes { get; set; }
        public bool ConfigureServiceCodes { get; set; }
        public bool ConfigureResponseExplanationCodes { get; set; }
        public bool EditMemo { get; set; }
    
        public virtual ICollection<WSIBUserParameter> WSIBUserParameters { get; set; }
    }
}
