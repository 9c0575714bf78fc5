/*
 * Describes a provider's calendar: id, name, a minimum duration and a time zone that defaults to
 * Constants.CurrTimeZone.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class ProviderInfo
    {
        [DataMember]
        public Int32 CalendarId { get; set; }

        [DataMember]
        public String CalendarName { get; set; }

        [DataMember]
        public Int64 minDuration { get; set; }

        [DataMember]
        public String TimeZone { get; set; } = Constants.CurrTimeZone;

        /// <summary>
        /// TimeSpan view of minDuration. Both directions go through UnixConvert, and only the Int64
        /// field is serialized.
        /// </summary>
        public TimeSpan MinDuration { get { return UnixConvert.FromMinute2TimeSpan(minDuration); } set {minDuration = UnixConvert.ToMinuteTimeSpan(value); } }

        public override String ToString()
        {
            return String.Format("(ProviderInfo: CalendarId={0}, CalendarName='{1}')",
                    CalendarId, CalendarName);
        }
    }
}
