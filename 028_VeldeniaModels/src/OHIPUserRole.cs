/*
 * Holds one OHIP user role: an id, its name in UserRole, and one bool per permission. The flags
 * cover submissions, including stale-dated ones, and previews of batch files, reports and audit
 * logs. They also cover configuration of EDT mailboxes, users, ICD, specialty, SLI and service
 * codes, payment programs, registration number rules and error codes. Users link to it through
 * OHIPUserParameter, the same type that User.OHIPUserParameters holds.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class OHIPUserRole : IUserRole
    {
        /// <summary>
        /// Starts the parameter set empty, so it is non-null on a new role.
        /// </summary>
        public OHIPUserRole()
        {
            this.OHIPUserParameters = new HashSet<OHIPUserParameter>();
        }
    
        public int Id { get; set; }
        public string UserRole { get; set; }
        public bool CreateSubmission { get; set; }
        public bool CreateStaleDatedSubmission { get; set; }
        public bool PreviewBatchFile { get; set; }
        public bool PreviewBatchEditReport { get; set; }
        public bool PreviewClaimErrorReport { get; set; }
        public bool PreviewRemittanceAdvice { get; set; }
        public bool PreviewBatchAuditLog { get; set; }
        public bool PreviewModuleAuditLog { get; set; }
        public bool ConfigureEDTMailBoxes { get; set; }
        public bool ManageUsers { get; set; }
        public bool ConfigureICDCodes { get; set; }
        public bool ConfigureProviderSpecialtyCodes { get; set; }
        public bool ConfigureSLI { get; set; }
        public bool ConfigureServiceCodes { get; set; }
        public bool ConfigurePaymentProgramAndPayee { get; set; }
        public bool ConfigurePatientRegistrationNumberValidationRules { get; set; }
        public bool ConfigureOHIPErrorCode { get; set; }

        public virtual ICollection<OHIPUserParameter> OHIPUserParameters { get; set; }
    }
}
