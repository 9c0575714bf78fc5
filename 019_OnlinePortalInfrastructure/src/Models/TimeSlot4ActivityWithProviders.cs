/*
 * A time slot paired with the provider calendars available in it.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class TimeSlot4ActivityWithProviders : TimeSlot
    {
        [DataMember]
        public ProviderInfo[] Calendars {get;set;}

        /// <summary>
        /// Starts with an empty Calendars array, so ToString can aggregate it without a null check.
        /// </summary>
        public TimeSlot4ActivityWithProviders()
        {
            Calendars = new ProviderInfo[0];
        }

        /// <summary>
        /// Times are set through the base setters, which also fill the date strings.
        /// </summary>
        public TimeSlot4ActivityWithProviders(DateTime start, DateTime end)
            : base(start, end)
        {
            Calendars = new ProviderInfo[0];
        }

        public override string ToString()
        {
            // Each ProviderInfo prints its id and name, with ", " between them.
            String calendars = Calendars.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + String.Format("{0}", elem));
            return "(TimeSlot4ActivityWithProviders: " + base.ToString() + ", Calendars: " + calendars + ")";
        }
    }
}
