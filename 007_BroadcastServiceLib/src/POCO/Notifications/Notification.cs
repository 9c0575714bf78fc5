using System;
using System.Collections.Concurrent;
using Veldenia.Models;

namespace BroadcastServiceLib.POCO.Notifications
{
    /// <summary>
    /// One kind of notification: its texts, its parameters and how it queues messages for a rule (EM_Notification).
    /// </summary>
    public abstract class Notification
    {
        // The occurrence each rule last ran for, per database and rule id.
        private static readonly ConcurrentDictionary<string, DateTime> LastRuns = new ConcurrentDictionary<string, DateTime>();

        public abstract string Type { get; }
        public abstract string Description { get; }
        public virtual bool IsSingleInstance => false;
        public virtual bool BothDeliveryType => false;
        public abstract string DefSubject { get; }
        public abstract string DefEmailBody { get; }
        public abstract string DefSmsBody { get; }

        /// <summary>
        /// The parameters being edited for a rule of this kind; their ToString is stored in EM_Notification.Params.
        /// </summary>
        public INotificationParams EditParams { get; set; }

        protected virtual INotificationParams DefaultParams() => null;

        protected virtual INotificationParams ParseParams(string pluginParams) => DefaultParams();

        public abstract void AddToEmailQueue(string serverName, string dbName, EM_Notification notification);

        /// <summary>
        /// The rule's schedule with its first occurrence at start; CanExecute lets each occurrence run once.
        /// </summary>
        protected RuleSchedule GetSchedule(string dbName, int notificationId, DateTime start, Recurrence recurrence) =>
            new RuleSchedule($"{dbName}|{notificationId}", start, recurrence);

        protected class RuleSchedule
        {
            private readonly string _key;
            private readonly Schedule _schedule;

            public RuleSchedule(string key, DateTime start, Recurrence recurrence)
            {
                _key = key;
                _schedule = new Schedule { StartDateTime = start, Recurrence = recurrence };
            }

            /// <summary>
            /// True once per occurrence, within toleranceMinutes after it.
            /// </summary>
            public bool CanExecute(int toleranceMinutes)
            {
                var now = DateTime.Now;
                var occurrence = _schedule.LastOccurrence(now);
                if (occurrence == null || now >= occurrence.Value.AddMinutes(toleranceMinutes))
                    return false;
                if (LastRuns.TryGetValue(_key, out var last) && last == occurrence.Value)
                    return false;
                LastRuns[_key] = occurrence.Value;
                return true;
            }
        }

        /// <summary>
        /// An iCalendar attachment (not yet stored) with one event per appointment, located at the
        /// business; its summary is the activity or else eventType.
        /// </summary>
        public static EM_EmailAttachments MakeIcs(UniversalCPR dbContext, AppointmentDetails[] appointments, string eventType)
        {
            string Escape(string text) => (text ?? string.Empty).Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r", "").Replace("\n", "\\n");
            var location = System.Linq.Enumerable.FirstOrDefault(dbContext.Business_Center)?.BusinessName;
            var ics = new System.Text.StringBuilder("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//eBroadcast//EN\r\nMETHOD:PUBLISH\r\n");
            foreach (var appointment in appointments)
            {
                ics.Append("BEGIN:VEVENT\r\n")
                   .Append("UID:appointment-").Append(appointment.BookId).Append("\r\n")
                   .Append("DTSTAMP:").Append(DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'")).Append("\r\n")
                   .Append("DTSTART:").Append(appointment.AppointmentStart.ToString("yyyyMMdd'T'HHmmss")).Append("\r\n")
                   .Append("DTEND:").Append(appointment.AppointmentEnd.ToString("yyyyMMdd'T'HHmmss")).Append("\r\n")
                   .Append("SUMMARY:").Append(Escape(appointment.ActivityName ?? eventType)).Append("\r\n")
                   .Append("LOCATION:").Append(Escape(location)).Append("\r\n")
                   .Append("END:VEVENT\r\n");
            }
            ics.Append("END:VCALENDAR\r\n");
            return new EM_EmailAttachments { FileName = "appointment.ics", FileContent = System.Text.Encoding.UTF8.GetBytes(ics.ToString()) };
        }
    }
}
