/*
 * Answers portal queries against one clinic database, which is picked by the server and database
 * names given to the constructor. Each method opens its own UniversalCPR context in a using block,
 * reads what it needs and maps Resources and Schedule_Book rows into calendar and event models
 * before the context is disposed. Most calendar and event methods read the first Business_Center
 * row for MinTimeInterval and pass it to the class's mapping helpers. Results come back in a
 * ResultWrapper, and a record that is not found gets a 404 code with a message. GetDataBaseInfos
 * instead lists every UniversalCPR database on the server through master.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using OnlinePortalInfrastructure.Models;
using Calendar = OnlinePortalInfrastructure.Models.Calendar;
using Veldenia.Models;

// ReSharper disable once CheckNamespace
namespace OnlinePortalInfrastructure
{
    public partial class QueryMethods
    {
        public const string DbNameForServiceMethods = "@ServiceMethod";

        /// <summary>
        /// Copied only into each DatabaseInfo built by GetDataBaseInfos; the query methods below
        /// never read it.
        /// </summary>
        private readonly string _clinicId;
        /// <summary>
        /// Server and database used by every UniversalCPR.Open call below; GetDataBaseInfos also
        /// reaches master on this server.
        /// </summary>
        private readonly string _serverName;
        private readonly string _dbName;

        private const string SepMsgClient = ";?;";
        private const string SepMsg4Server = ":?:";
        private const string TestingPath = @"C:\Temp\Testing";

        /// <summary>
        /// Only stores the three values. Nothing is checked or opened here, so a bad server or
        /// database name first fails when a method opens a context.
        /// </summary>
        public QueryMethods(string clinicId, string serverName, string dbName)
        {
            _clinicId = clinicId;
            _serverName = serverName;
            _dbName = dbName;
        }

        /// <summary>
        /// Works in two passes: it collects candidate database names from master, closes that
        /// connection, then opens each candidate in turn to read its business details.
        /// </summary>
        public DatabaseInfo[] GetDataBaseInfos()
        {
            var listDbName = new List<string>();
            var list = new List<DatabaseInfo>();

            // Credentials are taken from the connection string built for the configured database,
            // so the master query runs as the same login.
            var connStr = UniversalCPR.BuildConnectionString(_serverName, _dbName);
            var connValues = connStr.Split(';');

            // The string is split on ';' and the piece containing the exact lowercase text "user
            // id=" is stripped of that prefix, so "user id=x" becomes x; if no piece matches, the
            // value is null.
            var userName = connValues.FirstOrDefault(item => item.Contains("user id="))
                ?.Replace("user id=", string.Empty);
            var userPassword = connValues.FirstOrDefault(item => item.Contains("password="))
                ?.Replace("password=", string.Empty);
            // Initial Catalog is master so that sys.databases lists every database on the server,
            // not just the configured one.
            using (var connection =
                   new SqlConnection(
                       $"Data Source={_serverName};Initial Catalog=master;Persist Security Info=True;User ID={userName};Password={userPassword}"))
            {
                connection.Open();
                // LIKE with '%' on both sides keeps any database whose name contains UniversalCPR
                // anywhere.
                using (var dbCommand = new SqlCommand("SELECT name FROM [master].[sys].[databases] WHERE name like '%UniversalCPR%'",
                           connection))
                {
                    var reader = dbCommand.ExecuteReader();

                    while (reader.Read())
                    {
                        // The 'as string' cast yields null rather than throwing when the column
                        // value is not a string.
                        listDbName.Add(reader["name"] as string);
                    }
                }
            }

            // Runs after the master connection is disposed, so only one connection is open at a
            // time.
            foreach (var db in listDbName)
            {
                using (var dbContext = UniversalCPR.Open(_serverName, db))
                {
                    var businessCenter = dbContext.Business_Center.FirstOrDefault();

                    // A database is skipped when it has no Business_Center row or its first row
                    // has an empty or null WebID.
                    if (string.IsNullOrEmpty(businessCenter?.WebID)) continue;
                    
                    var databaseInfo = new DatabaseInfo(_clinicId, businessCenter.WebID, db, businessCenter.BusinessName,
                        businessCenter.Address, Environment.MachineName, businessCenter.ReleaseDate);
                    list.Add(databaseInfo);
                }
            }

            // An empty list ends in an exception naming the server, so callers never get an empty
            // array.
            if (!list.Any())
            {
                throw new Exception(@"""" + _serverName + @""" data source does not contain a database with a valid WebId");
            }

            return list.ToArray();
        }
        /// <summary>
        /// The helper runs inside the using block, so its result is built while the context is
        /// still open.
        /// </summary>
        public ResultWrapper<Calendar[]> GetAllCalendars()
        {
            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                return new ResultWrapper<Calendar[]> {Result = AllCalendars(dbContext)};
            }
        }

        public ResultWrapper<Calendar[]> GetCalendars()
        {
            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                return new ResultWrapper<Calendar[]> {Result = Calendars(dbContext)};
            }
        }

        /// <summary>
        /// A null ids array yields an empty result, but First() still runs and throws if the
        /// database has no Business_Center row.
        /// </summary>
        public ResultWrapper<CalendarWithActivities[]> GetCalendarsByIds(int[] ids)
        {
            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                // Получить минимальный интервал из настроек клиники
                var bc = dbContext.Business_Center.First();
                var timeInterval = bc.MinTimeInterval;
                // Получить календари с активностями
                CalendarWithActivities[] calendars = ids == null
                    ? Array.Empty<CalendarWithActivities>()
                    : dbContext.Resources
                        .Where(c => ids.Any(id => id == c.Id))
                        .ToArray()
                        .Select(r =>
                        {
                            // The resources were materialized with ToArray, so this relation is
                            // read in memory inside the using block. A relation with a null
                            // Activity is dropped, and an activity is kept only when both
                            // active_activity and AllowToBookOnline equal 1.
                            Activity[] acts = r.Resource_Activity_Relation
                                .Where(ra => ra.Activity?.active_activity == 1 &&
                                             ra.Activity.AllowToBookOnline == 1)
                                .Select(ra => ra.Activity)
                                .ToArray();

                            // Location and Scale are fixed values for every calendar.
                            // CalendarActive and enabledBooking are true only when status and
                            // AllowToOnline equal 1. Activities are sorted by name, and the
                            // calendars by CalendarName below.
                            var c = new CalendarWithActivities
                            {
                                CalendarId = r.Id,
                                CalendarName = r.resource_name,
                                Location = "Canada",
                                Scale = "GREGORIAN",
                                CalendarActive = r.status == 1,
                                enabledBooking = r.AllowToOnline == 1,
                                TimeUtilization = r.TimeUtilization,
                                MinDuration = timeInterval,
                                Activities = acts
                                    .Select(a => ParseActivityInfo(a, timeInterval))
                                    .OrderBy(act => act.ActivityName)
                                    .ToArray()
                            };
                            return c;
                        })
                        .OrderBy(c => c.CalendarName).ToArray();

                return new ResultWrapper<CalendarWithActivities[]> {Result = calendars};
            }
        }
        
        public ResultWrapper<EventsCalendar> GetEventCalendar(int calendarId)
        {
            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                // Получить минимальный интервал из настроек клиники
                var bc = dbContext.Business_Center.First();
                var timeInterval = bc.MinTimeInterval;

                // The Calendar helper gets the resource even when the lookup found nothing; a null
                // calendar is checked below before resource is dereferenced.
                var resource = GetResource(dbContext, calendarId);
                var calendar = Calendar(resource, timeInterval);
                
                var wrapper = new ResultWrapper<EventsCalendar>();
                // This check must come before resource.resource_id is read, because the 404 path
                // is where resource may be missing.
                if (calendar == null)
                {
                    wrapper.Message = $"Calendar with Id={calendarId} is not found.";
                    wrapper.ResponseCode = 404;
                    return wrapper;
                }

                // Events are looked up by resource_id, the resource's own key, not by the calendar
                // id the caller passed.
                var events = GetCalendarEvents(dbContext, resource.resource_id);

                var eventCalendar = new EventsCalendar
                {
                    CalendarId = calendar.CalendarId,
                    CalendarName = calendar.CalendarName,
                    CalendarActive = calendar.CalendarActive,
                    enabledBooking = calendar.enabledBooking,
                    Location = calendar.Location,
                    Scale = calendar.Scale,
                    MinDuration = calendar.MinDuration,
                    Events = events
                };
                wrapper.Result = eventCalendar;
                return wrapper;
            }
        }
        
         /// <summary>
         /// All events for every requested id are loaded in one call. Each calendar then takes its
         /// own slice by CalendarId. An id with no calendar is left out with no 404, so ids [3, 7]
         /// with 7 unknown return one calendar.
         /// </summary>
         public ResultWrapper<EventsCalendar[]> GetCalendarsByIdsWithEvents(int[] ids, long from, long to)
        {
            var wrapper = new ResultWrapper<EventsCalendar[]>();
            var list = new List<EventsCalendar>();

            // Unix time to datetime
            DateTime dtFrom = UnixConvert.FromUnixDateTime(from);
            DateTime dtTo = UnixConvert.FromUnixDateTime(to);

            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var events = GetCalendarEvents(dbContext,ids, dtFrom, dtTo);

                // Получить минимальный интервал из настроек клиники
                var bc = dbContext.Business_Center.First();
                var timeInterval = bc.MinTimeInterval;
                foreach (var calendarId in ids)
                {
                    var resource = GetResource(dbContext, calendarId);

                    var calendar = Calendar(resource, timeInterval);
                    if (calendar != null)
                    {
                        var evCal = events.Where(v => v.CalendarId == calendarId).ToArray();
                        var eventCalendar = new EventsCalendar
                        {
                            CalendarId = calendar.CalendarId,
                            CalendarName = calendar.CalendarName,
                            CalendarActive = calendar.CalendarActive,
                            enabledBooking = calendar.enabledBooking,
                            Location = calendar.Location,
                            Scale = calendar.Scale,
                            MinDuration = calendar.MinDuration,
                            Events = evCal
                        };
                        
                        list.Add(eventCalendar);
                    }
                }

                wrapper.Result = list.ToArray();
            }
            return wrapper;
        }

        public ResultWrapper<Event[]> GetEventsByCalendarsIdsWithSearch(GetEventsByCalendarsIdsWithSearchParameter searchParams)
        {
            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                // Filtering is left entirely to the GetCalendarEvents overload that takes the ids
                // and search text.
                var events = GetCalendarEvents(dbContext, searchParams.CalendarIds, searchParams.SearchParam);
                return new ResultWrapper<Event[]> {Result = events};
            }
        }

        public ResultWrapper<Event> GetEvent(int calendarId, int eventId)
        {
            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                // A booking matches only when book_id, the resource Id and a non-null client_id
                // all agree; a booking with no client is treated as not found.
                var schedule = dbContext.Schedule_Book.FirstOrDefault(s =>
                    s.book_id == eventId && s.Resource != null && s.Resource.Id == calendarId &&
                    s.client_id != null);
                if (schedule is null)
                {
                    return new ResultWrapper<Event>
                    {
                        Message = $"Event with CalendarId={calendarId} or EventId={eventId} is not found.",
                        ResponseCode = 404
                    };
                }

                // Получить минимальный интервал из настроек клиники
                var bc = dbContext.Business_Center.First();
                var timeInterval = bc.MinTimeInterval;
                var ev = FillEvent(schedule, timeInterval);
                return new ResultWrapper<Event> {Result = ev};
            }
        }

        public ResultWrapper<Event[]> GetPatientEvent(int[] patientIds)
        {
            // A null array returns an empty result with a message, and ResponseCode stays at its
            // default.
            if (patientIds == null)
            {
                return new ResultWrapper<Event[]>
                {
                    Result = Array.Empty<Event>(),
                    Message = "Empty patientIds!"
                };
            }

            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var bc = dbContext.Business_Center.First();
                // The id and DateEventCheck filters run in the database query. After ToList, the
                // null client check and the FillEvent mapping run in memory.
                var events = dbContext.Schedule_Book
                    .Where(s => patientIds.Any(c => c == s.client_id) && s.app_date >= DateEventCheck)
                    .ToList()
                    .Where(s => s.client_id != null)
                    .Select(sb => FillEvent(sb, bc.MinTimeInterval))
                    .ToArray();

                return new ResultWrapper<Event[]> {Result = events};
            }
        }

        /// <summary>
        /// Only client_id is filtered in the database; the period test runs in memory on the loaded
        /// rows.
        /// </summary>
        public ResultWrapper<Event[]> GetPatientEventsForPeriod(int patientId, long from, long to)
        {
            // Unix time to datetime
            DateTime dtFrom = UnixConvert.FromUnixDateTime(from);
            DateTime dtTo = UnixConvert.FromUnixDateTime(to);

            // The requested period as a slot; each booking must intersect it to be returned.
            var searchSlot = new TimeSlot(dtFrom, dtTo);

            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var bc = dbContext.Business_Center.First();
                // A booking's slot is app_date plus the time of day of its start and end times.
                // For example, a start of 09:30 and an end of 10:00 give app_date 09:30 to 10:00.
                // Rows with any of these values null are dropped before the slot is built.
                var events = dbContext.Schedule_Book.Where(s =>
                                s.client_id == patientId)
                    .ToList()
                    .Where(s => s.client_id != null && s.app_date != null && s.app_start_time != null &&
                                s.app_end_time != null &&
                                new TimeSlot(s.app_date.Value.Add(s.app_start_time.Value.TimeOfDay),
                                        s.app_date.Value.Add(s.app_end_time.Value.TimeOfDay))
                                    .Intersects(searchSlot))
                    .Select(sb => FillEvent(sb, bc.MinTimeInterval))
                    .ToArray();

                return new ResultWrapper<Event[]> {Result = events};
            }
        }

        /// <summary>
        /// Same as GetPatientEventsForPeriod, but the resource Id must also equal calendarId, and
        /// that test runs in the database query.
        /// </summary>
        public ResultWrapper<Event[]> GetPatientEventsForPeriodAndProvider(int patientId, long from, long to,
            int calendarId)
        {
            // Unix time to datetime
            DateTime dtFrom = UnixConvert.FromUnixDateTime(from);
            DateTime dtTo = UnixConvert.FromUnixDateTime(to);

            var searchSlot = new TimeSlot(dtFrom, dtTo);

            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var bc = dbContext.Business_Center.First();
                var events = dbContext.Schedule_Book.Where(s =>
                                s.Resource != null && s.client_id == patientId && s.Resource.Id == calendarId)
                    .ToList()
                    .Where(s => s.client_id != null && s.app_date != null && s.app_start_time != null &&
                                s.app_end_time != null &&
                                new TimeSlot(s.app_date.Value.Add(s.app_start_time.Value.TimeOfDay),
                                        s.app_date.Value.Add(s.app_end_time.Value.TimeOfDay))
                                    .Intersects(searchSlot))
                    .Select(sb => FillEvent(sb, bc.MinTimeInterval))
                    .ToArray();

                return new ResultWrapper<Event[]> {Result = events};
            }
        }
    }
}
