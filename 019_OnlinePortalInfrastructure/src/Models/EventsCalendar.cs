/*
 * Extends Calendar with the events it holds and prints both for logging.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [DataContract]
    [Serializable]
    public class EventsCalendar : Calendar
    {
        [DataMember]
        public Event[] Events { get; set; }

        public override String ToString()
        {
            // Joins events with ", " and no leading separator; Events must be non-null, and an
            // empty array adds an empty string.
            String events = Events.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + String.Format("{0}", elem));
            return "(EventsCalendar: " + base.ToString() + ", " + events + ")";
        }

    }
}
