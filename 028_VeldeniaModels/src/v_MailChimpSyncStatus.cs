/*
 * Maps rows that pair an email address and an Action text with a nullable CompletedOn time. Each
 * row also holds the patient's name, home address, mobile phone, nullable birth date and gender.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class v_MailChimpSyncStatus
    {
        public int ID { get; set; }
        public string EmailAddress { get; set; }
        public string Action { get; set; }
        public DateTime? CompletedOn { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string HomeStreet { get; set; }
        public string HomeCity { get; set; }
        public string HomeState { get; set; }
        public string HomeZip { get; set; }
        public string HomeCountry { get; set; }
        public string MobilePhone { get; set; }
        public DateTime? DOB { get; set; }
        public string gender { get; set; }
    }
}
