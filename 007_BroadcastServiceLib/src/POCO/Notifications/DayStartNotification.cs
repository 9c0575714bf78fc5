/*
 * Sends a same-day appointment reminder once a day. When the notification's schedule allows a run
 * at today's configured hour, it reads the bookings that start between that hour and the end of
 * the day. It keeps those at least 45 minutes away and sends each patient a single message.
 * Appointments already queued under this notification's description for that patient are left out,
 * so a repeated run adds only bookings not yet covered. One pending appointment uses the
 * notification's own body with the booking id as reference; several use one MultiBody paragraph
 * each and their ids joined by '|'.
 */
using Veldenia.Models;

using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq.Expressions;
using BroadcastServiceLib.Agents;

namespace BroadcastServiceLib.POCO.Notifications
{
    public class DayStartNotification : Notification
    {
        public DayStartNotification()
        {
            // EditParams starts from the same defaults that DefaultParams returns.
            this.EditParams = ViewParams.DefaultParams();

        }


        public override string Type => "DayStart_Remind";
        public override string Description => "Appointment reminder - same day"; 

        public override bool IsSingleInstance => true;
        public override bool BothDeliveryType => true;

        public override string DefSubject =>
            "Appointment reminder for «PatientFirstName» «PatientLastName»";

        public override string DefEmailBody =>
            "<HTML><BODY><P><SPAN STYLE=\"font - family:Calibri; font - style:normal; font - weight:normal; font - size:16; \">Your «ActivityName» appointment with «ProviderName» is scheduled for «AppointmentDate» at «AppointmentStartTime». «BusinessName», «BusinessPhone».</SPAN></P></BODY></HTML>";

        public override string DefSmsBody =>
            "<HTML><BODY><P><SPAN STYLE=\"font-family:Calibri;font-style:normal;font-weight:normal;font-size:16;\">«ActivityName» appointment on «AppointmentDate» @ «AppointmentStartTime» with «ProviderName»</SPAN></P></BODY></HTML>";


        protected override INotificationParams DefaultParams()
        {
            return ViewParams.DefaultParams();
        }

        protected override INotificationParams ParseParams(string pluginParams)
        {
            // When the stored text yields no ViewParams, the defaults are used instead.
            ViewParams defaultParams = AbstractNotificationParams.ReadAndParseParams<ViewParams>(pluginParams);
            return defaultParams ?? DefaultParams();
        }

        /// <summary>
        /// This is the per-appointment paragraph that is merged once for each booking when a
        /// patient has more than one. The paragraphs are concatenated inside a single HTML and BODY
        /// wrapper.
        /// </summary>
        private const string MultiBody =
            "<P><SPAN STYLE=\"font-family:Calibri;font-style:normal;font-weight:normal;font-size:16;\">«ActivityName» appointment on «AppointmentDate» @ «AppointmentStartTime» with «ProviderName»</SPAN></P>"
;

