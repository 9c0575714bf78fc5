/*
 * Holds a facility's name, registry and licence numbers, contact details and addresses, all as
 * strings with no defaults. DocumentBase carries one as FacilityInformation.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class FacilityModel
    {
        public string FacilityName { get; set; }
        /// <summary>
        /// The registry number is a string here, not an int as in the facility line models.
        /// </summary>
        public string HCAIFacilityRegistryNumber { get; set; }
        public string FSCOLicenceNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        /// <summary>
        /// As in Address, a province code and a province name are kept side by side.
        /// </summary>
        public string ProvinceName { get; set; }
        public string PostalCode { get; set; }
        public string TelephoneNumber { get; set; }
        public string Extension { get; set; }
        public string Fax { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>
        /// The billing address has no telephone, fax or email of its own.
        /// </summary>
        public string BillingAddress { get; set; }
        public string BillingCity { get; set; }
        public string BillingProvince { get; set; }
        public string BillingProvinceName { get; set; }
        public string BillingPostalCode { get; set; }
        /// <summary>
        /// The fields ending in 2 repeat the address and contact set for a second location.
        /// </summary>
        public string Address2 { get; set; }
        public string City2 { get; set; }
        public string Province2 { get; set; }
        public string ProvinceName2 { get; set; }
        public string PostalCode2 { get; set; }
        public string TelephoneNumber2 { get; set; }
        public string Extension2 { get; set; }
        public string Fax2 { get; set; }
        public string EmailAddress2 { get; set; }
    }
}
