/*
 * Holds one eClaims user role: an id, its name in UserRole, and bool permission flags such as
 * CreatePredermination and SubmitPredermination. Other flags cover claim creation, submission and
 * voiding, deleting drafts and payments, previews, memos, audit logs and user management. The rest
 * cover configuring providers, insurers, licensing bodies, provider types, service codes and
 * payment distribution. Users link to it through eClaimsUserParameter, the type that
 * User.eClaimsUserParameters holds and User.IsEnabled reads.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eClaimsUserRole : IUserRole
    {
        /// <summary>
        /// Starts the parameter set empty, so it is non-null on a new role.
        /// </summary>
        public eClaimsUserRole()
        {
            this.eClaimsUserParameters = new HashSet<eClaimsUserParameter>();
        }
    
        public int Id { get; set; }
        public string UserRole { get; set; }
        public bool CreatePredermination { get; set; }
        public bool SubmitPredermination { get; set; }
        public bool DeleteDraft { get; set; }
        public bool CreateClaim { get; set; }
        public bool SubmitClaim { get; set; }
        public bool Preview { get; set; }
        public bool VoidClaim { get; set; }
        public bool EditMemo { get; set; }
        public bool PreviewDocumentAuditLog { get; set; }
        public bool PreviewModuleAuditLog { get; set; }
        public bool ConfigureProviders { get; set; }
        public bool ManageUsers { get; set; }
        public bool ConfigureParticipatingInsurers { get; set; }
        public bool ConfigureLicensingBodies { get; set; }
        public bool ConfigureProviderTypes { get; set; }
        public bool ConfigureServiceCodes { get; set; }
        public bool ConfigurePaymentDistribution { get; set; }
        public bool DeletePayment { get; set; }

        public virtual ICollection<eClaimsUserParameter> eClaimsUserParameters { get; set; }
    }
}
