/*
 * Queues cancellation notices for booked appointments, driven by a list of appointment events
 * rather than by a schedule. The four-argument AddToEmailQueue walks the events booking by booking
 * in time order. It skips any event that a later NEW or still-unprocessed event for the same
 * booking overrides. Otherwise it looks up the booking, and when exactly one qualifying row comes
 * back it mail-merges the subject and body and hands them to EmailQueueHelper. Every event it
 * reaches ends up marked processed for the notification's delivery type, both on the event object
 * and through NotificationService.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

using Veldenia.Models;

namespace BroadcastServiceLib.POCO.Notifications
{
    public class CancelAppointmentNotification:Notification,IEventNotification
    {
        #region Overrides of Notification

        public override string Description => "Cancel appointment";

        public override string Type => "Appointment_Cancel";
        public string EventType => "CANCEL";
        public override bool IsSingleInstance => true;

        public override bool BothDeliveryType => true;

        public override string DefSubject => "Appointment canceled for «PatientFirstName» «PatientLastName»";

        public override string DefEmailBody => "<HTML><BODY><P>Your «ActivityName» appointment with «ProviderName» scheduled for «AppointmentDate» at «AppointmentStartTime» was cancelled. «BusinessName», «BusinessPhone».</P></BODY></HTML>";

        public override string DefSmsBody => "<HTML><BODY><P>Your «ActivityName» appointment with «ProviderName» scheduled for «AppointmentDate» at «AppointmentStartTime» was cancelled. «BusinessName», «BusinessPhone».</P></BODY></HTML>";

        public override void AddToEmailQueue(string serverName, string dbName, EM_Notification notification)
        {
            
        }

        /// <summary>
        /// A null event list returns at once. Events are marked processed one at a time and the
        /// exception is rethrown, so a failure part way through leaves the earlier events already
        /// marked.
        /// </summary>
        public void AddToEmailQueue(string serverName, string dbName, EM_Notification notification,List<EM_Events> allEvents)
        {
            try
            {
                if (allEvents == null) return;

                // Sorting by ObjectID and then EventDateTime handles each booking's events in time
                // order, so the look-ahead below sees only the events that came after the current
                // one.
                foreach(EM_Events notificationEvent in allEvents.OrderBy(item=>item.ObjectID).ThenBy(item=>item.EventDateTime).ToList())
                {
                    

                    int objectId = Convert.ToInt32(notificationEvent.ObjectID);
                    // The current event is overridden when the same booking has a later event that
                    // is NEW or not yet processed for this delivery type. For example, with a
                    // cancel at 10:00 and a NEW at 10:05 for booking 42, the cancel is only marked
                    // processed and no notice is sent.
                    var checkIfTheFutureEventIsExistAndNewOrHasntProcessed = allEvents.Where(x => x.ObjectID == objectId &&  x.EventDateTime > notificationEvent.EventDateTime).ToList().Where(x => x.EventType == "NEW" || !x.GetProcessed(notification.EnumDeliveryType));

                    if (checkIfTheFutureEventIsExistAndNewOrHasntProcessed.Any())
                    {
                        notificationEvent.SetProcessed(true, notification.EnumDeliveryType);
                    }
                    else if (!notificationEvent.GetProcessed(notification.EnumDeliveryType))
                    {
                        // Only bookings dated today or later qualify, through @d.
                        DateTime today = DateTime.Today;
                        using (var dbContext = UniversalCPR.Open(serverName,dbName))
                        {
                            // Each column name can only be one of two fixed literals chosen by
                            // delivery type, and it is interpolated into the SQL text; the booking
                            // id and the date go in as parameters.
                            string sendToTypeColumn = notification.EnumDeliveryType == DeliveryType.Email ? "Email" : "MobilePhone";
                            string dontSendTypeColumn = notification.EnumDeliveryType == DeliveryType.Email ? "NotifyApptByEmail" : "NotifyApptBySMS";

                            // Rows come back only for a booking in Status 4 whose client has opted
                            // in for this channel, has a non-empty address or number, and is not
                            // booked on a RESERVATION-type activity.
                            string query = $@"SELECT b.App_date + b.app_start_time as AppointmentStart, b.App_date + b.app_end_time as AppointmentEnd, c.{sendToTypeColumn} as SendTo, 
                                  LTRIM(ISNULL(s.salutation + ' ' + s.first_name + ' '  + s.last_name, r.staff_name)) as ProviderName,
                                  LTRIM(s.first_name) as StaffFirstName,
                                  LTRIM(s.last_name) as StaffLastName,
                                  isnull(r.TelemedicineRoom,'') as ProviderLink,
                                  CAST(c.client_id as bigint) as PatientID, cast(book_id as bigint) as BookID, a.activity_name as ActivityName 
                                FROM Schedule_Book b
                                  join Client c on b.client_id=c.client_id
                                  join Activity a on a.activity_id=b.activity_id
                                  join [Resource] r on r.resource_id=b.resource_id
                                  left join Staff s ON s.staff_id=r.staff_id
                                WHERE c.{dontSendTypeColumn} = 1
                                  and book_id = @id
                                  and b.Status = 4
                                  and isnull(c.{sendToTypeColumn},'') != ''
                                  and UPPER(isnull(a.[activity_type],'')) != 'RESERVATION'
                                  and b.app_date >= @d";



                            var recipients = dbContext.Database.SqlQuery <AppointmentDetails>(query,
                                new SqlParameter("@id", objectId),new SqlParameter("@d",today)
                            ).ToArray();


                            // Zero rows, meaning the booking failed a filter, or more than one row
                            // both fall to the else branch, which marks the event processed
                            // without sending anything.
                            if (recipients.Length == 1)
                            {
                                MailMergeService mailMergeService = new MailMergeService(serverName, dbName);

                                // Attachments are loaded only for email; SMS passes null.
                                List<EM_EmailAttachments> attachments = notification.EnumDeliveryType == DeliveryType.Email
                                    ? EmailQueueHelper.GetEmailAttachmentsForNotification(dbContext, notification.ID)
                                    : null;

                                string body = mailMergeService.MergeToHtml(notification.EmailBodyHtml, recipients.First().PatientId, recipients.First());
                                string subject = mailMergeService.MergeToText(notification.EmailSubjectPlainText, recipients.First().PatientId, true, recipients.First());
                                // The queue key joins the notification id, the event type, today's
                                // date and the event id, then hashes the text to an int. The same
                                // event queued again on the same day therefore yields the same
                                // key.
                                int id = ("AppointmentNotification_" + notification.ID + notificationEvent.EventType
                                          + DateTime.Today.ToString("yyyy-MM-dd") + "_" + notificationEvent.ID).GetHashCode();


                                        EmailQueueHelper.AddToEmailQueue(dbContext, recipients.First().SendTo,
                                            notification.EnumDeliveryType, body, subject,
                                            id.ToString(CultureInfo.InvariantCulture), "Appointment", objectId,
                                            "Canceled Appointment", recipients.First().PatientId, attachments);

                                notificationEvent.SetProcessed(true, notification.EnumDeliveryType);
                                        // After queueing, the first queue row whose RefID equals
                                        // the booking id is looked up and deleted if its
                                        // ProcessedOn is still null.
                                        var emq = dbContext.EM_EmailQueue.FirstOrDefault(s => s.RefID == objectId);
                                        if (emq != null && emq.ProcessedOn == null)
                                        {
                                            dbContext.EM_EmailQueue.Remove(emq);
                                            dbContext.SaveChanges();
                                        }

                            }
                            else
                            {
                                notificationEvent.SetProcessed(true, notification.EnumDeliveryType);
                            }
                        }
                    }


                    // This runs for every event, whichever branch above was taken, including the
                    // branch that sent nothing. A new NotificationService is created for each
                    // event.
                    NotificationService service = new NotificationService(serverName,dbName);
                    service.MarkEventAsProcessed(notificationEvent.ID, notification.EnumDeliveryType);
                }



            }
            catch (Exception)
            {
                throw;
            }

        }

        #endregion
    }
}
