/*
 * Holds the settings for the same-day reminder: the hour at which the reminder window opens, which
 * defaults to 19, plus a fixed set of hour labels for display.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BroadcastServiceLib.POCO.Notifications
{
    public class ViewParams : AbstractNotificationParams
    {
        private int _scheduledHour;

        #region Overrides of AbstractNotificationParams

        public static INotificationParams DefaultParams()
        {
            return new ViewParams()
            {
                ScheduledHour = 19
            };
        }

        public int ScheduledHour
        {
            get
            {
                return _scheduledHour;
            }
            set
            {
                _scheduledHour = value;
                // The change notification is raised on every assignment, even when the value is
                // unchanged.
                RaisePropertyChanged("ScheduledHour");
            }
        }

        #endregion

        /// <summary>
        /// XmlIgnore keeps this label table out of the serialized parameters; it maps hour keys to
        /// display text.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> TimeList { get; } = new Dictionary<string, string>()
        {
            { "6", "6AM"},
            { "7", "7AM"},
            { "8", "8AM"}
        };
    }
}
