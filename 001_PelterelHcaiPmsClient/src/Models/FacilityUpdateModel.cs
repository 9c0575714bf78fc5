/*
 * Holds the values sent to change a facility record: name, corporation and phone details, officer
 * email with its confirmation, payee details, two contacts and the billing and service addresses.
 */
using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class FacilityUpdateModel
    {
        /// <summary>
        /// The registry number is a string here, while the facility line and result models hold it
        /// as an int.
        /// </summary>
        public string FacilityRegistryNumber { get; set; }
        /// <summary>
        /// HCAI attribute name: "Facility_Name"
        /// Format string [1..70]
        /// </summary>
        public string Facility_Name { get; set; }
        public string CorporationNumber { get; set; }
        public FlagEnum SameServiceAddress { get; set; }
        public string AISIFacilityNumber { get; set; }
        public string Telephone { get; set; }
        public string Extension { get; set; }
        public string Fax { get; set; }
        public string AuthorizingOfficerEmail { get; set; }
        public string AuthorizingOfficerConfirmEmail { get; set; }
        /// <summary>
        /// The per-km rate is a plain decimal and defaults to 0.
        /// </summary>
        public decimal DefaultPerkmRate { get; set; }
        /// <summary>
        /// The two contacts start null, so they must be assigned before their fields are set.
        /// </summary>
        public ContactInfo ContactOneInfo { get; set; }
        public ContactInfo ContactTwoInfo { get; set; }
        public string MakeChequePayableTo { get; set; }
        public FlagEnum LockPayableFlag { get; set; }
        public string PayeeNumber { get; set; }
        public string PayeeName_FirstName { get; set; }
        public string PayeeName_LastName { get; set; }
        public string PMSVendor { get; set; }
        /// <summary>
        /// Both addresses are created at construction, so their fields can be set at once, and
        /// StreetAddress2 starts empty.
        /// </summary>
        public Address Billing_Address { get; set; } = new Address();
        public Address Service_Address { get; set; } = new Address();
    }
}
