/*
 * A patient's case record with its id, type, open date, optional DOL and three contact strings.
 * Dates travel as Int64 values, and the dt properties convert them to and from DateTime through
 * UnixConvert. Those properties have no DataMember, so only the numeric fields are serialized.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class PatientCase
    {
        [DataMember]
        public String CaseID { get; set; }

        [DataMember]
        public String CaseType { get; set; }

        [DataMember]
        public Int64 OpenDate {get;set;}

        [DataMember]
        public Int64? DOL {get;set;}

        [DataMember]
        public String RName {get;set;}
            
        [DataMember]
        public String FDRName {get;set;}
            
        [DataMember]
        public String FDRTel  {get;set;}

        public DateTime? dtOpenDate
        {
            get
            {
                return UnixConvert.FromUnixDateTime(OpenDate);
            }
            set
            {
                // Setting null stores 0, so a later read returns the date for 0 rather than null.
                OpenDate = value != null ? UnixConvert.ToUnixDateTime(value.Value) : 0;
            }
        }

        public DateTime? dtDOL
        {
            get
            {
                Int64? d = DOL;
                // DOL stays optional in both directions: null maps to null, and any other value is
                // converted.
                return d == null ? (DateTime?)null : UnixConvert.FromUnixDateTime(d.Value);
            }
            set
            {
                DOL = value == null ? (Int64?)null : UnixConvert.ToUnixDateTime(value.Value);
            }
        }

        public override String ToString()
        {
            return "(PatientCase: CaseID=" + CaseID + ", CaseType=" + CaseType + ")";
        }
    }
}
