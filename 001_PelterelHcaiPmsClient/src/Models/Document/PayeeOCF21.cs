using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    /// <summary>
    /// Plain serializable data holder for the payee section of an invoice, with no validation of
    /// its own. Every value type property defaults to zero or the first enum member when not set,
    /// so an unset FacilityRegistryID reads as 0 and cannot be told apart from a sent 0.
    /// BillingAddress starts as a new Address, so it is never null on a fresh instance, while
    /// ServiceAddress starts null until assigned. Callers reading ServiceAddress must check for
    /// null first.
    /// </summary>
    [Serializable]
    public class PayeeOCF21
    {
        /// <summary>
        /// The search result ID that identifies specific facility information in the HCAI facility directory. The insurer does not need to send this value if not available.
        /// </summary>
        public int FacilityRegistryID { get; set; }

        /// <summary>
        /// Indicates if the health facility is the payee. Defaults to No.
        /// </summary>
        public FlagEnum FacilityIsPayee { get; set; }

        /// <summary>
        /// Make cheque payable to [need this name on the form, leave it empty if information is not available]
        /// </summary>
        public string MakeChequePayableTo { get; set; }

        /// <summary>
        /// The conflict of interest of the facility completing the Treatment and Assessment Plan. Refer to note under the section: Completion of Section Plan of Treatment and Assessment.
        /// </summary>
        public FlagEnum ConflictOfInterests_ConflictExists { get; set; }

        /// <summary>
        /// The details of the conflict of interest. Required if ConflictOfInterest_ConflictExists = "Yes", otherwise optional.
        /// </summary>
        public string ConflictOfInterests_ConflictDetails { get; set; }

        /// <summary>
        /// The address that the service the service is provided at.
        /// </summary>
        public Address ServiceAddress { get; set; }

        /// <summary>
        /// Email address of the treatment or assessment provider. The insurer does not need to send this value if not available.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Fax number of the treatment or assessment provider.
        /// </summary>
        public string FaxNumber { get; set; }

        /// <summary>
        /// First name of the treatment or assessment provider.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Last name of the treatment or assessment provider.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Health practitioner regulator number of the treatment or assessment provider. The insurer does not need to send this value if not available.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Telephone number of the treatment or assessment provider.
        /// </summary>
        public string TelephoneNumber { get; set; }

        /// <summary>
        /// Name of health facility that the treatment or assessment is provided at.
        /// </summary>
        public string FacilityName { get; set; }

        /// <summary>
        /// Licence number of the health facility that the treatment or assessment is provided at.
        /// </summary>
        public string FscoLicenceNumber { get; set; }    // Ontario Specific Information

        /// <summary>
        /// Indicates that the cheque for the treatment and assessment program is payable to the facility. If "Yes", the information in this section must be provided. Information in payment information section (section 9) is not required to be completed.
        /// </summary>
        public bool IsServiceAddressSameAsBillingAddress { get; set; }

        /// <summary>
        /// Indicates the place where the treatment or assessment is provided.
        /// </summary>
        public Address BillingAddress { get; set; } = new Address();
    }
}
