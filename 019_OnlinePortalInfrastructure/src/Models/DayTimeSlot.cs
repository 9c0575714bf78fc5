/*
 * Extends a time slot with an availability label and the sub-slots inside it; ToString reports
 * only their count, and prints an empty count when AvailableSlots is null.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    /// <summary>
    /// Time slot
    /// </summary>
    [Serializable]
    [DataContract]
    public class DayTimeSlot : TimeSlot
    {
        [DataMember]
        public string Availability { get; set; }

        [DataMember]
        public TimeSlot[] AvailableSlots { get; set; }

        public override string ToString()
        {
            return $"(DayTimeSlot: {base.ToString()}, Availability={Availability}, AvailableSlots={AvailableSlots?.Length})";
        }
    }
}
