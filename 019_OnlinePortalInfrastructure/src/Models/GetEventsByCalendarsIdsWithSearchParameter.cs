/*
 * Request data naming the calendars to read events from, together with a search string to filter
 * them.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class GetEventsByCalendarsIdsWithSearchParameter
    {
        [DataMember]
        public Int32[] CalendarIds {get;set;}

        [DataMember]
        public String SearchParam { get; set; }
    }
}
