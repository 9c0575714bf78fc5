/*
 * Request data for creating a recurring event: the activity and client it belongs to, a
 * description, an Ip string and one TimeSlot per occurrence, all exchanged as data members.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class CreateEventRecurringParameter
    {
        [DataMember]
        public Int32 ActivityId {get;set;}
            
        [DataMember]
        public Int32 ClientId {get;set;}
            
        [DataMember]
        public String Description {get;set;}
            
        [DataMember]
        public String Ip {get;set;}
            
        [DataMember]
        public TimeSlot[] Events {get;set;}
            
    }
}
