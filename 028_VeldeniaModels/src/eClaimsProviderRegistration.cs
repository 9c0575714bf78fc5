/*
 * Provider registration entity: mapped columns and navigations in the second partial declaration,
 * unmapped display and ICompanyOrProvider-style members in the first. The Notify* wrappers write
 * through to mapped or navigation properties and raise change notifications. Setting
 * NotifyWorkLocationNumber also re-raises IsIndividualProvider, which depends on it.
 * NotifyStaffType copies the staff type's licensing body through NotifyEClaimsLicensingBody.
 * BusinessCenter is assigned from outside, is never saved and drives IsIndividualProvider. Clone
 * makes a shallow copy.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;
using Veldenia.Models.Enums;

namespace Veldenia.Models
{
    public partial class eClaimsProviderRegistration : AbstractLayer.AbstractEntity, ICompanyOrProvider, ICloneable
    {
        /// <summary>
        /// Backing field for FacilityWarning; not persisted.
        /// </summary>
        private string _facilityWarning;

        /// <summary>
        /// Setting this raises no notification, so views bound to IsIndividualProvider do not
        /// refresh when it changes.
        /// </summary>
        [NotMapped]
        public Business_Center BusinessCenter { get; set; }
        [NotMapped]
        public bool IsIndividualProvider
        {
            // False only when a business center is set, its eClaimsWLN equals this
            // WorkLocationNumber in an ordinal string comparison, and its default user is
            // available. For example, WLN "A1" against centre "A1" with the default user available
            // gives false, while "A1" against "B2" gives true.
            get
            {
                if (BusinessCenter == null) return true;
                if (BusinessCenter.eClaimsWLN != NotifyWorkLocationNumber
                    || !BusinessCenter.eClaimsIsAvailableDefaultUser) return true;
                return false;
            }
        }


        [NotMapped]
        public string FullAddress
        {
            get
            {
                // The street line is added only when non-empty. With a city, the line reads "City,
                // State Zip", so a null State leaves a double space. Without a city, "State Zip"
                // is trimmed, so a null Zip gives just "ON". The country line is always appended,
                // so the result always ends in a line break.
                StringBuilder address = new StringBuilder();
                if (!string.IsNullOrEmpty(Street))
                    address.AppendLine(Street ?? "");
                address.AppendLine(!string.IsNullOrEmpty(City)
                    ? City + ", " + State + " " + Zip
                    : (State + " " + Zip).Trim());
                address.AppendLine((Country ?? "").Trim());

                return address.ToString();
            }
        }
        [NotMapped]
        public string PhoneNumber
        {
            get
            {
                // Returns the first non-empty phone number in order: work, mobile, home, other. It
                // returns empty when there is no resource or staff.
                if (NotifyResource == null || NotifyResource.Staff == null) return string.Empty;
                var contact = Resource.Staff;
                if (!string.IsNullOrEmpty(contact.WorkPhone)) return contact.WorkPhone;
                if (!string.IsNullOrEmpty(contact.MobilePhone)) return contact.MobilePhone;
                if (!string.IsNullOrEmpty(contact.HomePhone)) return contact.HomePhone;
                if (!string.IsNullOrEmpty(contact.OtherPhone)) return contact.OtherPhone;
                return string.Empty;
            }
        }

        [NotMapped]
        public string FullAddressPhoneEmail
        {
            get
            {
                // FullAddress always holds at least two line breaks, so it is always appended. The
                // closing Trim strips leading and trailing blank lines.
                StringBuilder address = new StringBuilder();
                if (!string.IsNullOrEmpty(FullAddress))
                    address.AppendLine(FullAddress);
                if (!string.IsNullOrEmpty(PhoneNumber))
                    address.AppendLine(PhoneNumber);
                if (NotifyResource != null && NotifyResource.Staff != null && !string.IsNullOrEmpty(Resource.Staff.Email))
                    address.AppendLine(Resource.Staff.Email);

                return address.ToString().Trim();
            }
        }

        [NotMapped]
        public string FacilityWarning
        {
            get { return _facilityWarning; }
            set
            {
                _facilityWarning = value;
                RaisePropertyChanged(nameof(FacilityWarning));
            }
        }

        [NotMapped]
        public string NotifyWorkLocationNumber
        {
            get { return WorkLocationNumber; }
            set
            {
                // IsIndividualProvider compares against this value, so its notification is raised
                // too.
                WorkLocationNumber = value;
                RaisePropertyChanged(nameof(NotifyWorkLocationNumber));
                RaisePropertyChanged(nameof(IsIndividualProvider));
            }
        }

        [NotMapped]
        public Resource NotifyResource {
            get { return Resource; }
            set
            {
                Resource = value;
                RaisePropertyChanged(nameof(NotifyResource));
            }
        }

        /// <summary>
        /// The licensing body is replaced only when the new staff type carries one. A null staff
        /// type or body keeps the previous licensing body. LicensingBodyId and StaffTypesId are not
        /// changed by these setters.
        /// </summary>
        public StaffType NotifyStaffType
        {
            get { return StaffType; }
            set
            {
                StaffType = value;
                RaisePropertyChanged(nameof(NotifyStaffType));
                if (StaffType?.EClaimsLicensingBody != null)
                    NotifyEClaimsLicensingBody = StaffType.EClaimsLicensingBody;
            }
        }

        public EClaimsLicensingBody NotifyEClaimsLicensingBody
        {
            get { return EClaimsLicensingBody; }
            set
            {
                EClaimsLicensingBody = value;
                RaisePropertyChanged(nameof(NotifyEClaimsLicensingBody));
            }
        }



        /// <summary>
        /// The "UO" name puts the first name first, while CompanyOrProviderName puts the last name
        /// first. Null parts become empty, for example ", Smith".
        /// </summary>
        [NotMapped]
        public string CompanyOrProviderNameUO => FirstName + ", " + LastName;
        [NotMapped]
        public string CompanyOrProviderName => LastName + ", " + FirstName;
        /// <summary>
        /// Appends " - " and the staff type's WSIB code, or MVA code in the UO variant, only when
        /// that code is non-null.
        /// </summary>
        [NotMapped]
        public string ProviderNameWithCodeValue => FirstName + ", " + LastName + (StaffType?.WSIBCode == null ? string.Empty : " - " + StaffType?.WSIBCode);
        [NotMapped]
        public string ProviderNameWithCodeValueUO => FirstName + ", " + LastName + (StaffType?.MVACode == null ? string.Empty : " - " + StaffType?.MVACode);
        /// <summary>
        /// These members have no provider data here and always return an empty string; Pin and Wln
        /// read the mapped identification and work-location columns.
        /// </summary>
        [NotMapped]
        public string CompanyOrProviderNameWsib => string.Empty;
        [NotMapped]
        public string Tin => string.Empty;
        [NotMapped]
        public string ProviderIdWsib => string.Empty;
        [NotMapped]
        public string BillingNameWsib => string.Empty;
        [NotMapped]
        public string Pin => ProviderIdentificationNumber;
        [NotMapped]
        public string Wln => WorkLocationNumber;
        [NotMapped]
        public string Oin => string.Empty;

        [NotMapped]
        public string Type => StaffType?.EHCCode;
        [NotMapped]
        public bool IsWsibItemAvailable => IsAvailable;
        [NotMapped]
        public bool IsItemAvailable => IsAvailable;
        /// <summary>
        /// Prefixes the key so ids stay distinct from other item kinds, for example Id 42 gives
        /// "Provider42".
        /// </summary>
        [NotMapped]
        public string ItemId => $"Provider{Id}";
        [NotMapped]
        public string PayeeType => "PROV";
        [NotMapped]
        public string PayeeDescription => "Service Provider";
        /// <summary>
        /// A null staff type or EHC code still leaves the parentheses, for example "Smith, Ann ()".
        /// </summary>
        [NotMapped]
        public string Name => LastName + ", " + FirstName + " (" + (StaffType?.EHCCode) + ")";

       

        public object Clone()
        {
            // Shallow copy: Resource, StaffType, EClaimsLicensingBody and BusinessCenter are
            // shared with the original, so changes made through them show in both objects.
            return MemberwiseClone();
        }
    }

    #region Properties Declarations

    public partial class eClaimsProviderRegistration
    {
        public int Id { get; set; }
        public string resource_id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Prefix { get; set; }
        public string ProviderIdentificationNumber { get; set; }
        public string WorkLocationNumber { get; set; }
        public string LicenseNo { get; set; }
        public int StaffTypesId { get; set; }
        public int LicensingBodyId { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public bool IsAvailable { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }

        public virtual EClaimsLicensingBody EClaimsLicensingBody { get; set; }
        public virtual StaffType StaffType { get; set; }
        public virtual Resource Resource { get; set; }
    }

    #endregion
}
