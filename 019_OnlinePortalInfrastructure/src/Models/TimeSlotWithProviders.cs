/*
 * A time slot carrying providers with their activities in CalendarIds.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class TimeSlotWithProviders : TimeSlot
    {
        [DataMember]
        public ProviderInfoWithActivities[] CalendarIds {get;set;}
            
        /// <summary>
        /// CalendarIds starts empty, so ToString works before any provider is added.
        /// </summary>
        public TimeSlotWithProviders()
        {
            CalendarIds = new ProviderInfoWithActivities[0];
        }

        /// <summary>
        /// The base constructor sets Start, End and both date strings from the given times.
        /// </summary>
        public TimeSlotWithProviders(DateTime start, DateTime end)
            : base(start, end)
        {
            CalendarIds = new ProviderInfoWithActivities[0];
        }

        public override string ToString()
        {
            // Each provider prints through ProviderInfoWithActivities.ToString, joined with ", ".
            String cls = CalendarIds.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + String.Format("{0}", elem));
            return "(TimeSlotWithProviders: " + base.ToString() + ", CalendarIds: " + cls + ")";
        }
    }
}
