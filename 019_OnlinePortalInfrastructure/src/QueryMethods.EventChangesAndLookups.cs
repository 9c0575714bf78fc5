/*
 * Updates, deletes, cancels and re-statuses appointment rows in Schedule_Book, and serves activity
 * and patient lookups. Each public method opens its own UniversalCPR context with _serverName and
 * _dbName, validates the rows it needs, and saves. The schedule-changing methods then build a
 * delimited message for the UO process. Every such message goes through SendMessage2Uo, which
 * sends it on a thread-pool thread without waiting. CalcRowAndCol turns a start time and resource
 * name into the grid position that the edit and delete messages carry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using NodaTime;
using OnlinePortalInfrastructure.Helpers;
using OnlinePortalInfrastructure.Models;
using Veldenia.Models;
using UniversalInfrastructure;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.UoServerProcess;

namespace OnlinePortalInfrastructure
{
    public partial class QueryMethods
    {
        /// <summary>
        /// Checks the event, calendar, client and activity in that order and returns 404 at the
        /// first one missing, so nothing is saved unless all four exist. The calendar lookup
        /// matches Resources.Id, while the overlap queries below use the stored event's
        /// resource_id.
        /// </summary>
        public ResultWrapper<Event> UpdateEvent(int calendarId, int eventId, Event value)
        {
            using (UniversalCPR dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var result = dbContext.Schedule_Book.FirstOrDefault(item => item.book_id == eventId);
                if (result == null)
                {
                    return new ResultWrapper<Event>
                    {
                        Message = string.Format("Event with EventId={0} is not found.", eventId),
                        ResponseCode = (int)ResultCode.NotFound
                    };
                }

                var res = dbContext.Resources.FirstOrDefault(r => r.Id == calendarId);
                if (res == null)
                {
                    return new ResultWrapper<Event>
                    {
                        Message = string.Format("Calendar with CalendarId={0} is not found.", calendarId),
                        ResponseCode = (int)ResultCode.NotFound
                    };
                }

                var client = dbContext.Clients.FirstOrDefault(c => c.client_id == value.ClientId);
                if (client == null)
                {
                    return new ResultWrapper<Event>
                    {
                        Message = string.Format("Client with clientId={0} is not found.", value.ClientId),
                        ResponseCode = (int)ResultCode.NotFound
                    };
                }

                var activity = dbContext.Activities.FirstOrDefault(a => a.Id == value.ActivityId);
                if (activity == null)
                {
                    return new ResultWrapper<Event>
                    {
                        Message =
                            string.Format("Activity with activity_id={0} is not found.", value.ActivityId),
                        ResponseCode = (int)ResultCode.NotFound
                    };
                }

                // When the end is not after the start, the end is taken from the activity's
                // duration string. For example, a start and end of 10:00 with "00:30:00" gives an
                // end of 10:30. A malformed duration throws FormatException.
                var start = value.dtStart;
                var end = value.dtEnd;
                if (start >= end)
                {
                    end = start.Add(TimeSpan.Parse(activity.activity_duration));
                }

                // Validate timeslot
                var newSlot = new TimeSlot(start, end);
                // The stored slot is rebuilt from app_date plus the time-of-day parts of the start
                // and end columns. The nullable casts throw InvalidOperationException if any of
                // the three is null.
                var oldSlot = new TimeSlot(((DateTime)result.app_date).Add(((DateTime)result.app_start_time).TimeOfDay),
                                    ((DateTime)result.app_date).Add(((DateTime)result.app_end_time).TimeOfDay));
                // The busy check runs only when the time moves, so an update that keeps the same
                // slot never fails here. A busy slot returns code 404 with the display key below,
                // and nothing is saved.
                if (!newSlot.Equels(oldSlot))
                {
                    var isFree = CheckNotBusy4Slot(
                        dbContext,
                        calendarId,
                        start.Date, newSlot, eventId, true);
                    if (!isFree)
                    {
                        return new ResultWrapper<Event>
                        {
                            Message = "Cannot update appointment. This time slot is busy.",
                            ResponseCode = (int)ResultCode.NotFound,
                            DisplayError = "msg.onlinebooking.appointment.startime.unavailable"
                        };

                    }
                }

                // Stored case ids carry a "_<client id>" suffix, which is appended unless it is
                // already there. For example, CaseId "C12" with ClientId 7 becomes "C12_7", and
                // "C12_7" stays as it is. A null CaseId stays null and skips the not-found check.
                var  caseIdOrig= string.Format("_{0}", value.ClientId);
                var  caseId = (value.CaseId != null && !value.CaseId.EndsWith(caseIdOrig))
                            ? value.CaseId + caseIdOrig
                            : value.CaseId;
                var caseDb = client.Client_Case.FirstOrDefault(c => c.CaseID == caseId);
                if ((value.CaseId != null) && caseDb == null)
                {
                    return new ResultWrapper<Event>
                    {
                        Message = "Client Case with CaseID=" + caseId + " is not found.",
                        ResponseCode = (int)ResultCode.NotFound
                    };
                }
                
                string msg = string.Empty;
                string errCode = string.Empty;
                var slot = new TimeSlot(start, end);
                DateTime dtDay = value.dtStart.Date;

                
                // Looks for other live appointments of this client on the same day and resource,
                // excluding this event and CancelledR rows. ToList pulls the rows first because
                // the TimeSlot overlap test runs in memory. Rows with a null date or time are
                // dropped before a TimeSlot is built.
                var sameDayEvents =
                    dbContext.Schedule_Book
                        .Where(s => s.client_id == value.ClientId 
                        && s.app_date == dtDay
                        && s.resource_id==result.resource_id
                        && s.book_id != eventId && s.status != (int)Schedule_Book.BookStatus.CancelledR).ToList()
                        .Where(s => s.client_id != null
                                    && s.app_date != null
                                    && s.app_start_time != null
                                    && s.app_end_time != null
                                    && new TimeSlot(
                                                    s.app_date.Value.Add(s.app_start_time.Value.TimeOfDay),
                                                    s.app_date.Value.Add(s.app_end_time.Value.TimeOfDay)
                                                    ).Intersects(slot)
                        );

                // A conflict found here does not stop the update. It only fills errCode and msg,
                // which are returned along with the saved event.
                bool bIsExist = sameDayEvents.Any();
                
                if (bIsExist)
                {
                    errCode = "msg.calendar.uo.appointment.patient.provider.conflict";
                    msg = "Time or duration conflict with another appointment scheduled for this patient and this provider";
                    
                }
                else
                {
                    // This runs only when the same-provider check found nothing. Any overlap it
                    // finds must therefore be under a different resource, which is why it has its
                    // own message.
                    var sameDayEvents_Ghost =
                        dbContext.Schedule_Book
                            .Where(s => s.client_id == value.ClientId 
                            && s.app_date == dtDay                       
                            && s.book_id != eventId && s.status != (int)Schedule_Book.BookStatus.CancelledR).ToList()
                            .Where(s => s.client_id != null
                                        && s.app_date != null
                                        && s.app_start_time != null
                                        && s.app_end_time != null
                                        && new TimeSlot(
                                                        s.app_date.Value.Add(s.app_start_time.Value.TimeOfDay),
                                                        s.app_date.Value.Add(s.app_end_time.Value.TimeOfDay)
                                                        ).Intersects(slot)
                            );

                    bool bIsExist_Ghost = sameDayEvents_Ghost.Any();

                    if (bIsExist_Ghost)
                    {
                        errCode = "msg.calendar.uo.appointment.patient.time.conflict";
                        msg = "Time or duration conflict with another appointment scheduled for this patient under another provider";
                        
                    }
                }


                // A non-empty Color is converted from hex. Otherwise the activity's color is used.
                result.app_color = (!string.IsNullOrEmpty(value.Color) ? value.Color.FromHexColor() : activity.color);
                result.app_date = start.Date;
                result.app_start_time = DateTime.Parse("1900/01/01").Add(start.TimeOfDay);
                result.app_end_time = DateTime.Parse("1900/01/01").Add(end.TimeOfDay);
                result.app_note = value.Description;
                result.activity_id = activity.activity_id;
                result.Client = client;
                result.Activity = activity;
                result.CaseID = caseId;
                result.modify_date = DateTime.Now;

                // The row is committed before the UO message is built, so a failed notification
                // never rolls back the update.
                dbContext.SaveChanges();

                
                // First() throws when Business_Center is empty. value is replaced by FillEvent's
                // rendering of the saved row, so the response reflects what was stored.
                var businessCenter = dbContext.Business_Center.First();
                var interval = businessCenter.MinTimeInterval;
                value = FillEvent(result, interval);

                // -------------------------------------
                // Send messages to UO
                // -------------------------------------  
                double row;
                int col;

                // Row and column are computed from the new start and the calendar's resource_name.
                CalcRowAndCol(dbContext, res.resource_name, start, out row, out col);

                // Any exception while building or queuing the message is discarded, and the caller
                // still gets the saved event.
                try
                {
                    // The duration is expressed in grid rows. For example, 10:00 to 10:45 with a
                    // 15-minute interval gives 3. Only time-of-day parts are used, so the date
                    // never affects it.
                    double duration = (end.TimeOfDay - start.TimeOfDay).TotalMinutes / interval.TotalMinutes;
                    // Fields are joined with SepMsgClient. The date is written as month_day_year
                    // without zero padding, and the start and end are written in 12-hour "hh:mm
                    // tt" form. The same row, col and resource_id values used here must match what
                    // CalcRowAndCol produced.
                    string msg4Server = _dbName + "--Appointment_Book_frm->anxDailySchedule->edit->"
                                        + res.resource_id +
                                        "->"
                                        + string.Format("{0}_{1}_{2}{3}",
                                                        start.Date.Month,
                                                        start.Date.Day,
                                                        start.Date.Year,
                                                        SepMsgClient
                                            )
                                        + row + SepMsgClient
                                        + col + SepMsgClient
                                        + duration + SepMsgClient
                                        + 0 + SepMsgClient
                                        + "Appointment" + SepMsgClient
                                        +
                                        value.EventId + SepMsgClient
                                        + SepMsgClient
                                        + activity.activity_id + SepMsgClient
                                        + client.client_id + SepMsgClient
                                        + string.Format("{0:hh:mm tt}{1}{2:hh:mm tt}{3}{4}{5}{6}", start,
                                                        SepMsgClient, end,
                                                        SepMsgClient, res.resource_name, SepMsgClient, SepMsgClient)
                                        + result.app_color
                                        + ";?;1;?;" + client.first_name +
                                        SepMsgClient + client.last_name +
                                        ", " + client.first_name +
                                        SepMsgClient + res.resource_id +
                                        ";?;;?;;?;;?;16777215;?;" + value.Description;

                    // The event id in the message is taken from the value rebuilt by FillEvent.
                    SendMessage2Uo(dbContext, msg4Server);
                }
                catch (Exception)
                {
                }

                // -------------------------------------
                // End send message to UO
                // -------------------------------------  

                return new ResultWrapper<Event>
                {
                    Result = value,
                    DisplayError = errCode,
                    Message = msg
                };
            }
        }

        /// <summary>
        /// Removes the event row, then tells UO to delete it from the grid. An unknown eventId
        /// returns 404 before anything is changed.
        /// </summary>
        public ResultWrapper<int> DeleteEvent(int calendarId, int eventId)
        {
            using (UniversalCPR dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var result = dbContext.Schedule_Book.FirstOrDefault(item => item.book_id == eventId);
                if (result == null)
                {
                    return new ResultWrapper<int>
                    {
                        Message = string.Format("Event with EventId={0} is not found.", eventId),
                        ResponseCode = (int)ResultCode.NotFound
                    };
                }

                // The start is captured before Remove because the row's values are still needed
                // for the message afterwards. The casts require app_date and app_start_time to be
                // non-null.
                DateTime dt = ((DateTime)result.app_date).Add(((DateTime)result.app_start_time).TimeOfDay);
                dbContext.Schedule_Book.Remove(result);
                // The delete is committed before the calendar is looked up. An unknown calendarId
                // therefore still returns 404 with the row already gone.
                dbContext.SaveChanges();

                var res = dbContext.Resources.FirstOrDefault(r => r.Id == calendarId);
                if (res == null)
                {
                    return new ResultWrapper<int>
                    {
                        Message = string.Format("Calendar with CalendarId={0} is not found.", calendarId),
                        ResponseCode = (int)ResultCode.NotFound
                    };
                }

                // -------------------------------------
                // Send messages to UO
                // -------------------------------------  
                double row;
                int col;

                // The column is found from resources that have a schedule on the event's day. It
                // comes back as 0 if this resource has none.
                CalcRowAndCol(dbContext, res.resource_name, dt, out row, out col);

                // The delete message carries the event id, the grid row and the grid column after
                // the resource_id and the month_day_year date.
                string msg4Server = _dbName + "--Appointment_Book_frm->anxDailySchedule->delete->"
                                    + res.resource_id +
                                    "->"
                                    + string.Format("{0}_{1}_{2}{3}{4}{5}",
                                                    dt.Date.Month,
                                                    dt.Date.Day,
                                                    dt.Date.Year,
                                                    SepMsgClient, eventId, SepMsgClient
        )
                                    + row + SepMsgClient
                                    + col;

                // This call sits outside any try block, so an exception raised before the work
                // item is queued reaches the caller after the delete was saved.
                SendMessage2Uo(dbContext, msg4Server);

                // -------------------------------------
                // End send message to UO
                // -------------------------------------  
            }
            return new ResultWrapper<int>
            {
                Result = 0
            };
        }

        /// <summary>
        /// Sets the status to AppointmentStatus.Canceled (2), saves, and then sends a status
        /// message built from the stored row.
        /// </summary>
        public ResultWrapper<int> CancelEvent(int calendarId, int eventId)
        {
            using (UniversalCPR dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var result = dbContext.Schedule_Book.FirstOrDefault(item => item.book_id == eventId);
                if (result == null)
                {
                    return new ResultWrapper<int>
                    {
                        Message = string.Format("Event with EventId={0} is not found.", eventId),
                        ResponseCode = (int)ResultCode.NotFound
                    };
                }

                result.status = (int)AppointmentStatus.Canceled;
                dbContext.SaveChanges();

                SendOnChangeStatus(dbContext, result);

            }
            return new ResultWrapper<int>
            {
                Result = 0
            };
        }

        /// <summary>
        /// The given status is stored as is, with no range check, and the same status message
        /// follows the save.
        /// </summary>
        public ResultWrapper<int> ChangeStatusEvent(int calendarId, int eventId, int status)
        {
            using (UniversalCPR dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var result = dbContext.Schedule_Book.FirstOrDefault(item => item.book_id == eventId);
                if (result == null)
                {
                    return new ResultWrapper<int>
                    {
                        Message = string.Format("Event with EventId={0} is not found.", eventId),
                        ResponseCode = (int)ResultCode.NotFound
                    };
                }

                result.status = status;
                dbContext.SaveChanges();

                SendOnChangeStatus(dbContext, result);
            }
            return new ResultWrapper<int>
            {
                Result = 0
            };
        }

        /// <summary>
        /// Builds the "status2" message from the saved row, so it uses the row's resource_id and
        /// not the caller's calendarId. app_date must not be null.
        /// </summary>
        private void SendOnChangeStatus(UniversalCPR dbContext, Schedule_Book result)
        {
            // Only the date part of app_date is used. The message carries no row or column.
            DateTime dt = (DateTime)result.app_date;

            // -------------------------------------
            // Send messages to UO
            // -------------------------------------  

            string msg4Server = _dbName + "--Appointment_Book_frm->anxDailySchedule->status2->"
                                + result.resource_id +
                                "->"
                                + string.Format("{0}_{1}_{2}{3}",
                                                dt.Date.Month,
                                                dt.Date.Day,
                                                dt.Date.Year,
                                                SepMsgClient
                    )
                                + result.book_id + SepMsgClient
                                + result.status.GetValueOrDefault() + SepMsgClient
                                + (
                                    result.status.GetValueOrDefault() == (int)AppointmentStatus.Canceled
                                    ? "12648447"
                                    : "16777215");


            // The last field is chosen by whether the status equals Canceled. A null status counts
            // as 0 through GetValueOrDefault.
            SendMessage2Uo(dbContext, msg4Server);

            // -------------------------------------
            // End send message to UO
            // -------------------------------------  

        }

        /// <summary>
        /// Frames msg between SepMsg4Server separators under the "APPT_STRING" tag and queues its
        /// delivery to the machine hosting the database server.
        /// </summary>
        private static void SendMessage2Uo(UniversalCPR dbContext, string msg)
        {
            var cmd = SepMsg4Server + "APPT_STRING" + SepMsg4Server + msg + SepMsg4Server;
            // The connection string and machine name are read here, on the caller's thread,
            // because the context is disposed once the caller's using block ends, while the work
            // item may run later.
            var connectionString = dbContext.Database.Connection.ConnectionString;
            // Only the part before the first backslash is kept, so "HOST\INSTANCE" becomes "HOST".
            // An empty server name leaves no element and throws IndexOutOfRangeException.
            var serverMachineName = dbContext.GetServerName().Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries)[0];
            // The comparison is case-insensitive, so "(LOCAL)" is also replaced by this machine's
            // name.
            if (serverMachineName.ToLower() == "(local)")
                serverMachineName = Environment.MachineName;
            // The caller returns without waiting for delivery. Exceptions inside the work item are
            // discarded, because an unhandled exception on a thread-pool thread would end the
            // process.
            ThreadPool.QueueUserWorkItem(obj =>
                {
                    try
                    {
                        var command =
                            new HcaiSendMessage2ClientsCommand("OnlineBooking", cmd, "", connectionString);
                        command = AbstractProcessCommunicator.SendCommandToUniversalTransport(command, serverMachineName, 48655, 5000);
                    }
                    catch (Exception)
                    {
                    }
                });
        }

        /// <summary>
        /// Returns the 1-based grid row and column of an appointment. The row is derived from
        /// Business_Center's first row, and the column from the resources scheduled on that day.
        /// </summary>
        private static void CalcRowAndCol(UniversalCPR dbContext, string resourceName, DateTime start,
                                         out double apptRow, out int apptCol)
        {

            var businessCenter = dbContext.Business_Center.First();
            var interval = businessCenter.MinTimeInterval;
            TimeSpan day_start = TimeSpan.Parse(businessCenter.StartTime);
            // Minutes since the business day's start, divided by the interval, plus one. For
            // example, with StartTime "08:00", a 15-minute interval and a 09:30 start, the row is
            // 90 / 15 + 1 = 7. Starts off the grid give fractions, and starts before the day's
            // start give values below 1.
            apptRow = (start.TimeOfDay - day_start).TotalMinutes / interval.TotalMinutes + 1;

            apptCol = 0;
            DateTime dt = start.Date;
            // Distinct names of the resources scheduled on that date, sorted with the default
            // string comparer. A resource's column is its 1-based position in this list.
            var resourceNames = dbContext.Resource_Schedule
                .Where(sr => sr.sch_date.Value == dt).ToArray()
                .Select(sr => sr.Resource.resource_name).Distinct().OrderBy(r => r).ToArray();
            // apptCol stays 0 when the resource has no schedule on that date.
            for (int i = 0; i < resourceNames.Length; i++)
            {
                if (resourceNames[i] == resourceName)
                {
                    apptCol = i + 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Get Activities list
        /// </summary>
        /// <returns></returns>
        public ResultWrapper<ActivityInfo[]> GetActivities(int calendarId)
        {
            // Passing true limits the result to activities allowed for online booking.
            return GetActivitiesWithEnables(calendarId, true);
        }

        public ResultWrapper<ActivityInfo[]> GetBookingActivities(int calendarId, bool enableBooking)
        {
            // With enableBooking false, active activities are returned whether or not they allow
            // online booking.
            return GetActivitiesWithEnables(calendarId, enableBooking);
        }

        /// <summary>
        /// A calendarId of 0 covers every resource. A positive id must name an existing calendar,
        /// otherwise 404 is returned. A negative id skips that check and only matches a resource
        /// whose Id equals it.
        /// </summary>
        private ResultWrapper<ActivityInfo[]> GetActivitiesWithEnables(int calendarId, bool enableBooking)
        {
            using (UniversalCPR dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var businessCenter = dbContext.Business_Center.First();
                var interval = businessCenter.MinTimeInterval;
                if (calendarId > 0)
                {
                    var calendar = Calendar(dbContext, calendarId, interval);
                    if (calendar == null)
                    {
                        return new ResultWrapper<ActivityInfo[]>
                        {
                            Message = string.Format("Calendar with Id={0} is not found.", calendarId),
                            ResponseCode = (int)ResultCode.NotFound
                        };
                    }
                }
                // Collects the distinct ids of active activities (active_activity == 1) linked to
                // the chosen resources. The AllowToBookOnline filter applies only when
                // enableBooking is true.
                var activitiesIds =
                    dbContext.Resources.Where(r => calendarId == 0 || r.Id == calendarId)
                        .SelectMany(r => r.Resource_Activity_Relation)
                        .Where(ra => ra.Activity != null && ra.Activity.active_activity == 1 && (!enableBooking || ra.Activity.AllowToBookOnline == 1))
                        .Select(ra => ra.activity_id)
                        .Distinct()
                        .ToArray();
                // The id array becomes part of the query. ParseActivityInfo then runs in memory
                // after ToList, and the results are sorted by ActivityName.
                var res =
                    dbContext.Activities.Where(a => activitiesIds.Any(id => id == a.activity_id)).ToList()
                        .Select(a => ParseActivityInfo(a, interval))
                        .OrderBy(ra => ra.ActivityName)
                        .ToArray();
                return new ResultWrapper<ActivityInfo[]>
                {
                    Result = res
                };
            }
        }

        /// <summary>
        /// Set patient email
        /// </summary>
        /// <returns></returns>
        public ResultWrapper<int> SetPatientEmail(int patientId, string email)
        {
            using (UniversalCPR dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var client = dbContext.Clients.FirstOrDefault(c => c.client_id == patientId);
                if (client == null)
                {
                    return new ResultWrapper<int>
                    {
                        ResponseCode = (int)ResultCode.NotFound,
                        Message = "Patient not founded!"
                    };
                }
                // The email is trimmed, and null is stored as an empty string, which clears it.
                client.Email = (email ?? string.Empty).Trim();
                dbContext.SaveChanges();
                return new ResultWrapper<int> { Result = 0 };
            }
        }

        /// <summary>
        /// Get all patients list
        /// </summary>
        /// <returns></returns>
        public ResultWrapper<PatientInfo[]> GetPatients()
        {
            // Calls the private GetPatients with no id filter, which loads every client.
            return GetPatients(null, null);
        }

        /// <summary>
        /// Get all patients list filtered by client_id or name
        /// </summary>
        /// <returns></returns>
        public ResultWrapper<PatientInfo[]> GetPatientsWithSearch(string search)
        {
            // The search is a case-insensitive substring match on ClientName, run in memory over
            // all clients.
            return GetPatients(null, search);
        }

        /// <summary>
        /// Get patients by email
        /// </summary>
        /// <returns></returns>
        public ResultWrapper<PatientInfo[]> GetPatientByEmail(string email)
        {
            // Loads every patient and filters in memory. The private GetPatients leaves
            // ResponseCode at its default, so the check below passes unless that changes.
            var result = GetPatients();
            if (result.ResponseCode != (int)ResultCode.Success)
            {
                return new ResultWrapper<PatientInfo[]>
                {
                    ResponseCode = result.ResponseCode,
                    Message = result.Message
                };
            }
            // Emails are compared case-insensitively after skipping patients with no email. email
            // must not be null once any patient has one. Matches are ordered by last name, then
            // first name.
            var patients = result.Result.Where(c => !String.IsNullOrEmpty(c.Email) && c.Email.ToUpper() == email.ToUpper()).OrderBy(c => c.LastName).ThenBy(c => c.FirstName).ToArray();
            return new ResultWrapper<PatientInfo[]>
            {
                Result = patients
            };
        }

    }

}
