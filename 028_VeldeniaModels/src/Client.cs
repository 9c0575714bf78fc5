/*
 * Client record entity whose stored columns are plain properties, with two navigation collections
 * to related cases and schedule entries. The constructor starts both collections empty. Unmapped
 * read-only properties build display text from the stored columns: an integer id string, the full
 * name in either order, a gender and birth date line, a digits-only mobile number and a
 * two-character province code. Genders is a shared two-item list of choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class Client : AbstractEntity
    {
        /// <summary>
        /// The collections start empty, so code can add to a newly built client without a null
        /// check.
        /// </summary>
        public Client()
        {
            this.Client_Case = new HashSet<Client_Case>();
            this.Schedule_Book = new HashSet<Schedule_Book>();
        }

        /// <summary>
        /// The key is stored as a double; Id below casts it to int, dropping any fraction.
        /// </summary>
        public double client_id { get; set; }
        public Nullable<int> active_client { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string middle_name { get; set; }
        public string gender { get; set; }
        public Nullable<System.DateTime> DOB { get; set; }
        public string SIN { get; set; }
        public string employer_name { get; set; }
        public string occupation { get; set; }
        public string salutation { get; set; }
        public string maritual_status { get; set; }
        public string notes { get; set; }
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
        public string WorkStreet { get; set; }
        public string WorkCity { get; set; }
        public string WorkState { get; set; }
        public string WorkZip { get; set; }
        public string WorkCountry { get; set; }
        public string WorkExt { get; set; }
        public string Email { get; set; }
        public string OHIPNumber { get; set; }
        public short TransportReq { get; set; }
        public byte TranslationReq { get; set; }
        public string Language { get; set; }
        public string PatientFlag { get; set; }
        public Nullable<byte> chkSignatureOnFile { get; set; }
        public string CustomStatus { get; set; }
        public string PatientRate { get; set; }
        public bool NotifyApptByEmail { get; set; }
        public Nullable<System.DateTime> RecordCreationDate { get; set; }
        public bool NotifyApptBySMS { get; set; }
        public Nullable<int> programCounter { get; set; }
        public Nullable<bool> EXRCIsActive { get; set; }
        public Nullable<bool> IsOhipNumberValid { get; set; }
        public Nullable<System.DateTime> OhipExpireDate { get; set; }
        public bool isOnlineRegistration { get; set; }
        public Nullable<System.DateTime> RegistrationDate { get; set; }
        public string HowDidYouHearAboutUs { get; set; }
        public string WhoWereYouReferredTo { get; set; }
        public byte is_deleted { get; set; }

        public virtual ICollection<Client_Case> Client_Case { get; set; }
        public virtual ICollection<Schedule_Book> Schedule_Book { get; set; }

        [NotMapped]
        public string Id
        {
            // For example, a client_id of 1234.0 gives "1234".
            get { return $"{(int)client_id}"; }
        }

        [NotMapped]
        public string ClientName
        {
            // Concatenation treats a null part as empty, so a missing last name leaves a trailing
            // space, as in "Ann ".
            get { return first_name + " " + last_name; }
        }

        [NotMapped]
        public string ClientNameLf
        {
            // For example, first "Ann" and last "Lee" give "Lee, Ann"; null names still keep the
            // ", " separator.
            get { return last_name + ", " + first_name; }
        }

        [NotMapped]
        public string ClientInfo
        {
            // The date uses the current culture's month abbreviation, as in "Mar 5, 1980"; a null
            // DOB formats as empty, leaving "Male, born on ".
            get { return $"{gender}, born on {DOB:MMM d, yyyy}"; }
        }

        [NotMapped]
        public string ValidMobilePhone
        {
            // Every non-digit is dropped, so "(416) 555-0199" gives "4165550199"; a null phone
            // gives an empty string.
            get { return new string((MobilePhone ?? string.Empty).Where(char.IsDigit).ToArray()); }
        }

        [NotMapped]
        public string ProvinceCode
        {
            get
            {
                // Surrounding spaces are removed first, and a null state becomes empty.
                var str = HomeState?.Trim() ?? string.Empty;
                // Values longer than two characters are cut to their first two, so "Ontario" gives
                // "On"; shorter values are returned unchanged.
                if (str.Length > 2)
                {
                    return str.Substring(0, 2);
                }
                return str;
            }
        }

        /// <summary>
        /// A static array shared by all instances; a caller that changes an element changes it for
        /// every reader.
        /// </summary>
        public static string[] Genders { get; } = { "Male", "Female" };
    }
}
