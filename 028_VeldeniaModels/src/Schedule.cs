using System;
using System.Globalization;

namespace Veldenia.Models
{
    public enum Recurrence
    {
        NonRecurring,
        ScheduleNowOnce,
        Daily,
        Weekly
    }

    /// <summary>
    /// When a broadcast or notification runs; stored as text in the Schedule columns ("Daily|2024-05-01T19:00:00").
    /// </summary>
    public class Schedule
    {
        public Recurrence Recurrence { get; set; }
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// A one-time schedule starting now.
        /// </summary>
        public static Schedule CreateNew() => new Schedule { Recurrence = Recurrence.NonRecurring, StartDateTime = DateTime.Now };

        public override string ToString() =>
            Recurrence + "|" + StartDateTime.ToString("s", CultureInfo.InvariantCulture);

        /// <summary>
        /// Null for text that is not a stored schedule.
        /// </summary>
        public static Schedule CreateFromText(string text)
        {
            var parts = (text ?? string.Empty).Split('|');
            if (parts.Length != 2 || !Enum.TryParse(parts[0], out Recurrence recurrence) ||
                !DateTime.TryParse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.None, out var start))
                return null;
            return new Schedule { Recurrence = recurrence, StartDateTime = start };
        }

        /// <summary>
        /// The latest occurrence at or before the given time, or null when none has come yet.
        /// </summary>
        public DateTime? LastOccurrence(DateTime now)
        {
            if (now < StartDateTime)
                return null;
            switch (Recurrence)
            {
                case Recurrence.Daily:
                    return now.Date.Add(StartDateTime.TimeOfDay) <= now ? now.Date.Add(StartDateTime.TimeOfDay) : now.Date.AddDays(-1).Add(StartDateTime.TimeOfDay);
                case Recurrence.Weekly:
                    return StartDateTime.AddDays(Math.Floor((now - StartDateTime).TotalDays / 7) * 7);
                default:
                    return StartDateTime;
            }
        }
    }
}
