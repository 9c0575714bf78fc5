/*
 * Full patient record: client id and status, names, gender, birth date, phone numbers, home and
 * work addresses, email and the patient's cases. Every field except dtDOB is a data member. dtDOB
 * only converts DOB between its Int64 form and DateTime through UnixConvert. ToString gives a
 * short log form that leaves out contacts and addresses.
 */
using System;
using System.Runtime.Serialization;
using System.Linq;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class PatientInfo
    {
        [DataMember]
        public Int32 ClientId {get;set;}
            
        [DataMember]
        public Int32 Status {get;set;}
            
        [DataMember]
        public String FirstName {get;set;}
            
        [DataMember]
        public String LastName {get;set;}
            
        [DataMember]
        public String Gender {get;set;}
            
        /// <summary>
        /// Nullable, so an unknown birth date is sent as null rather than as a number.
        /// </summary>
        [DataMember]
        public Int64? DOB {get;set;}
            
        [DataMember]
        public String HomePhone {get;set;}
            
        [DataMember]
        public String WorkPhone {get;set;}
            
        [DataMember]
        public String MobilePhone {get;set;}
            
        [DataMember]
        public String Pager {get;set;}
            
        [DataMember]
        public String Fax {get;set;}
            
        [DataMember]
        public String OtherPhone {get;set;}
            
        [DataMember]
        public String HomeStreet {get;set;}
            
        [DataMember]
        public String HomeCity {get;set;}
            
        [DataMember]
        public String HomeState {get;set;}
            
        [DataMember]
        public String HomeZip {get;set;}
            
        [DataMember]
        public String HomeCountry {get;set;}
            
        [DataMember]
        public String WorkStreet {get;set;}
            
        [DataMember]
        public String WorkCity {get;set;}
            
        [DataMember]
        public String WorkState {get;set;}
            
        [DataMember]
        public String WorkZip {get;set;}
            
        [DataMember]
        public String WorkCountry {get;set;}
            
        [DataMember]
        public String WorkExt {get;set;}

        [DataMember]
        public String Email { get; set; }
        
        /// <summary>
        /// Nested PatientCase records; ToString needs this array to be non-null, even when it is
        /// empty.
        /// </summary>
        [DataMember]
        public PatientCase[] Cases { get; set; }

        public DateTime? dtDOB
        {
            get
            {
                Int64? d = DOB;
                return d == null ? (DateTime?)null : UnixConvert.FromUnixDateTime(d.Value);
            }
            // Assigning null clears DOB; any other value is converted and stored.
            set
            {
                DOB = value == null ? (Int64?)null : UnixConvert.ToUnixDateTime(value.Value);
            }
        }

        public override String ToString()
        {
            // Each case prints through PatientCase.ToString, with ", " between cases. For example,
            // two cases give "(PatientCase: CaseID=1, CaseType=A), (PatientCase: CaseID=2,
            // CaseType=B)". An empty array leaves nothing after "Cases: ".
            String cases = Cases.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + String.Format("{0}", elem));
            return String.Format("(PatientInfo: ClientId={0}, Status={1}, FirstName='{2}', LastName='{3}',", ClientId, Status, FirstName, LastName) +
                    " Cases: " + cases + ")";
        }

    }
}
