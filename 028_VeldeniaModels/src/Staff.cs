/*
 * Holds a staff member's record: names and salutation, personal details, contact numbers, home
 * address, a signature image as bytes and two email addresses. It also links to a staff type and a
 * set of resources. The only derived member, StaffName, is excluded from mapping and joins first
 * and last names for display.
 */
using System.Collections.Generic;
using Veldenia.Models.AbstractLayer;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    public class Staff : AbstractEntity
    {
        public Staff()
        {
            // The resources set starts empty, so a new instance can be enumerated or filled
            // without a null check.
            this.Resources = new HashSet<Resource>();
        }
        public int staff_id { get; set; }
        public Nullable<short> status { get; set; }
        public string salutation { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string provider_signature { get; set; }
        public string gender { get; set; }
        public Nullable<System.DateTime> DOB { get; set; }
        public string SIN { get; set; }
        public string AccountNo { get; set; }
        /// <summary>
        /// HoursPerWeek and HourlyWage are free text rather than numbers, so any arithmetic must
        /// parse them first.
        /// </summary>
        public string HoursPerWeek { get; set; }
        public string HourlyWage { get; set; }
        public Nullable<int> StaffTypeID { get; set; }
        public string TypeDescription { get; set; }
        public Nullable<short> Provider { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string MobilePhone { get; set; }
        public string Pager { get; set; }
        public string Fax { get; set; }
        public string OtherPhone { get; set; }
        public string HomeStreet { get; set; }
        public string HomeCity { get; set; }
        public string HomeState { get; set; }
        public string HomeZip { get; set; }
        public string HomeCountry { get; set; }
        public byte[] ESignature { get; set; }
        public string Email { get; set; }
        public string PersonalEmail { get; set; }

        public virtual StaffType StaffType { get; set; }
        public virtual ICollection<Resource> Resources { get; set; }

        #region Dynamic

        [NotMapped]
        public string StaffName { get { return this.first_name + " " + this.last_name; } }

        #endregion
    }
}
