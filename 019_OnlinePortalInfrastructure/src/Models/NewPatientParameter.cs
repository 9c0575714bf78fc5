/*
 * Data contract for registering a new patient: names, gender, phone numbers, AboutUs and Referral
 * text and a NewsByEmail flag, with the birth date sent as an Int64 number.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class NewPatientParameter
    {
        [DataMember]
        public String Email { get; set; }

        [DataMember]
        public String FirstName {get;set;}
            
        [DataMember]
        public String LastName {get;set;}

        [DataMember]
        public String Gender {get;set;}

        /// <summary>
        /// Dob is not nullable, so a member missing from the request is left at 0.
        /// </summary>
        [DataMember]
        public Int64 Dob {get;set;}

        [DataMember]
        public String HomePhone {get;set;}
            
        [DataMember]
        public String WorkPhone {get;set;}
            
        [DataMember]
        public String MobilePhone {get;set;}
            
        [DataMember]
        public String OtherPhone {get;set;}

        [DataMember]
        public String AboutUs {get;set;}

        [DataMember]
        public String Referral {get;set;}

        [DataMember]
        public Boolean NewsByEmail {get;set;}

        /// <summary>
        /// Birth date as a DateTime, converted through UnixConvert on each read; it has no
        /// DataMember, so it is neither sent nor settable.
        /// </summary>
        public DateTime dtDOB { get { return UnixConvert.FromUnixDateTime(Dob); } }
    }

}
