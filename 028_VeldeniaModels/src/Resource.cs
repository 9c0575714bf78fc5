/*
 * Models a schedulable resource row, optionally linked to a staff member through staff_id. Each
 * row holds three numbered ColReg registration slots, payer billing numbers, online-booking flags
 * and a buffer time stored as text. The unmapped members derive display values from these columns:
 * a list of non-empty registration numbers, a provider caption with the first available license
 * number, and the buffer as a TimeSpan. The nested enums name the single numeric codes this class
 * defines for status and AllowToOnline.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    public partial class Resource
    {
        /// <summary>
        /// Every navigation collection starts empty, so a new resource holds no null collections.
        /// </summary>
        public Resource()
        {
            this.eClaimsProviderRegistrations = new HashSet<eClaimsProviderRegistration>();
            this.eClaimsWSIBProviderRegistrations = new HashSet<eClaimsWSIBProviderRegistration>();
            this.OhipEdtMailboxes = new HashSet<OhipEdtMailbox>();
            this.Resource_Activity_Relation = new HashSet<Resource_Activity_Relation>();
            this.Resource_Schedule = new HashSet<Resource_Schedule>();
            this.Schedule_Book = new HashSet<Schedule_Book>();
        }
    
        public string resource_id { get; set; }
        public Nullable<int> staff_id { get; set; }
        public string staff_name { get; set; }
        public Nullable<short> status { get; set; }
        public string type { get; set; }
        public string resource_name { get; set; }
        public Nullable<int> max_occupancy { get; set; }
        public string ColRegType1 { get; set; }
        public Nullable<short> ColRegRegulated1 { get; set; }
        public string ColRegNo1 { get; set; }
        public string ColRegHrRate1 { get; set; }
        public string ColRegServiceType1 { get; set; }
        public string ColRegSignature1 { get; set; }
        public string ColRegType2 { get; set; }
        public Nullable<short> ColRegRegulated2 { get; set; }
        public string ColRegNo2 { get; set; }
        public string ColRegHrRate2 { get; set; }
        public string ColRegServiceType2 { get; set; }
        public string ColRegSignature2 { get; set; }
        public string ColRegType3 { get; set; }
        public Nullable<short> ColRegRegulated3 { get; set; }
        public string ColRegNo3 { get; set; }
        public string ColRegHrRate3 { get; set; }
        public string ColRegServiceType3 { get; set; }
        public string ColRegSignature3 { get; set; }
        public string wsibBillingNo { get; set; }
        public string wsibProviderID { get; set; }
        public string ohipPractitionerNo { get; set; }
        public string ohipCode { get; set; }
        public string ohipLocation { get; set; }
        public string ServiceType { get; set; }
        public string HCAIRegNo { get; set; }
        public byte chkCellWidth { get; set; }
        public double txtCellWidth { get; set; }
        public int Id { get; set; }
        public byte AllowToOnline { get; set; }
        public int OB { get; set; }
        public bool TimeUtilization { get; set; }
        public string TelemedicineRoom { get; set; }
        public string BufferTime { get; set; }
        public Nullable<int> dOHIPEDTMailboxID { get; set; }
        public Nullable<int> dOHIPEDTMailboxSpecialityCodeId { get; set; }
        public Nullable<byte> AllowOnlineBooking { get; set; }

        public virtual ICollection<eClaimsProviderRegistration> eClaimsProviderRegistrations { get; set; }
        public virtual ICollection<eClaimsWSIBProviderRegistration> eClaimsWSIBProviderRegistrations { get; set; }
        public virtual ICollection<OhipEdtMailbox> OhipEdtMailboxes { get; set; }
        public virtual ICollection<Resource_Activity_Relation> Resource_Activity_Relation { get; set; }
        public virtual ICollection<Resource_Schedule> Resource_Schedule { get; set; }
        public virtual Staff Staff { get; set; }
        public virtual ICollection<Schedule_Book> Schedule_Book { get; set; }

        #region member

        /// <summary>
        /// Builds a new collection on every read, in slot order 1, 2, 3, skipping null or empty
        /// numbers. Adding to the result does not change the entity. For example, numbers in slots
        /// 1 and 3 only give two entries.
        /// </summary>
        [NotMapped]
        public ObservableCollection<string> LicenseList
        {
            get
            {
                ObservableCollection<string> licenses = new ObservableCollection<string>();
                if (!string.IsNullOrEmpty(ColRegNo1))
                {
                    licenses.Add(ColRegNo1);
                }
                if (!string.IsNullOrEmpty(ColRegNo2))
                {
                    licenses.Add(ColRegNo2);
                }
                if (!string.IsNullOrEmpty(ColRegNo3))
                {
                    licenses.Add(ColRegNo3);
                }
                return licenses;
            }
        }

        [NotMapped]
        public string ProviderWithLicenseName
        {
            get
            {
                // The type in parentheses always comes from slot 1, even when the number comes
                // from a later slot.
                string regType = string.IsNullOrEmpty(ColRegType1) ? string.Empty : $" ({ColRegType1})";
                // Takes the first non-empty number in slot order 1, 2, 3, or an empty string if
                // none is set.
                string regNo = string.IsNullOrEmpty(ColRegNo1) ? (string.IsNullOrEmpty(ColRegNo2) ? (string.IsNullOrEmpty(ColRegNo3) ? string.Empty : ColRegNo3) : ColRegNo2) : ColRegNo1;
                regNo = string.IsNullOrEmpty(regNo) ? string.Empty : $", license number {regNo}";
                // Example: staff_name X, ColRegType1 T, empty ColRegNo1 and ColRegNo2 123 give "X
                // (T), license number 123". With no type and no numbers only the staff name
                // remains, and a null name yields an empty string.
                return $"{staff_name}{regType}{regNo}";
            }
        }
        /// <summary>
        /// status value of a resource in use.
        /// </summary>
        public enum ResourceStatus
        {
            Active = 1
        }

        /// <summary>
        /// AllowToOnline value of a resource shown to the online booking.
        /// </summary>
        public enum AllowToOnlineType
        {
            Show = 1
        }

        [NotMapped]
        public TimeSpan BufferTimeAfter
        {
            get
            {
                // Text such as "00:15:00" parses to 15 minutes. Null or empty text gives
                // TimeSpan.Zero, and text that TimeSpan.Parse cannot read makes it throw.
                if (!string.IsNullOrEmpty(BufferTime))
                    return TimeSpan.Parse(BufferTime);
                return TimeSpan.Zero;
            }
        }
        #endregion
    }
}
