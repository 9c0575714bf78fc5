/*
 * Holds a licensing body with a reference name, description, OID root and availability flag, and
 * links it to staff types and provider registrations.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class EClaimsLicensingBody
    {
        /// <summary>
        /// Both collections start as empty sets, so they are non-null on a new instance.
        /// </summary>
        public EClaimsLicensingBody()
        {
            this.StaffTypes = new HashSet<StaffType>();
            this.eClaimsProviderRegistrations = new HashSet<eClaimsProviderRegistration>();
        }
    
        public int ID { get; set; }
        public string ReferenceName { get; set; }
        public string Description { get; set; }
        public string OidRoot { get; set; }
        public bool IsAvailable { get; set; }
    
        public virtual ICollection<StaffType> StaffTypes { get; set; }
        public virtual ICollection<eClaimsProviderRegistration> eClaimsProviderRegistrations { get; set; }
    }
}
