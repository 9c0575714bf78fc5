/*
 * Describes how an event repeats: a frequency, the values in RepeatOn, an occurrence count and a
 * TypeOccurrences string, all serialized as data members.
 */
using System;
using System.Runtime.Serialization;
using System.Linq;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class EventRecurringParameter
    {
        [DataMember]
        public int RepeatFrequency {get;set;}
            
        [DataMember]
        public int[] RepeatOn {get;set;}
            
        [DataMember]
        public int NumberOccurrences {get;set;}
            
        [DataMember]
        public string TypeOccurrences {get;set;}
        /// <summary>
        /// Builds a log line in which RepeatOn is joined with commas, so {1,3} prints as
        /// RepeatOn=[1,3].
        /// </summary>
        public override string ToString()
        {
            return string.Format("EventRecurringParameter: RepeatFrequency={0}, NumberOccurrences={1}, TypeOccurrences='{2}',",
            RepeatFrequency, NumberOccurrences, TypeOccurrences) + " RepeatOn=[" + string.Join(",", RepeatOn) + "]";
        }
    }

}
