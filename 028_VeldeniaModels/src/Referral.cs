/*
 * Maps a referral: an integer ReferralID with last name, street, city, province, postal and
 * specialty texts. It declares no first name.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class Referral
    {
        public int ReferralID { get; set; }
        public string ReferralLastName { get; set; }
        public string ReferralStreet { get; set; }
        public string ReferralCity { get; set; }
        public string ReferralProvince { get; set; }
        public string ReferralPostal { get; set; }
        public string ReferralSpecialty { get; set; }
    }
}
