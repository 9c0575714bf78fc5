/*
 * Appointment data that MailMergeService can use as its merge source. Every public property,
 * including the read-only formatted date and time getters built from AppointmentStart and
 * AppointmentEnd, becomes a «Name» placeholder; DateTime, long and bool values merge through their
 * default ToString.
 */
using System;
using System.Globalization;

namespace BroadcastServiceLib.POCO.Notifications
{
    public class AppointmentDetails : IMergeDataSource
    {
        public long BookId { get; set; }
        public long PatientId { get; set; }

        /// <summary>
        /// Invariant culture gives an English month name, the day without a leading zero and a
        /// four-digit year.
        /// </summary>
        public string AppointmentDate { get {return AppointmentStart.ToString("MMMM d, yyyy", CultureInfo.InvariantCulture);} }
        /// <summary>
        /// Twelve-hour clock with a two-digit hour; unlike AppointmentDate this uses the current
        /// culture, so the AM/PM designator follows it.
        /// </summary>
        public string AppointmentStartTime {get { return AppointmentStart.ToString("hh:mm tt"); }}
        public string AppointmentEndTime {get { return AppointmentEnd.ToString("hh:mm tt"); }}
        public DateTime AppointmentStart { get; set; }
        public DateTime AppointmentEnd { get; set; }
        public bool IsOnlineBooking { get; set; }
        public string SendTo { get; set; }
        public string ActivityName { get; set; }
        public string ProviderName { get; set; }
        public string ProviderLink { get; set; }
        public string StaffFirstName { get; set; }
        public string StaffLastName { get; set; }
        public string PatientEmail { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string BusinessName { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessPhone { get; set; }
        public string BusinessEmail { get; set; }
        public string BusinessFax { get; set; }
        public string BusinessLink { get; set; }
        public string BusinessLogo { get; set; }
    }
}
