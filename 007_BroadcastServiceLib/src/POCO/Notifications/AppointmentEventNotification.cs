/*
 * Queues patient messages for appointment calendar events, and holds the appointment query that
 * the other notification kinds share. AppointmentQuery.Load builds one SELECT over the bookings,
 * joined to client, activity, resource and staff. It picks the address column from the delivery
 * type and appends the caller's condition. The four-argument AddToEmailQueue takes each event in
 * turn. It skips an event when a later event exists for the same booking, or when the event was
 * already processed for the channel. Otherwise it loads the booking, merges the rule's subject and
 * body with it and queues one message. Every event it sees is then marked processed, whether or
 * not a message went out.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Veldenia.Models;

namespace BroadcastServiceLib.POCO.Notifications
{
    /// <summary>
    /// The appointment query the notification kinds share (the columns of AppointmentDetails); for patients it
    /// keeps only those opted in for the channel with an address or phone.
    /// </summary>
    internal static class AppointmentQuery
    {
        public static AppointmentDetails[] Load(UniversalCPR dbContext, DeliveryType deliveryType, bool forPatient, string condition, params SqlParameter[] parameters)
        {
            // Any delivery type other than Email reads the phone, e.g. SMS reads c.MobilePhone and
            // filters on NotifyApptBySMS.
            string sendToTypeColumn = deliveryType == DeliveryType.Email ? "Email" : "MobilePhone";
            string dontSendTypeColumn = deliveryType == DeliveryType.Email ? "NotifyApptByEmail" : "NotifyApptBySMS";
            // Start and end add the date column to the time columns. When the joined staff name is
            // NULL (e.g. no Staff row under the LEFT JOIN), ProviderName falls back to the
            // resource's staff_name.
            string query = $@"SELECT b.App_date + b.app_start_time as AppointmentStart, b.App_date + b.app_end_time as AppointmentEnd,
                                  c.{sendToTypeColumn} as SendTo,
                                  LTRIM(ISNULL(s.salutation + ' ' + s.first_name + ' '  + s.last_name, r.staff_name)) as ProviderName,
                                  LTRIM(s.first_name) as StaffFirstName,
                                  LTRIM(s.last_name) as StaffLastName,
                                  isnull(r.TelemedicineRoom,'') as ProviderLink,
                                  CAST(c.client_id as bigint) as PatientID, cast(book_id as bigint) as BookID, a.activity_name as ActivityName,
                                  isnull(b.isOnlineBooking, 0) as IsOnlineBooking
                                FROM Schedule_Book b
                                  JOIN Client c on b.client_id=c.client_id
                                  JOIN Activity a on a.activity_id=b.activity_id
                                  join [Resource] r on r.resource_id=b.resource_id
                                  LEFT OUTER JOIN Staff s ON s.staff_id=r.staff_id
                                WHERE UPPER(isnull(a.[activity_type],'')) != 'RESERVATION'" +
                           (forPatient ? $" AND c.{dontSendTypeColumn} = 1 AND isnull(c.{sendToTypeColumn},'') != ''" : string.Empty) +
                           " AND " + condition + " ORDER BY b.App_date, b.app_start_time";
            // The SqlParameters are passed as an object array, and ToArray runs the query here,
            // before the context is disposed.
            return dbContext.Database.SqlQuery<AppointmentDetails>(query, parameters.Cast<object>().ToArray()).ToArray();
        }
    }

    /// <summary>
    /// A notice to the patient per calendar event of one type (NEW, MOVE, NOSHOW), queued once per event.
    /// </summary>
    public abstract class AppointmentEventNotification : Notification, IEventNotification
    {
        /// <summary>
        /// The calendar event type this kind answers to, one of NEW, MOVE or NOSHOW in the
        /// subclasses.
        /// </summary>
        public abstract string EventType { get; }

        /// <summary>
        /// The booking's condition; @id is the booking, @d today.
        /// </summary>
        protected virtual string Condition => "book_id = @id and b.Status IN (0,1,5) and b.app_date >= @d";

        public override bool IsSingleInstance => true;
        public override bool BothDeliveryType => true;

        /// <summary>
        /// Only the overload with the events queues anything.
        /// </summary>
        public override void AddToEmailQueue(string serverName, string dbName, EM_Notification notification)
        {
        }

        /// <summary>
        /// Works only on the events handed in, and opens a new database context for each event that
        /// passes the checks.
        /// </summary>
        public void AddToEmailQueue(string serverName, string dbName, EM_Notification notification, List<EM_Events> allEvents)
        {
            // A null list queues nothing and marks nothing processed.
            if (allEvents == null) return;
            var service = new NotificationService(serverName, dbName);
            // Sorting by booking and then time, over a ToList snapshot, means a booking's events
            // come together and oldest first.
            foreach (var notificationEvent in allEvents.OrderBy(item => item.ObjectID).ThenBy(item => item.EventDateTime).ToList())
            {
                int objectId = Convert.ToInt32(notificationEvent.ObjectID);
                // A later event for the same booking supersedes this one.
                bool superseded = allEvents.Any(x => x.ObjectID == notificationEvent.ObjectID && x.EventDateTime > notificationEvent.EventDateTime);
                // For example, with events for booking 12 at 9:00 and 9:05, the 9:00 event is
                // superseded and only the 9:05 one can queue a message.
                if (!superseded && !notificationEvent.GetProcessed(notification.EnumDeliveryType))
                {
                    using (var dbContext = UniversalCPR.Open(serverName, dbName))
                    {
                        var recipients = AppointmentQuery.Load(dbContext, notification.EnumDeliveryType, true, Condition,
                            new SqlParameter("@id", objectId), new SqlParameter("@d", DateTime.Today));
                        // Exactly one row is required. No row comes back when the patient is not
                        // opted in, has no address, the status is outside 0, 1 or 5, or the date
                        // is before today.
                        if (recipients.Length == 1)
                        {
                            var appointment = recipients[0];
                            var mailMergeService = new MailMergeService(serverName, dbName);
                            // Attachments stored for the rule are loaded only for email; SMS
                            // passes null.
                            var attachments = notification.EnumDeliveryType == DeliveryType.Email
                                ? EmailQueueHelper.GetEmailAttachmentsForNotification(dbContext, notification.ID)
                                : null;
                            string body = mailMergeService.MergeToHtml(notification.EmailBodyHtml, appointment.PatientId, appointment);
                            string subject = mailMergeService.MergeToText(notification.EmailSubjectPlainText, appointment.PatientId, true, appointment);
                            // The key hashes the rule id, the event's type, today's date as
                            // yyyy-MM-dd and the event id. The same event therefore gives the same
                            // key all day.
                            int id = ("AppointmentNotification_" + notification.ID + notificationEvent.EventType
                                      + DateTime.Today.ToString("yyyy-MM-dd") + "_" + notificationEvent.ID).GetHashCode();
                            // The message is referenced to the booking as "Appointment" with its
                            // id and the patient id.
                            EmailQueueHelper.AddToEmailQueue(dbContext, appointment.SendTo, notification.EnumDeliveryType, body, subject,
                                id.ToString(CultureInfo.InvariantCulture), "Appointment", objectId, Description, appointment.PatientId, attachments);
                        }
                    }
                }
                // Marking happens for skipped and superseded events too, in memory and through the
                // service, so none of them is taken up again for this channel.
                notificationEvent.SetProcessed(true, notification.EnumDeliveryType);
                service.MarkEventAsProcessed(notificationEvent.ID, notification.EnumDeliveryType);
            }
        }
    }

    public class NewAppointmentNotification : AppointmentEventNotification
    {
        public override string Type => "Appointment_New";
        public override string Description => "New Appointment";
        public override string EventType => "NEW";
        public override string DefSubject => "Appointment booked for «PatientFirstName» «PatientLastName»";
        public override string DefEmailBody => "<HTML><BODY><P>Your «ActivityName» appointment with «ProviderName» is booked for «AppointmentDate» at «AppointmentStartTime». «BusinessName», «BusinessPhone».</P></BODY></HTML>";
        /// <summary>
        /// Text messages start from the same default text as the email body.
        /// </summary>
        public override string DefSmsBody => DefEmailBody;
    }

    public class MoveAppointmentNotification : AppointmentEventNotification
    {
        public override string Type => "Appointment_Move";
        public override string Description => "Moved Appointment";
        public override string EventType => "MOVE";
        public override string DefSubject => "Appointment moved for «PatientFirstName» «PatientLastName»";
        public override string DefEmailBody => "<HTML><BODY><P>Your «ActivityName» appointment with «ProviderName» was moved to «AppointmentDate» at «AppointmentStartTime». «BusinessName», «BusinessPhone».</P></BODY></HTML>";
        public override string DefSmsBody => DefEmailBody;
    }

    public class MissedAppointmentNotification : AppointmentEventNotification
    {
        public override string Type => "Appointment_Missed";
        public override string Description => "Missed Appointment";
        public override string EventType => "NOSHOW";
        // A missed visit lies in the past, so only the booking is matched.
        protected override string Condition => "book_id = @id and @d = @d";
        public override string DefSubject => "Missed appointment for «PatientFirstName» «PatientLastName»";
        public override string DefEmailBody => "<HTML><BODY><P>You missed your «ActivityName» appointment with «ProviderName» on «AppointmentDate» at «AppointmentStartTime». Please call «BusinessName», «BusinessPhone».</P></BODY></HTML>";
        public override string DefSmsBody => DefEmailBody;
    }
}
