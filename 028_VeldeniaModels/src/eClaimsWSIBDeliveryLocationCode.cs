/*
 * A delivery location code with its description and an availability flag, linked to provider
 * registrations and business centres.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eClaimsWSIBDeliveryLocationCode
    {
        /// <summary>
        /// Both collections start empty, so items can be added without a null check.
        /// </summary>
        public eClaimsWSIBDeliveryLocationCode()
        {
            this.eClaimsWSIBProviderRegistrations = new HashSet<eClaimsWSIBProviderRegistration>();
            this.Business_Center = new HashSet<Business_Center>();
        }

        public string Code { get; set; }
        public string CodeDescription { get; set; }
        /// <summary>
        /// A plain bool, so every code is either available or not, with no unknown state.
        /// </summary>
        public bool IsAvailable { get; set; }
        public virtual ICollection<eClaimsWSIBProviderRegistration> eClaimsWSIBProviderRegistrations { get; set; }
        public virtual ICollection<Business_Center> Business_Center { get; set; }
    }
}
