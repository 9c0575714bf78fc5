/*
 * Adds the provider's activities to ProviderInfo and appends them to the base log string.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class ProviderInfoWithActivities : ProviderInfo
    {
        [DataMember]
        public ActivityInfo[] Activities { get; set; }

        public override String ToString()
        {
            // Activities must be non-null here; an empty array prints "Activities: " with nothing
            // after it.
            String activities = Activities.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + String.Format("{0}", elem));
            return "(ProviderInfoWithActivities: " + base.ToString() + ", Activities: " + activities + ")";
        }

    }
}
