/*
 * Runs the notification kinds that fire once a day, plus two kinds driven from outside the daily
 * pass. For a daily kind, AddToEmailQueue reads the rule's parameters and places today's
 * occurrence at the configured hour. It goes on only when the shared schedule check allows it,
 * then queues each message the subclass yields. Each message gets a hashed key built from the
 * kind, the rule, the message key and today's date. Subclasses build messages with PerAppointment
 * (one per booking row) or PerPatient (one per client row), except the provider agenda, which
 * folds a day into one message. The telemedicine and online-booking kinds queue nothing through
 * this daily path.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using BroadcastServiceLib.Agents;
using Veldenia.Models;

namespace BroadcastServiceLib.POCO.Notifications
{
    /// <summary>
    /// A kind that runs once a day at the hour of its parameters and queues one message per appointment or patient;
    /// the unique key keeps a message from being queued twice.
    /// </summary>
    public abstract class DailyNotification<TParams> : Notification where TParams : AbstractNotificationParams, new()
    {
        /// <summary>
        /// The base constructor calls the subclass's DefaultParams. Each override here only returns
        /// a new parameter object and needs no subclass state.
        /// </summary>
        protected DailyNotification()
        {
            EditParams = DefaultParams();
        }

        /// <summary>
        /// The value is added to midnight today to place the occurrence, e.g. 10 gives today 10:00.
        /// </summary>
        protected abstract int ScheduledHour(TParams parameters);

        /// <summary>
        /// Falls back to the defaults when the stored text yields no parameters.
        /// </summary>
        protected override INotificationParams ParseParams(string pluginParams) =>
            AbstractNotificationParams.ReadAndParseParams<TParams>(pluginParams) ?? DefaultParams();

        public override void AddToEmailQueue(string serverName, string dbName, EM_Notification notification)
        {
            // The cast holds because each subclass's DefaultParams returns its own TParams type.
            var parameters = (TParams)ParseParams(notification.Params);
            // With hour 10, a pass at 10:07 runs, a second pass at 10:12 is refused as the same
            // occurrence, and one at 10:16 is past the 15 minutes. The run is recorded before any
            // message is queued, so a failure below is not retried for that occurrence.
            if (!GetSchedule(dbName, notification.ID, DateTime.Today.AddHours(ScheduledHour(parameters)), Recurrence.Daily).CanExecute(15))
                return;
            using (var dbContext = UniversalCPR.Open(serverName, dbName))
            {
                var mailMergeService = new MailMergeService(serverName, dbName);
                // Attachments are loaded once and passed with every message of the run.
                var attachments = notification.EnumDeliveryType == DeliveryType.Email
                    ? EmailQueueHelper.GetEmailAttachmentsForNotification(dbContext, notification.ID)
                    : null;
                // Messages is enumerated inside the using, so its lazy merges and queries still
                // have an open context.
                foreach (var message in Messages(dbContext, notification, parameters, mailMergeService))
                {
                    // For example, a Birthday rule 5 and patient 123 hash "Birthday_5_123_"
                    // followed by today's yyyy-MM-dd, so a rerun the same day gives the same key.
                    int id = $"{Type}_{notification.ID}_{message.Key}_{DateTime.Today:yyyy-MM-dd}".GetHashCode();
                    // A trace line is written only when AddToEmailQueue returns true and a logger
                    // is set.
                    if (EmailQueueHelper.AddToEmailQueue(dbContext, message.SendTo, notification.EnumDeliveryType, message.Body, message.Subject,
                            id.ToString(CultureInfo.InvariantCulture), message.RefName, message.RefId, Description, message.PatientId, attachments))
                        BroadcastServiceAgent.Log?.Trace($"  added {notification.EnumDeliveryType} by {GetType().Name}[{dbName}|{notification.ID}]: sendTo={message.SendTo}");
                }
            }
        }

        protected abstract IEnumerable<QueuedMessage> Messages(UniversalCPR dbContext, EM_Notification notification, TParams parameters, MailMergeService mailMergeService);

        /// <summary>
        /// One message to queue. Key feeds the hashed id, and RefName with RefId names the record
        /// it refers to.
        /// </summary>
        protected class QueuedMessage
        {
            public string Key, SendTo, Subject, Body, RefName;
            public int? RefId;
            public long? PatientId;
        }

        /// <summary>
        /// One message per appointment, merged with the rule's texts.
        /// </summary>
        protected static IEnumerable<QueuedMessage> PerAppointment(IEnumerable<AppointmentDetails> appointments, EM_Notification notification, MailMergeService mailMergeService) =>
            appointments.Select(a => new QueuedMessage
            {
                Key = a.BookId.ToString(CultureInfo.InvariantCulture),
                SendTo = a.SendTo,
                Subject = mailMergeService.MergeToText(notification.EmailSubjectPlainText, a.PatientId, true, a),
                Body = mailMergeService.MergeToHtml(notification.EmailBodyHtml, a.PatientId, a),
                RefName = "Appointment",
                RefId = (int)a.BookId,
                PatientId = a.PatientId
            });

        /// <summary>
        /// One message per active patient chosen by the condition on Client c, opted in for the channel.
        /// </summary>
        protected static IEnumerable<QueuedMessage> PerPatient(UniversalCPR dbContext, EM_Notification notification, MailMergeService mailMergeService, string condition, params SqlParameter[] parameters)
        {
            // Email reads c.Email and NotifyApptByEmail; any other type reads c.MobilePhone and
            // NotifyApptBySMS.
            string sendToTypeColumn = notification.EnumDeliveryType == DeliveryType.Email ? "Email" : "MobilePhone";
            string dontSendTypeColumn = notification.EnumDeliveryType == DeliveryType.Email ? "NotifyApptByEmail" : "NotifyApptBySMS";
            // Only PatientId and SendTo are filled in each AppointmentDetails row. The condition
            // must use the alias c and is appended after AND.
            var patients = dbContext.Database.SqlQuery<AppointmentDetails>(
                $@"SELECT CAST(c.client_id as bigint) as PatientId, c.{sendToTypeColumn} as SendTo FROM Client c
                   WHERE c.active_client = 1 AND c.{dontSendTypeColumn} = 1 AND isnull(c.{sendToTypeColumn},'') != '' AND " + condition,
                parameters.Cast<object>().ToArray()).ToArray();
            // Select is lazy, so the merges run while the caller enumerates. RefId stays null
            // because the reference is the client.
            return patients.Select(p => new QueuedMessage
            {
                Key = p.PatientId.ToString(CultureInfo.InvariantCulture),
                SendTo = p.SendTo,
                Subject = mailMergeService.MergeToText(notification.EmailSubjectPlainText, p.PatientId, true),
                Body = mailMergeService.MergeToHtml(notification.EmailBodyHtml, p.PatientId),
                RefName = "Client",
                PatientId = p.PatientId
            });
        }
    }

    /// <summary>
    /// Parameters that only hold the hour of the daily run, 9 by default.
    /// </summary>
    public class HourParams : AbstractNotificationParams
    {
        public int ScheduledHour { get; set; } = 9;
    }

    public class AppointmentReminderNotification : DailyNotification<AppointmentReminderNotification.ViewParams>
    {
        public class ViewParams : AbstractNotificationParams
        {
            public int ScheduledHour { get; set; } = 10;
            /// <summary>
            /// One means the run picks tomorrow's appointments.
            /// </summary>
            public int DaysBefore { get; set; } = 1;
        }

        public override string Type => "Appointment_Remind";
        public override string Description => "Appointment Reminder";
        public override bool IsSingleInstance => true;
        public override bool BothDeliveryType => true;
        public override string DefSubject => "Appointment reminder for «PatientFirstName» «PatientLastName»";
        public override string DefEmailBody => "<HTML><BODY><P>Your «ActivityName» appointment with «ProviderName» is scheduled for «AppointmentDate» at «AppointmentStartTime». «BusinessName», «BusinessPhone».</P></BODY></HTML>";
        public override string DefSmsBody => DefEmailBody;
        protected override INotificationParams DefaultParams() => new ViewParams();
        protected override int ScheduledHour(ViewParams parameters) => parameters.ScheduledHour;

        /// <summary>
        /// For example, DaysBefore 2 selects bookings dated two days after today with status 0, 1
        /// or 5, for opted-in patients only.
        /// </summary>
        protected override IEnumerable<QueuedMessage> Messages(UniversalCPR dbContext, EM_Notification notification, ViewParams parameters, MailMergeService mailMergeService) =>
            PerAppointment(AppointmentQuery.Load(dbContext, notification.EnumDeliveryType, true, "b.Status IN (0,1,5) and b.app_date = @d",
                new SqlParameter("@d", DateTime.Today.AddDays(parameters.DaysBefore))), notification, mailMergeService);
    }

    public class BirthdayNotification : DailyNotification<HourParams>
    {
        public override string Type => "Birthday";
        public override string Description => "Birthday greeting";
        public override bool IsSingleInstance => true;
        public override bool BothDeliveryType => true;
        public override string DefSubject => "Happy birthday, «PatientFirstName»!";
        public override string DefEmailBody => "<HTML><BODY><P>Happy birthday, «PatientFirstName»! Best wishes from «BusinessName».</P></BODY></HTML>";
        public override string DefSmsBody => DefEmailBody;
        protected override INotificationParams DefaultParams() => new HourParams();
        protected override int ScheduledHour(HourParams parameters) => parameters.ScheduledHour;

        /// <summary>
        /// Matches month and day of birth, so a 29 February birthday matches only in a year that
        /// has that day.
        /// </summary>
        protected override IEnumerable<QueuedMessage> Messages(UniversalCPR dbContext, EM_Notification notification, HourParams parameters, MailMergeService mailMergeService) =>
            PerPatient(dbContext, notification, mailMergeService, "MONTH(c.DOB) = @m AND DAY(c.DOB) = @day",
                new SqlParameter("@m", DateTime.Today.Month), new SqlParameter("@day", DateTime.Today.Day));
    }

    public class IntakeAnniversaryNotification : DailyNotification<HourParams>
    {
        public override string Type => "IntakeAnniversary";
        public override string Description => "Intake anniversary";
        public override bool IsSingleInstance => true;
        public override bool BothDeliveryType => true;
        public override string DefSubject => "«PatientFirstName», thank you for another year with «BusinessName»";
        public override string DefEmailBody => "<HTML><BODY><P>«PatientFirstName», a year ago today you became a patient of «BusinessName». Thank you for your trust!</P></BODY></HTML>";
        public override string DefSmsBody => DefEmailBody;
        protected override INotificationParams DefaultParams() => new HourParams();
        protected override int ScheduledHour(HourParams parameters) => parameters.ScheduledHour;

        /// <summary>
        /// YEAR below the current year keeps out clients created this year, including today.
        /// </summary>
        protected override IEnumerable<QueuedMessage> Messages(UniversalCPR dbContext, EM_Notification notification, HourParams parameters, MailMergeService mailMergeService) =>
            PerPatient(dbContext, notification, mailMergeService, "MONTH(c.RecordCreationDate) = @m AND DAY(c.RecordCreationDate) = @day AND YEAR(c.RecordCreationDate) < @y",
                new SqlParameter("@m", DateTime.Today.Month), new SqlParameter("@day", DateTime.Today.Day), new SqlParameter("@y", DateTime.Today.Year));
    }

    /// <summary>
    /// Patients whose last visit was ScheduledDays ago and who have nothing booked since.
    /// </summary>
    public class ReminderToBookNotification : DailyNotification<ReminderToBookNotification.ViewParams>
    {
        public class ViewParams : AbstractNotificationParams
        {
            public int ScheduledHour { get; set; } = 10;
            /// <summary>
            /// The number of days back the last visit must fall, 30 by default.
            /// </summary>
            public int ScheduledDays { get; set; } = 30;
        }

        public override string Type => "ReminderToBook";
        public override string Description => "Patient retention";
        public override bool BothDeliveryType => true;
        public override string DefSubject => "«PatientFirstName», it is time for your next visit";
        public override string DefEmailBody => "<HTML><BODY><P>«PatientFirstName», it has been a while since your last visit. Call «BusinessName», «BusinessPhone», to book your next appointment.</P></BODY></HTML>";
        public override string DefSmsBody => DefEmailBody;
        protected override INotificationParams DefaultParams() => new ViewParams();
        protected override int ScheduledHour(ViewParams parameters) => parameters.ScheduledHour;

        /// <summary>
        /// MAX takes the latest booking with status 0, 1 or 5. With 30 days, a patient whose latest
        /// such booking is exactly 30 days ago matches, but any later booking, future ones
        /// included, moves the MAX and drops them.
        /// </summary>
        protected override IEnumerable<QueuedMessage> Messages(UniversalCPR dbContext, EM_Notification notification, ViewParams parameters, MailMergeService mailMergeService) =>
            PerPatient(dbContext, notification, mailMergeService,
                "(SELECT MAX(b.app_date) FROM Schedule_Book b WHERE b.client_id = c.client_id AND b.Status IN (0,1,5)) = @d",
                new SqlParameter("@d", DateTime.Today.AddDays(-parameters.ScheduledDays)));
    }

    /// <summary>
    /// The day's appointments of one provider, sent to the provider's addresses.
    /// </summary>
    public class ProviderDailyAgendaNotification : DailyNotification<ProviderDailyAgendaNotification.ViewParams>
    {
        /// <summary>
        /// ProviderId is compared with the booking's resource_id. ProviderList is left out of the
        /// XML, so it is not stored in the rule's parameters.
        /// </summary>
        public class ViewParams : AbstractNotificationParams
        {
            public int ScheduledHour { get; set; } = 7;
            public string ProviderId { get; set; }
            public string ProviderEmail { get; set; }
            [XmlIgnore]
            public List<Provider> ProviderList { get; set; } = new List<Provider>();
        }

        public override string Type => "ProviderDailyAgenda";
        public override string Description => "Provider daily agenda";
        public override string DefSubject => "Daily agenda for «AppointmentDate»";
        public override string DefEmailBody => "<HTML><BODY><P>«AppointmentStartTime» - «AppointmentEndTime» «PatientFirstName» «PatientLastName», «ActivityName»</P></BODY></HTML>";
        public override string DefSmsBody => DefEmailBody;
        protected override INotificationParams DefaultParams() => new ViewParams();
        protected override int ScheduledHour(ViewParams parameters) => parameters.ScheduledHour;

        protected override IEnumerable<QueuedMessage> Messages(UniversalCPR dbContext, EM_Notification notification, ViewParams parameters, MailMergeService mailMergeService)
        {
            // forPatient is false, so the day's bookings for the resource come back whatever the
            // patients' opt-in. A missing ProviderId becomes an empty string.
            var appointments = AppointmentQuery.Load(dbContext, notification.EnumDeliveryType, false, "b.resource_id = @r and b.Status IN (0,1,5) and b.app_date = @d",
                new SqlParameter("@r", parameters.ProviderId ?? string.Empty), new SqlParameter("@d", DateTime.Today));
            // Nothing is queued when the day has no bookings or no provider address is set.
            if (!appointments.Any() || string.IsNullOrWhiteSpace(parameters.ProviderEmail))
                return Enumerable.Empty<QueuedMessage>();
            // The body template is merged once per booking and the pieces are joined by newlines
            // inside one HTML wrapper, e.g. three bookings give three merged fragments.
            var body = "<HTML><BODY>" + string.Join(Environment.NewLine,
                appointments.Select(a => mailMergeService.MergeToHtml(notification.EmailBodyHtml, a.PatientId, a))) + "</BODY></HTML>";
            return new[]
            {
                new QueuedMessage
                {
                    // The key is the provider id, so one message per provider per day. The subject
                    // is merged with patient 0 and the earliest booking, because the rows are
                    // sorted by start.
                    Key = parameters.ProviderId, SendTo = parameters.ProviderEmail, Body = body, RefName = "Resource",
                    Subject = mailMergeService.MergeToText(notification.EmailSubjectPlainText, 0, true, appointments[0])
                }
            };
        }
    }

    /// <summary>
    /// Sent from the calendar for one booking (the module queues it); the service queues none by itself.
    /// </summary>
    public class TelemedicineInvitationNotification : Notification
    {
        /// <summary>
        /// The daily pass queues nothing for this kind; GetAppointmentDetails supplies data for one
        /// booking.
        /// </summary>
        public override string Type => "Telemedicine_Invitation";
        public override string Description => "Telemedicine invitation";
        public override bool IsSingleInstance => true;
        public override bool BothDeliveryType => true;
        public override string DefSubject => "Telemedicine appointment with «ProviderName»";
        public override string DefEmailBody => "<HTML><BODY><P>Your «ActivityName» appointment with «ProviderName» on «AppointmentDate» at «AppointmentStartTime» is online. Join here: «ProviderLink». «BusinessName», «BusinessPhone».</P></BODY></HTML>";
        public override string DefSmsBody => DefEmailBody;

        public override void AddToEmailQueue(string serverName, string dbName, EM_Notification notification)
        {
        }

        /// <summary>
        /// The booking's details for the rule's channel, or null when it has no patient to reach.
        /// </summary>
        public AppointmentDetails GetAppointmentDetails(string serverName, string dbName, EM_Notification notification, int bookId)
        {
            // forPatient is false, so opt-in and address are not checked. Null comes back only
            // when no non-reservation booking has that id.
            using (var dbContext = UniversalCPR.Open(serverName, dbName))
                return AppointmentQuery.Load(dbContext, notification.EnumDeliveryType, false, "book_id = @id", new SqlParameter("@id", bookId)).FirstOrDefault();
        }
    }

    /// <summary>
    /// Tells the provider of each new online booking, at the addresses of the parameters.
    /// </summary>
    public class NewOnlineBookingEventNotification : Notification, INewOnlineBookingEventNotification
    {
        /// <summary>
        /// Parameters naming the provider and the address to notify; ProviderList is not stored.
        /// </summary>
        public class ViewParams : AbstractNotificationParams
        {
            public string ProviderId { get; set; }
            public string ProviderEmail { get; set; }
            [XmlIgnore]
            public List<Provider> ProviderList { get; set; } = new List<Provider>();
        }

        public NewOnlineBookingEventNotification()
        {
            EditParams = DefaultParams();
        }

        public override string Type => "OnlineBooking_New";
        public override string Description => "New online booking";
        public string EventType => "NEW";
        public override string DefSubject => "New online booking: «PatientFirstName» «PatientLastName»";
        public override string DefEmailBody => "<HTML><BODY><P>«PatientFirstName» «PatientLastName» booked «ActivityName» online for «AppointmentDate» at «AppointmentStartTime».</P></BODY></HTML>";
        public override string DefSmsBody => DefEmailBody;
        protected override INotificationParams DefaultParams() => new ViewParams();
        /// <summary>
        /// Falls back to the defaults when the stored text yields no parameters.
        /// </summary>
        protected override INotificationParams ParseParams(string pluginParams) =>
            AbstractNotificationParams.ReadAndParseParams<ViewParams>(pluginParams) ?? DefaultParams();

        public override void AddToEmailQueue(string serverName, string dbName, EM_Notification notification)
        {
        }

        /// <summary>
        /// Every event in the list is handled, in the order given, and none is checked for being
        /// superseded or already processed.
        /// </summary>
        public void AddToEmailQueue(string serverName, string dbName, EM_Notification notification, List<EM_Events> allEvents)
        {
            if (allEvents == null) return;
            var parameters = (ViewParams)ParseParams(notification.Params);
            var service = new NotificationService(serverName, dbName);
            foreach (var notificationEvent in allEvents)
            {
                // With no provider address set, nothing is queued, but the event is still marked
                // processed below.
                if (!string.IsNullOrWhiteSpace(parameters.ProviderEmail))
                {
                    using (var dbContext = UniversalCPR.Open(serverName, dbName))
                    {
                        int objectId = Convert.ToInt32(notificationEvent.ObjectID);
                        // An empty provider id makes "@r = ''" true, so any resource's booking
                        // matches; otherwise only that resource's bookings match.
                        var appointment = AppointmentQuery.Load(dbContext, notification.EnumDeliveryType, false,
                            "book_id = @id and (@r = '' or b.resource_id = @r)",
                            new SqlParameter("@id", objectId), new SqlParameter("@r", parameters.ProviderId ?? string.Empty)).FirstOrDefault();
                        if (appointment != null)
                        {
                            var mailMergeService = new MailMergeService(serverName, dbName);
                            // The key hashes the rule id and event id without a date, so the same
                            // event always gives the same key.
                            int id = ("OnlineBooking_" + notification.ID + "_" + notificationEvent.ID).GetHashCode();
                            // The message goes to the configured provider address, not to the
                            // patient, and no attachments are passed.
                            EmailQueueHelper.AddToEmailQueue(dbContext, parameters.ProviderEmail, notification.EnumDeliveryType,
                                mailMergeService.MergeToHtml(notification.EmailBodyHtml, appointment.PatientId, appointment),
                                mailMergeService.MergeToText(notification.EmailSubjectPlainText, appointment.PatientId, true, appointment),
                                id.ToString(CultureInfo.InvariantCulture), "Appointment", objectId, Description, appointment.PatientId);
                        }
                    }
                }
                // Every event is marked for this channel, whether or not a message was queued.
                notificationEvent.SetProcessed(true, notification.EnumDeliveryType);
                service.MarkEventAsProcessed(notificationEvent.ID, notification.EnumDeliveryType);
            }
        }
    }
}
