using System;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// Lengths are the exchange's limits, but they are not checked here. StreetAddress2 defaults to
    /// empty so that it is never sent as null.
    /// </summary>
    [Serializable]
    public class Address
    {
        /// <summary>
        /// HCAI attribute name: "Street_Address_1"
        /// Format string [1..45]
        /// </summary>
        public string StreetAddress1 { get; set; }

        /// <summary>
        /// HCAI attribute name: "Street_Address_2"
        /// Format string [0..45]
        /// </summary>
        public string StreetAddress2 { get; set; } = "";

        /// <summary>
        /// HCAI attribute name: "City"
        /// Format string [1..30]
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// HCAI attribute name: "Province"
        /// Format string [2..2]
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// HCAI attribute name: "ProvinceName"
        /// Format string [0..2]
        /// </summary>
        public string ProvinceName { get; set; }

        /// <summary>
        /// HCAI attribute name: "Postal_Code"
        /// Format string [7..7]
        /// </summary>
        public string PostalCode { get; set; }

        /// <summary>
        /// Uses ProvinceName rather than Province and leaves out StreetAddress2; it throws if
        /// PostalCode is null.
        /// </summary>
        public override string ToString()
        {
            return $"{StreetAddress1}, {City}, {ProvinceName}, {PostalCode.ToUpper()}";
        }
    }
}
