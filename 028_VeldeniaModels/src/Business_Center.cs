/*
 * Holds the clinic's settings row as Entity Framework maps it, and lets that row stand as an
 * eClaim payee through ICompanyOrProvider. The mapped properties carry contact details, images,
 * booking times, and HCAI and eClaims settings. The NotMapped members are never stored: they
 * either derive values from the mapped columns or hold state for the screen.
 * NotifyeClaimsIsAvailableDefaultUser and eClaimsIsAvailableDefaultUser share one stored value,
 * but only a write through the Notify wrapper raises PropertyChanged.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    /// <summary>
    /// The clinic (one row). As a payee of an eClaim it stands beside the registered providers.
    /// </summary>
    public class Business_Center : ICompanyOrProvider, System.ComponentModel.INotifyPropertyChanged
    {
        public int BusinessID { get; set; }
        public string BusinessName { get; set; }
        public string CANO { get; set; }
        public string WebID { get; set; }
        public string EZ { get; set; }
        public string LZ { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
        public string PNLine1 { get; set; }
        public string CFirstName { get; set; }
        public string CLastName { get; set; }
        public byte[] LogoImage { get; set; }
        public byte[] BrandImage { get; set; }
        public TimeSpan MinTimeInterval { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int? DeltaTimeForPassRecords { get; set; }
        public string HCAIID { get; set; }
        public string HCAILogin { get; set; }
        public string HCAIPassword { get; set; }
        public string HCAICheckPayableTo { get; set; }
        public bool hcaiIsAuditLogRecording { get; set; }
        public bool eClaimsIsAuditLogRecording { get; set; }
        public bool eClaimsIsAvailable { get; set; }
        public bool eClaimsIsAvailableDefaultUser { get; set; }
        public string eClaimsOIN { get; set; }
        public string eClaimsWLN { get; set; }
        public string eClaimWsibTIN { get; set; }
        public string eClaimsOrganizationName { get; set; }
        public string eClaimsUserName { get; set; }
        public string eClaimsUserPassword { get; set; }
        public string eClaimsUserFirstName { get; set; }
        public string eClaimsUserLastName { get; set; }
        public long eClaimEventId { get; set; }
        public string EventIdBranch { get; set; }
        public string InvoiceElementGroupBranch { get; set; }

        /// <summary>
        /// Not stored. ICompanyOrProvider requires this property, and it holds only what a caller
        /// sets, so a freshly loaded row leaves it null.
        /// </summary>
        [NotMapped]
        public string FacilityWarning { get; set; }
        /// <summary>
        /// eClaimsIsAvailableDefaultUser with a change notice for the settings screen.
        /// </summary>
        [NotMapped]
        public bool NotifyeClaimsIsAvailableDefaultUser
        {
            get => eClaimsIsAvailableDefaultUser;
            set
            {
                // The mapped column is written first, so a handler that reads either property
                // during the change event already sees the new value.
                eClaimsIsAvailableDefaultUser = value;
                // The event names the wrapper rather than eClaimsIsAvailableDefaultUser, so only
                // bindings to the wrapper refresh. It also fires when the value has not changed.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(NotifyeClaimsIsAvailableDefaultUser)));
            }
        }

        /// <summary>
        /// Only the wrapper setter raises this event; no other property of this class sends a
        /// notice.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The street line, then "City, Province PostalCode", then the country, each left out when empty.
        /// </summary>
        [NotMapped]
        public string FullAddress => string.Join(Environment.NewLine, new[] { Address,
            !string.IsNullOrEmpty(City) ? City + ", " + Province + " " + PostalCode : (Province + " " + PostalCode).Trim(), Country }
            .Where(line => !string.IsNullOrWhiteSpace(line)));
        [NotMapped]
        public string CompanyOrProviderName => BusinessName;
        [NotMapped]
        public string PhoneNumber => PNLine1;
        [NotMapped]
        public string Wln => eClaimsWLN;
        [NotMapped]
        public string Oin => eClaimsOIN;
        /// <summary>
        /// The clinic carries no PIN, so Pin is always the empty string rather than null.
        /// </summary>
        [NotMapped]
        public string Pin => string.Empty;
        /// <summary>
        /// The payee type code and label are fixed for the clinic and are the same for every row.
        /// </summary>
        [NotMapped]
        public string PayeeType => "PROVORG";
        [NotMapped]
        public string PayeeDescription => "Facility";
        /// <summary>
        /// BusinessID is appended to "Facility", so a BusinessID of 1 gives "Facility1".
        /// </summary>
        [NotMapped]
        public string ItemId => "Facility" + BusinessID;
    }
}