        public override void AddToEmailQueue(string serverName, string dbName,EM_Notification notification)
        {
            try
            {
                ViewParams parameters = (ViewParams)this.ParseParams(notification.Params);

                // The run stops here unless the Daily schedule for today at ScheduledHour allows
                // execution; 15 is passed on to CanExecute unchanged.
                if (!this.GetSchedule(dbName,notification.ID,DateTime.Today.AddHours(parameters.ScheduledHour),Recurrence.Daily).CanExecute(15))
                {
                    return;
                }

                DateTime today = DateTime.Today;

                // The window opens at ScheduledHour today and closes at 23:59:59. With
                // ScheduledHour 8 it runs from 08:00:00 to 23:59:59 of the same day.
                DateTime dtBegin = today.AddHours(parameters.ScheduledHour);
                

                DateTime dtEnd = today.AddDays(1).AddSeconds(-1); // end of day

                using (var dbContext = UniversalCPR.Open(serverName, dbName))
                {
                        string sendToTypeColumn = notification.EnumDeliveryType == DeliveryType.Email ? "Email" : "MobilePhone";
                        string dontSendTypeColumn = notification.EnumDeliveryType == DeliveryType.Email ? "NotifyApptByEmail" : "NotifyApptBySMS";

                        // The query selects bookings with Status 0, 1 or 5 whose start falls
                        // within the window, for clients who opted in on this channel and have a
                        // non-empty address or number.
                        string queryString = $@"SELECT b.App_date + b.app_start_time as AppointmentStart, b.App_date + b.app_end_time as AppointmentEnd,
                                  c.{sendToTypeColumn} as SendTo,
                                  LTRIM(ISNULL(s.salutation + ' ' + s.first_name + ' '  + s.last_name, r.staff_name)) as ProviderName,
                                  LTRIM(s.first_name) as StaffFirstName,
                                  LTRIM(s.last_name) as StaffLastName,
                                  isnull(r.TelemedicineRoom,'') as ProviderLink,
                                  CAST(c.client_id as bigint) as PatientID, cast(book_id as bigint) as BookID, a.activity_name as ActivityName
                                FROM Schedule_Book b
                                  JOIN Client c on b.client_id=c.client_id
                                  JOIN Activity a on a.activity_id=b.activity_id
                                  join [Resource] r on r.resource_id=b.resource_id
                                  LEFT OUTER JOIN Staff s ON s.staff_id=r.staff_id
                                WHERE c.{dontSendTypeColumn} = 1
                                  AND isnull(c.{sendToTypeColumn},'') != ''
                                  and b.Status IN (0,1,5)
                                  and (b.App_date + b.app_start_time) BETWEEN @dtBegin AND @dtEnd
                                ORDER By app_start_time";

                        SqlParameter spBegin = new SqlParameter("@dtBegin", SqlDbType.DateTime);
                        SqlParameter spEnd = new SqlParameter("@dtEnd", SqlDbType.DateTime);
                        spBegin.Value = dtBegin;
                        spEnd.Value = dtEnd;

                        // The 180-second command timeout applies to this query.
                        var result = dbContext.SetCommandTimeout(180).Database.SqlQuery<AppointmentDetails>(queryString, spBegin, spEnd).ToList();
                        // Bookings starting less than 45 minutes after the moment of the run are
                        // dropped. At 08:00, a booking at 08:30 (30 minutes) is dropped and one at
                        // 09:00 (60 minutes) is kept. The rest are grouped by patient, so each
                        // patient gets one message.
                        var grouped =
                            result.Where(app => (app.AppointmentStart - DateTime.Now).TotalMinutes >=
                                                45).GroupBy(a => a.PatientId).ToArray();

                        // If no patient has a qualifying booking, the run ends before any merge
                        // service or attachments are created.
                        if (!grouped.Any()) return;

                        MailMergeService mailMergeService = new MailMergeService(serverName, dbName);

                        // Attachments are fetched once and shared by every patient's message; for
                        // SMS they are null.
                        List<EM_EmailAttachments> attachments =
                            notification.EnumDeliveryType == DeliveryType.Email
                                ? EmailQueueHelper.GetEmailAttachmentsForNotification(dbContext, notification.ID)
                                : null;

                        foreach (var item in grouped)
                        {
                            var result2 = item.ToArray();
                            var deliveryType = notification.DeliveryType;

                            // For each appointment, the queue is searched for an entry with this
                            // delivery type, this Description and this patient that refers to the
                            // booking. It refers to the booking either through RefID or through an
                            // AppIds token at the start, middle or end of a '|' list. For example,
                            // AppIds "12|42|57" matches booking 42 via "|42|". Any match removes
                            // the appointment; this runs one database query per appointment.
                            result2 = result2.Where(a =>
                                    dbContext.EM_EmailQueue.Where(m =>
                                                                                     m.DeliveryType == deliveryType &&
                                                                                     m.EventType ==
                                                                                     this.Description && m.ClientID ==
                                                                                     item.Key &&
                                                                                     (m.RefID ==
                                                                                      a.BookId ||
                                                                                      m.AppIds != null)
                                                                                     ).ToList().FirstOrDefault(m =>
                                                                                     m.RefID == a.BookId ||
                                                                                     (!string.IsNullOrEmpty(m.AppIds) &&
                                                                                      (m.AppIds
                                                                                           .StartsWith(
                                                                                               a.BookId.ToString() +
                                                                                               "|") ||
                                                                                       m.AppIds
                                                                                           .Contains(
                                                                                               "|" +
                                                                                               a.BookId.ToString() +
                                                                                               "|") ||
                                                                                       m.AppIds
                                                                                           .EndsWith(
                                                                                               "|" +
                                                                                               a.BookId
                                                                                                   .ToString())))) ==
                                                                                 null).OrderBy(a => a.AppointmentStart)
                                .ToArray();

                            if (result2.Any())
                            {
                                // The earliest remaining appointment supplies the subject merge,
                                // the SendTo address and the date in the key.
                                var appointment = result2.OrderBy(a => a.AppointmentStart).First();

                                // The scheduled time of the queue entry is the window start, not
                                // the appointment time.
                                DateTime scheduledFor = dtBegin;

                                string title = mailMergeService.MergeToText(notification.EmailSubjectPlainText, item.Key, true,appointment);

                                // With several appointments, each is merged into MultiBody and the
                                // results are joined by newlines. With exactly one, the
                                // notification's configured body is merged instead.
                                string body = result2.Length > 1
                                    ? "<HTML><BODY>" + result2.Aggregate("", (current, elem) =>
                                          current + (current == "" ? "" : Environment.NewLine) + mailMergeService.MergeToHtml(MultiBody,item.Key,elem)) + "</BODY></HTML>"
                                    : mailMergeService.MergeToHtml(notification.EmailBodyHtml,item.Key, appointment);

                                // Booking ids are sorted ascending and joined with '|'. For
                                // example, bookings 57 and 12 give "12|57", so the same set always
                                // produces the same text.
                                var ids = result2.OrderBy(a => a.BookId).Aggregate("",(current,elem)=>current + (current == "" ? "" : "|") + elem.BookId);

                                // The key hashes the notification id, the patient id, the id list
                                // and the appointment date. Running again on the same day for the
                                // same set of bookings therefore gives the same key.
                                int id = (string.Format("DayStartReminder_{0}_{1}_", notification.ID, item.Key) + ids + appointment.AppointmentStart.Date.ToString("yyyy-MM-dd")).GetHashCode();
                        


                                // A single appointment is referenced through RefID with no AppIds;
                                // several are referenced through the joined ids with a null RefID.
                                // The duplicate check above relies on exactly this split.
                                if (EmailQueueHelper.AddToEmailQueue(dbContext, appointment.SendTo, notification.EnumDeliveryType,
                                        body, title, id.ToString(CultureInfo.InvariantCulture), "Appointment",
                                        result2.Length == 1 ? Convert.ToInt32(appointment.BookId) : (int?) null,
                                        this.Description, item.Key, attachments,scheduledFor,result2.Length > 1 ? ids : null))
                                {
                                    // The trace line is written only when EmailQueueHelper reports
                                    // that the entry was added.
                                    BroadcastServiceAgent.Log.Trace(String.Format("  added {0} by", notification.EnumDeliveryType) +
                                                                    String.Format(" {0}[{1}|{2}|{3}]: ", "DayStartNotification", dbName, notification.ID, notification.Description) +
                                                                    String.Format("clientId={0}, sendTo={1}", item.Key, appointment.SendTo));
                                }


                            }

                        }
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
