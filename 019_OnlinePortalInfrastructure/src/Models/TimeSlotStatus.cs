/*
 * A time slot with an Availability string, printed after the base slot text for logging.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class TimeSlotStatus : TimeSlot
    {
        [DataMember]
        public String Availability {get;set;}

        public override string ToString()
        {
            return "(TimeSlotStatus: " + base.ToString() + ", Availability=" + Availability + ")";
        }
    }
}
