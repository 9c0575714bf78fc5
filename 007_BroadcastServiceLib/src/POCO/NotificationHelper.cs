/*
 * Keeps the fixed set of notification kinds, one instance each, created once when the class is
 * first used. It also reads text resources embedded in this assembly, returning the resource as a
 * string, or null when the name is not found or reading fails.
 */
using BroadcastServiceLib.POCO.Notifications;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace BroadcastServiceLib.POCO
{
    public static class NotificationHelper
    {
        /// <summary>
        /// A List, so enumeration follows this order; the same instances are shared by every
        /// caller.
        /// </summary>
        public static IEnumerable<Notification> NotificationTypes { get; } = new List<Notification>
        {
            new NewAppointmentNotification(),
            new CancelAppointmentNotification(),
            new MissedAppointmentNotification(),
            new MoveAppointmentNotification(),

            new BirthdayNotification(),
            new IntakeAnniversaryNotification(),

            new ProviderDailyAgendaNotification(),
            new AppointmentReminderNotification(),
            new TelemedicineInvitationNotification(),

            new DayStartNotification(),

            new NewOnlineBookingEventNotification(),

            new ReminderToBookNotification()
        };

        public static String GetTextFromResource(String resName)
        {
            try
            {
                using (var st = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName))
                {
                    // A missing resource gives a null stream; throwing here sends it to the catch,
                    // so it also returns null.
                    using (var sr = new StreamReader(st ?? throw new InvalidOperationException()))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
