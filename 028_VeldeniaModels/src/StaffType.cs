/*
 * Holds a staff type with its codes and rate, plus eClaims and WSIB display settings. It links to
 * a licensing body, a system code, staff, and provider registrations. Two unmapped wrappers let
 * bound views edit the eClaims and WSIB display names, and each raises a change under its own
 * name. The constructor creates all five collection navigations, so they are non-null on a new
 * instance.
 */
using System;
using System.Collections.Generic;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class StaffType : AbstractEntity
    {
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string NotifyeClaimsDisplayName { 
            get => eClaimsDisplayName;
            set 
            { 
                eClaimsDisplayName = value;
                // The change is raised under the wrapper's name, so anything bound to
                // eClaimsDisplayName itself is not told. There is no equal-value check, so every
                // set raises.
                RaisePropertyChanged(nameof(NotifyeClaimsDisplayName));
            } 
        }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string NotifyeClaimsWsibDisplayName
        {
            get => eClaimsWsibDisplayName;
            set
            {
                eClaimsWsibDisplayName = value;
                // Behaves like the eClaims wrapper: there is no equal-value check, and a direct
                // write to eClaimsWsibDisplayName raises nothing.
                RaisePropertyChanged(nameof(NotifyeClaimsWsibDisplayName));
            }
        }        
        public StaffType()
        {
            this.EClaimsServeCodeToProviderTypeRelations = new HashSet<EClaimsServeCodeToProviderTypeRelation>();
            this.Staffs = new HashSet<Staff>();
            this.eClaimsProviderRegistrations = new HashSet<eClaimsProviderRegistration>();
            this.EClaimsWSIBServeCodeToProviderTypeRelations = new HashSet<EClaimsWSIBServeCodeToProviderTypeRelation>();
            this.eClaimsWSIBProviderRegistrations = new HashSet<eClaimsWSIBProviderRegistration>();
        }
    
        public int StaffTypeID { get; set; }
        public Nullable<short> StaffType1 { get; set; }
        public Nullable<short> Status { get; set; }
        public string Occupation { get; set; }
        public string ServiceType { get; set; }
        public string EHCCode { get; set; }
        public string MVACode { get; set; }
        public string OHIPCode { get; set; }
        public string WSIBCode { get; set; }
        public Nullable<double> MVARate { get; set; }
        public bool eClaimsIsAvailable { get; set; }
        public string eClaimsDisplayName { get; set; }
        public string eClaimsDescription { get; set; }
        public string eClaimsSystemCode { get; set; }
        /// <summary>
        /// This is nullable, so a staff type can have no licensing body id. It pairs by name with
        /// the EClaimsLicensingBody navigation below.
        /// </summary>
        public Nullable<int> EClaimsLicensingBodyId { get; set; }
        public bool eClaimsWsibIsAvailable { get; set; }
        public string eClaimsWsibDisplayName { get; set; }
        public string eClaimsWsibDescription { get; set; }
    
        public virtual EClaimsLicensingBody EClaimsLicensingBody { get; set; }
        public virtual ICollection<EClaimsServeCodeToProviderTypeRelation> EClaimsServeCodeToProviderTypeRelations { get; set; }
        public virtual EClaimsSystemCode EClaimsSystemCode1 { get; set; }
        public virtual ICollection<Staff> Staffs { get; set; }
        public virtual ICollection<eClaimsProviderRegistration> eClaimsProviderRegistrations { get; set; }
        public virtual ICollection<EClaimsWSIBServeCodeToProviderTypeRelation> EClaimsWSIBServeCodeToProviderTypeRelations { get; set; }
        public virtual ICollection<eClaimsWSIBProviderRegistration> eClaimsWSIBProviderRegistrations { get; set; }
    }
}
