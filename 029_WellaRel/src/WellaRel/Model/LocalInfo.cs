/*
 * Plain data holder with settable string codes, identifiers, business contact and address fields,
 * a release date and a server version. It has no behavior, so any validation or formatting happens
 * where it is filled or read.
 */
using System;

namespace WellaRel.Model
{
    public class LocalInfo
    {

        public string MaxClientsCountCode { get; set; }

        public string ExpiredCode { get; set; }

        public string WebId { get; set; }

        public string CANO { get; set; }

        public string LZ { get; set; }

        public string BusinessName { get; set; }

        public string CFirstName { get; set; }

        public string CLastName { get; set; }

        public string Address { get; set; }

        public string PNMobile { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string PNLine1 { get; set; }

        public string PNLine2 { get; set; }

        public string Pager { get; set; }

        public string PNOther { get; set; }

        public string Fax { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Not nullable, so it holds DateTime.MinValue until it is set.
        /// </summary>
        public DateTime ReleaseDate { get; set; }

        public string ServerVersion { get; set; }
    }
}
