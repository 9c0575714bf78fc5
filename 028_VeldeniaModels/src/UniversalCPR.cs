/*
 * Exposes an appointment-and-billing database through an Entity Framework database-first context,
 * plus helper methods built on it. The model is not built in code: it comes from the metadata
 * resources named in the entity connection string, so every instance needs a named or entity
 * connection string. The scheduling methods read providers, treatments, shift schedules and
 * bookings, offer start times in 15-minute steps that stay under the provider's occupancy limit,
 * and insert a booking with the next book id. The other helpers parse the server and database
 * names back out of the connection string and queue emails once per unique key. They also build
 * length-limited names from the first business-centre row and run raw SQL on the shared
 * connection, opening it only when it was closed and closing it again afterward.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading;
using System.Security.Cryptography;

namespace Veldenia.Models
{
    /// <summary>
    /// Each instance tracks its own entities and holds one store connection. Methods that call
    /// SaveChanges (AddNewAppt, AddToEmailQueueSimple, GetDbConfig) commit every pending change
    /// this instance tracks, not only the rows they added.
    /// </summary>
    public class UniversalCPR : DbContext
    {
        /// <summary>
        /// Raised by UpdateClinic with null event arguments. The context does nothing else for that
        /// call, so any real work happens in the subscribers.
        /// </summary>
        public event EventHandler UpdateAccountsInvoked;

        public IEnumerable<Tax> GetAllTaxes()
        {
            // ToList runs the query now, so the caller gets a filled list instead of a query that
            // would hit the database each time it is enumerated.
            return Taxes.ToList();
        }


        public IEnumerable<Tax> GetTaxesByGSTRate(double gstRate)
        {
            // The comparison is exact equality on the stored value, so a rate that differs in any
            // digit does not match. When nothing matches, the result is an empty list.
            return Taxes.Where(item => item.GSTRate == gstRate).ToList();
        }

        /// <summary>
        /// Counts the invoice rows and then pads the call so that it takes at least `delay`
        /// milliseconds in total. Example: delay 500 with a count that takes 120 ms leads to a
        /// sleep of 380 ms. If the count takes longer than delay, no sleep happens and the count is
        /// returned right away.
        /// </summary>
        public int TestDelayMethod(int delay)
        {
            var startTime = DateTime.Now;
            var count = InvoceGeneralInfoes.Count();

            // Elapsed time is measured only around the count query, so the padding makes up the
            // rest of the requested delay.
            var time = Convert.ToInt32((DateTime.Now - startTime).TotalMilliseconds);
            delay = delay - time; 
            // A zero or negative remainder skips Thread.Sleep, which would throw for any negative
            // value other than -1.
            if (delay > 0)
            {
                Thread.Sleep(delay);
            }

            return count;
        }

        public List<Appointment> GetAllAppts(int clientId)
        {
            // The client filter runs in SQL. AsEnumerable then moves the projection and the sort
            // into memory, where the Activity, Resource and Client navigation properties are read
            // from each materialized booking instead of being joined in the query. The patient
            // name is first and last name joined by one space.
            var appts = Schedule_Book
                .Where(scb => scb.client_id == clientId)
                .AsEnumerable()
                .Select(scb => new Appointment
                {
                    BookId = scb.book_id,
                    AppDate = scb.app_date,
                    Status = scb.status,
                    ActivityId = scb.activity_id,
                    Treatment = scb.Activity.activity_name,
                    
                    
                    AppStartTime = scb.app_start_time,
                    AppEndTime = scb.app_end_time,
                    ResourceId = scb.resource_id,
                    ProviderName = scb.Resource.resource_name,
                    ClientId = scb.client_id,
                    PationtName = scb.Client.first_name + " " + scb.Client.last_name,
                    ActionBy = scb.UserName
        })
                .OrderBy(scb => scb.AppDate)
                .ToList();

     

            return appts;
        }

        public List<Provider> GetAllProviders()
        {
            // Only resources with status 1 are returned. They are projected to id and name and
            // sorted by name in memory after the database filter.
            var providers = Resources
                .Where(r => r.status == 1)
                .AsEnumerable()
                .Select(r => new Provider
                {
                    Id = r.resource_id,
                    Name = r.resource_name
                })
                .OrderBy(r => r.Name)
                .ToList();

            return providers;
        }

        public List<Treatment> GetAllTreatmentsByProvider(string providerId)
        {
            var resourceActivityRelations = Resource_Activity_Relation.Where(r => r.resource_id == providerId);

            // Joins the provider's relation rows to activities and keeps only activities that are
            // active, require a provider and have one of the listed types. Distinct on the
            // anonymous row drops duplicates when the provider has several relation rows for the
            // same activity. The result is then mapped to Treatment and ordered by id and then by
            // name in memory.
            var activities = (from r in resourceActivityRelations
                              join ac in Activities on r.activity_id equals ac.activity_id
                              where ac.active_activity == 1 && ac.provider_req == 1 && 
                              (ac.activity_type == "Assessment" || ac.activity_type == "Treatment" ||
                              ac.activity_type == "Transportation" || ac.activity_type == "Transportation" ||
                              ac.activity_type == "Reservation")
                              select new
                              {
                                  ac.activity_id,
                                  ac.activity_name,
                                  ac.activity_duration,
                                  ac.activity_type,
                                  ac.color,
                                  ac.active_activity,
                                  ac.equipment_req,
                                  ac.facility_req,
                                  ac.provider_req
                              }).Distinct().AsEnumerable()
                                                    .Select(ac => new Treatment
                                                    {
                                                        Id = ac.activity_id,
                                                        Name = ac.activity_name,
                                                        Duration = ac.activity_duration
                                                    }).OrderBy(t => t.Id).ThenBy(t => t.Name).ToList();

            return activities;
        }

        public DateTime[] GetAvailiableDatesByProvider(string providerId)
        {
            // Returns one date per schedule row for the provider, so a date appears twice if two
            // rows share it. Every matching row must have sch_date set, because Value throws on a
            // null one.
            var availableDates = Resource_Schedule.Where(rss => rss.resource_id == providerId).AsEnumerable().Select(resource => resource.sch_date.Value).ToArray();

            return availableDates;
        }

        /// <summary>
        /// Returns free start times as "HH:mm" strings for one provider, date and activity. The
        /// result is empty unless a schedule row exists for that provider on that exact date and
        /// both the activity and the resource are found.
        /// </summary>
        public List<string> GetAvailiableTimes(string providerId, DateTime date, string activityId)
        {
            var availableTimes = new List<string>();
            // Equality is on the full DateTime value, so the date passed in must carry the same
            // time part as the stored sch_date, usually midnight.
            var resSchedule = Resource_Schedule.FirstOrDefault(rss => rss.resource_id == providerId && rss.sch_date == date);
            var activity = Activities.FirstOrDefault(ac => ac.activity_id == activityId);
            if (resSchedule != null && activity != null)
            {
                var time = activity.activity_duration;
                var resource = Resources.FirstOrDefault(r => r.resource_id == providerId);
                if (resource != null)
                {
                    // The occupancy limit is the number of overlapping bookings allowed at the
                    // same time. A limit of 0 means no time is ever offered.
                    int maxOccupancy = resource.max_occupancy.Value;
                    // Only bookings with status 0, 1 or 5 take up capacity. AddNewAppt saves new
                    // bookings with status 0, so they count at once. The list is loaded once and
                    // reused for every candidate slot.
                    var currentScheduleTimes = Schedule_Book.Where(scb => scb.resource_id == providerId && scb.app_date == date && (scb.status == 0 || scb.status == 1 || scb.status == 5)).ToList();
                    DateTime shiftStartTime = resSchedule.shift_start_time.Value;
                    DateTime shiftEndTime = resSchedule.shift_end_time.Value;
                    DateTime breakStartTime = resSchedule.break_start_time.Value;
                    DateTime breakEndTime = resSchedule.break_end_time.Value;
                    // The hours and minutes of the stored duration are used. Example: a duration of
                    // 00:45 gives 45 minutes.
                    int appMinutes = (int)Convert.ToDateTime(time).TimeOfDay.TotalMinutes;
                    // Candidates start at the shift start and are exactly as long as the activity.
                    // Example: a 09:00–10:00 shift with a 45-minute activity tries 09:00 (ends
                    // 09:45) and 09:15 (ends 10:00, allowed because the end may equal the shift
                    // end). It stops before 09:30, whose end of 10:15 is past the shift end.
                    var startAppTime = shiftStartTime;
                    var endAppTime = startAppTime.AddMinutes(appMinutes);

                    while (endAppTime <= shiftEndTime)
                    {
                        var test = IsValidTimeInterval(startAppTime.TimeOfDay, endAppTime.TimeOfDay, breakStartTime.TimeOfDay, breakEndTime.TimeOfDay);
                        // Counts the loaded bookings whose time of day overlaps the candidate
                        // slot. Only the TimeOfDay parts are compared, because the booking and
                        // slot times can carry different date parts.
                        var appointments = currentScheduleTimes.Where(ap => IsValidTimeInterval(startAppTime.TimeOfDay, endAppTime.TimeOfDay, ap.app_start_time.Value.TimeOfDay, ap.app_end_time.Value.TimeOfDay)).ToList();
                        // Example: with max_occupancy 2 and one overlapping booking, the slot is
                        // offered. With two overlapping bookings, it is not.
                        if (appointments.Count < maxOccupancy)
                        {
                            availableTimes.Add(startAppTime.ToString("HH:mm"));
                        }

                        // The step is fixed at 15 minutes whatever the activity length, so the
                        // loop ends even when the duration is zero.
                        startAppTime = startAppTime.AddMinutes(15);
                        endAppTime = startAppTime.AddMinutes(appMinutes);
                    }
                }
            }

            return availableTimes;
        }

        /// <summary>
        /// Returns an empty string on success and also when the activity, provider or client is not
        /// found; in that case nothing is saved. When saving fails, it returns the exception
        /// message instead of throwing.
        /// </summary>
        public string AddNewAppt(string providerId, DateTime date, DateTime startTime, string activityId, int clientId, string userWebName)
        {
            var errorMessage = string.Empty;
            var activity = Activities.FirstOrDefault(act => act.activity_id == activityId);
            var provider = Resources.FirstOrDefault(pr => pr.resource_id == providerId);
            var client = Clients.FirstOrDefault(cl => cl.client_id == clientId);
            if (activity != null && provider != null && client != null)
            {
                var schedule = new Schedule_Book();
                // The next id is the current maximum plus one. It is read before the try block, so
                // an error in this query propagates to the caller instead of becoming the returned
                // message.
                schedule.book_id = Schedule_Book.Max(sch => sch.book_id) + 1;
                schedule.resource_id = provider.resource_id;
                schedule.res_type = provider.type;
                schedule.app_date = date;
                schedule.app_start_time = startTime;

                // The end time is the start time plus the hours and minutes of the activity duration,
                // matching the way GetAvailiableTimes sizes its slots.
                int appMinutes = (int)Convert.ToDateTime(activity.activity_duration).TimeOfDay.TotalMinutes;
                schedule.app_end_time = startTime.AddMinutes(appMinutes);
                // Status 0 is one of the statuses that GetAvailiableTimes counts as occupying the
                // provider.
                schedule.status = 0;
                schedule.activity_id = activity.activity_id;
                schedule.app_color = activity.color;
                schedule.client_id = client.client_id;
                // The transport and translation flags are copied from the client at booking time,
                // so later changes to the client do not change this booking.
                schedule.TransportReq = client.TransportReq;
                schedule.TranslationReq = client.TranslationReq;
                schedule.notify_user = false;
                schedule.UserName = userWebName;
                schedule.ComputerName = "WebServer";

                // If SaveChanges throws, the new booking stays tracked as Added on this instance,
                // so a later SaveChanges on the same context tries to insert it again.
                try
                {
                    Schedule_Book.Add(schedule);
                    SaveChanges();
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Returns true when the slot [startTime, endTime] overlaps the range [startTimeRange,
        /// endTimeRange]. A slot that starts before the range counts if it ends after the range
        /// start. A slot that starts at or after the range start counts if it starts
        /// before the range end. Example: with a range of 10:00–11:00, a slot of 09:30–10:30
        /// counts, 10:45–11:15 counts, and 11:00–11:30 does not.
        /// </summary>
        private bool IsValidTimeInterval(TimeSpan startTime, TimeSpan endTime, TimeSpan startTimeRange, TimeSpan endTimeRange)
        {
            var result = false;
            var a = TimeSpan.Compare(startTime, startTimeRange);
            var b = TimeSpan.Compare(endTime, startTimeRange);
            var c = TimeSpan.Compare(startTime, endTimeRange);
            var d = TimeSpan.Compare(endTime, endTimeRange);
            // TimeSpan.Compare returns exactly -1, 0 or 1, which is why the code tests for -1 and
            // 1. Example with the range 10:00–11:00: the slot 09:00–10:00 gives a = -1 and b = 0,
            // so it is false because touching ends do not overlap. The slot 10:00–10:30 gives a =
            // 0 and takes the else branch, where c = -1 makes it true.
            if (a == -1)
            {
                if (b == 1)
                {
                    result = true;
                }
            }
            else if (c == -1)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Always returns an empty string. An exception thrown by a subscriber propagates out of
        /// this call.
        /// </summary>
        public string UpdateClinic()
        {
            UpdateAccountsInvoked?.Invoke(this, null);
            return string.Empty;
        }

        #region New methods

        public UniversalCPR(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        /// <summary>
        /// Named as the default database name; this class itself does not read it.
        /// </summary>
        public const string DefaultDbName = "UniversalCPR";

        /// <summary>
        /// These lowercase prefixes are used both to build the connection string and, in
        /// GetServerName and GetDatabaseName, to find its parts. The search is case-sensitive, so
        /// the two sides must spell them the same way.
        /// </summary>
        public const string ServerNamePiece = "data source=";
        public const string DbNamePiece = "initial catalog=";
        public const string UserPiece = "user id=";
        public const string PwdPiece = "password=";

        public static string BuildConnectionString(string serverName, string databaseName)
        {
            var sqlConnectionStringBuilder = new EntityConnectionStringBuilder();

            // MultipleActiveResultSets=True allows more than one open data reader on the same
            // connection at once.
            sqlConnectionStringBuilder.ProviderConnectionString = ServerNamePiece + serverName + ";" + DbNamePiece + databaseName + ";persist security info=True;" + UserPiece + "<db-user>" + ";" + PwdPiece + "<db-password>" + ";MultipleActiveResultSets=True;App=EntityFramework;";
            sqlConnectionStringBuilder.Provider = "System.Data.SqlClient";
            sqlConnectionStringBuilder.Metadata = @"res://*/EdtModel.csdl|res://*/EdtModel.ssdl|res://*/EdtModel.msl";

            return sqlConnectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// The caller owns the returned context and must dispose it, as GetDbBuisnessName does with
        /// a using block.
        /// </summary>
        public static UniversalCPR Open(string serverName, string dbName)
        {
            var connString = BuildConnectionString(serverName, dbName);
            return new UniversalCPR(connString);
        }

        /// <summary>
        /// A null timeout resets the command timeout to the provider default. Fractional seconds
        /// are truncated, so 2.9 seconds becomes 2. Returns this instance so calls can be chained.
        /// </summary>
        public DbContext SetCommandTimeout(TimeSpan? timeout)
        {
            ((IObjectContextAdapter)this).ObjectContext.CommandTimeout = timeout == null ? (int?)null : (int)timeout.Value.TotalSeconds;
            return this;
        }

        public DbContext SetCommandTimeout(int seconds)
        {
            return SetCommandTimeout(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// This is the inner store connection string, not the entity connection string with
        /// metadata that was passed to the constructor.
        /// </summary>
        public string SqlConnectionString { get { return Database.Connection.ConnectionString; } }

        /// <summary>
        /// Reloads tracked entities that are Added, Deleted or Modified and have a key; Unchanged
        /// entries are left as they are. A null entityType selects every type. Otherwise the
        /// runtime type must equal entityType exactly, so a subclass of that type does not match.
        /// </summary>
        void RefreshEntites(RefreshMode refreshMode, Type entityType)
        {
            var context = ((IObjectContextAdapter)this).ObjectContext;

            var refreshableObjects = from ose in context.ObjectStateManager.GetObjectStateEntries(EntityState.Added | EntityState.Deleted | EntityState.Modified)
                                     where (entityType == null || ose.Entity.GetType() == entityType)
                                           && ose.EntityKey != null
                                     select ose.Entity;

            context.Refresh(refreshMode, refreshableObjects.ToArray());
        }

        /// <summary>
        /// StoreWins, the default, discards local edits and replaces them with the current database
        /// values.
        /// </summary>
        public void RefreshAllEntites(RefreshMode refreshMode = RefreshMode.StoreWins)
        {
            RefreshEntites(refreshMode, null);
        }

        public void RefreshEntites<TEntity>(RefreshMode refreshMode = RefreshMode.StoreWins)
        {
            RefreshEntites(refreshMode, typeof(TEntity));
        }


        /// <summary>
        /// Opens a short-lived context on the given server and database, reads the business name
        /// from the first business-centre row and disposes the context when the using block ends.
        /// </summary>
        public static string GetDbBuisnessName(string server, string dbName)
        {
            using (var conn = Open(server, dbName))
            {
                var bcInfo = conn.Business_Center.FirstOrDefault();
                return bcInfo.BusinessName;
            }
        }

        /// <summary>
        /// Example: "data source=SRV1;initial catalog=Db;..." gives "SRV1". Returns null when the
        /// connection string cannot be read or no part contains the exact lowercase prefix, so a
        /// string written as "Data Source=" gives null.
        /// </summary>
        public string GetServerName()
        {
            string s;
            try
            {
                s = Database.Connection.ConnectionString;
            }
            catch (Exception)
            {
                return null;
            }
            var item = s.Split(';')
                .FirstOrDefault(_ => _.Contains(ServerNamePiece));
            if (item == null)
                return null;
            return item.Replace(ServerNamePiece, String.Empty);
        }
        /// <summary>
        /// Works the same way as GetServerName, using the "initial catalog=" prefix. Example:
        /// "initial catalog=Clinic" gives "Clinic".
        /// </summary>
        public string GetDatabaseName()
        {
            string s;
            try
            {
                s = Database.Connection.ConnectionString;
            }
            catch (Exception)
            {
                return null;
            }
            var item = s.Split(';')
                .FirstOrDefault(_ => _.Contains(DbNamePiece));
            if (item == null)
                return null;
            return item.Replace(DbNamePiece, String.Empty);
        }

        public Business_Center GetBusiness_Center()
        {
            // Takes the first row with no ordering, so the code assumes the table holds a single
            // business-centre row. Returns null when the table is empty.
            return Business_Center.FirstOrDefault();
        }

        public int GetActualBusiness_CenterId()
        {
            // The batch runs the stored procedure and selects its return code as a one-row result.
            // The return code is the value this method returns.
            var sqlText = "\r\nDECLARE\t@return_value int\r\n   EXEC\t@return_value = [dbo].[GetActualBusiness_Center]\r\n SELECT\t@return_value";

            // SingleOrDefault requires at most one row, and Value requires that row to be
            // non-null.
            return Database.SqlQuery<int?>(sqlText).SingleOrDefault().Value;
        }

        public Business_Center_Arc GetActualBusiness_CenterById(int id)
        {
            // Find returns an entity that this context already tracks without querying; otherwise
            // it loads the row by key and returns null when it is missing.
            return Business_Center_Arc.Find(id);
        }

        /// <summary>
        /// Any exception in the check, such as a missing table or a value that cannot be parsed,
        /// gives false instead of propagating.
        /// </summary>
        public bool IsDatabaseActive()
        {
            try
            {
                return IsDatabaseActiveInternal();
            }
            catch
            {
                return false;
            }
        }

        bool IsDatabaseActiveInternal()
        {
            // Without a business-centre row, the database is reported as inactive.
            var businessCenter = GetBusiness_Center();
            if (businessCenter == null)
                return false;

            // Each two-character pair taken from EZ is replaced by its position in this array,
            // giving one digit. Array.IndexOf returns -1 for a pair that is not in the array.
            var months = new[] { "AK", "BZ", "CY", "DN", "EO", "FP", "GR", "HS", "IT", "JX" };
            var isBeta = false;
            // endPeriod starts as yesterday at midnight, which is never later than now. An empty
            // EZ therefore ends in false.
            var currentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            var endPeriod = currentDate.AddDays(-1);

            var ez = businessCenter.EZ ?? string.Empty;
            if (!string.IsNullOrEmpty(businessCenter.LZ))
            {
                // isBeta is true only when LZ equals this fixed string exactly. A null or empty LZ
                // keeps it false.
                isBeta = businessCenter.LZ == "01010101101001010101";
            }

            if (ez != string.Empty)
            {
                // The pairs at character offsets 8, 10, 12, 14, 4, 6, 0 and 2 are joined in that
                // order, giving an eight-character string that is read as year, month and day. EZ
                // must be at least 16 characters long, or Substring throws. A pair that is not
                // found inserts "-1" and shifts the fields that follow it.
                var endperiodstr = Array.IndexOf(months, ez.Substring(8, 2)).ToString()
                                   + Array.IndexOf(months, ez.Substring(10, 2))
                                   + Array.IndexOf(months, ez.Substring(12, 2))
                                   + Array.IndexOf(months, ez.Substring(14, 2)) +
                                   Array.IndexOf(months, ez.Substring(4, 2))
                                   + Array.IndexOf(months, ez.Substring(6, 2)) + Array.IndexOf(months, ez.Substring(0, 2)) +
                                   Array.IndexOf(months, ez.Substring(2, 2));
                int day = 0, month = 0, year = 0;
                // If any part fails to parse, endPeriod becomes DateTime.MinValue, which makes the
                // result false. Parsed values that do not form a real date make the DateTime
                // constructor throw, which IsDatabaseActive turns into false.
                endPeriod = Int32.TryParse(endperiodstr.Substring(0, 4), out year) &&
                            Int32.TryParse(endperiodstr.Substring(4, 2), out month) &&
                            Int32.TryParse(endperiodstr.Substring(6, 2), out day) ?
                                              new DateTime(year, month, day) : DateTime.MinValue;
            }

            // Without the LZ match the answer is false whatever the decoded date is.
            if (!isBeta)
                return false;

            // The comparison is with the current time, and endPeriod is at midnight, so the
            // database counts as inactive from the start of that day on.
            return endPeriod > DateTime.Now;
        }

        /// <summary>
        /// Queues one email row unless a row with the same unique key already exists. In that case
        /// it returns without saving, so repeated calls with one key queue the email only once.
        /// </summary>
        public void AddToEmailQueueSimple(
            string sendTo,
            DeliveryType deliveryType,
            string body,
            string subject,
            string uniqueKey,
            string refName,
            string eventType = null)
        {
            try
            {
                // Pending changes this context holds on queue entries are overwritten with
                // database values before the duplicate check. The duplicate check itself queries
                // the database.
                RefreshEntites<EM_EmailQueue>(RefreshMode.StoreWins);
                //if the same key is for some email - don't add another
                if (EM_EmailQueue.FirstOrDefault(item => item.UniqueKey == uniqueKey) != null)
                    return;

                // Null text arguments are stored as empty strings, while the unique key is stored
                // as given. TTL is 3 for the one delivery type tested here and 0 for all the
                // others.
                var record = new EM_EmailQueue
                {
                    SendTo = sendTo  ?? string.Empty,
                    DeliveryType = deliveryType.ToString(),
                    Created = DateTime.Now,
                    TTL = (byte)(deliveryType == DeliveryType.SES ? 3 : 0),
                    EmailBody = body ?? string.Empty,
                    EmailSubject = subject ?? string.Empty,
                    UniqueKey = uniqueKey,
                    RefObject = refName ?? string.Empty,
                    EventType = eventType ?? string.Empty,
                };

                EM_EmailQueue.Add(record);
                // SaveChanges also commits any other pending changes tracked by this context.
                SaveChanges();


            }
            catch (Exception)
            {
                // The bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Appends " [organizationId]" unless the id is blank or already part of the company name.
        /// The result is "uo-", the name cut by SafetySubstring, a space and the machine name. The
        /// length passed for the name is 64 minus the machine-name length minus 4. Example: a
        /// machine name "WEB01" (5 characters) passes 55, and 3 + 55 + 1 + 5 = 64.
        /// </summary>
        public static string MakePostMarkServerName(string companyName, string organizationId)
        {
            var name = companyName;
            if (!string.IsNullOrWhiteSpace(organizationId) && !name.Contains(organizationId))
            {
                name = name + " [" + organizationId + "]";
            }
            var machine = Environment.MachineName;

            const int maxMachineNameLength = 4;
            var postmarkServerName = "uo-" + name.SafetySubstring(64 - machine.Length - maxMachineNameLength) + " " + machine;
            return postmarkServerName;
        }

        public string MakePostMarkStreamName(out string description)
        {
            var businessCenter = GetBusiness_Center();
            // The description is always set before any return and names the database, CANO, WebID
            // and business name.
            description =
                "db=" + Database.Connection.Database +
                ", CANO=" + businessCenter.CANO +
                ", WebID=" + businessCenter.WebID +
                ", BusinessName=" + businessCenter.BusinessName + ".";

            var streamName = businessCenter.BusinessName;

            // The naming follows a priority order: CANO when it is not blank, then WebID when it
            // is not empty, then the business name alone. Each case passes SafetySubstring a
            // length based on 100.
            if (!String.IsNullOrWhiteSpace(businessCenter.CANO))
            {
                //adding CANO at the end of the stream name: 'my name [my cano]'
                if (streamName.Contains(businessCenter.CANO))
                {
                    return streamName.SafetySubstring(100);
                }

                var cano = businessCenter.CANO;
                var canoLength = cano.Length;
                // Leaves room for " [" and "]" around the CANO. Example: a CANO of 5 characters
                // passes 92 for the name, and adding the 8-character suffix gives 100.
                var postmarkStreamName =
                    streamName.SafetySubstring(100 - (canoLength + 3)) + " [" + cano + "]";

                return postmarkStreamName;
            }

            if (!string.IsNullOrEmpty(businessCenter.WebID))
            {
                //adding WebID at the end of the stream name: 'my name: 771e4441'
                const int maxIdLength = 8;
                // Takes up to eight characters of the WebID. The name length is then 100 minus the
                // id length minus 2, which leaves room for the ": " separator.
                var id = businessCenter.WebID.SafetySubstring(maxIdLength);
                var idLength = id.Length;
                var postmarkStreamName =
                    streamName.SafetySubstring(100 - (idLength + 2)) + ": " + id;

                return postmarkStreamName;

            }

            //return PostmarkStreamName Only
            return streamName.SafetySubstring(100);
        }
        #endregion

        /// <summary>
        /// Makes sure a DbConfig row exists and that HcaiLastActivityCheckDate is no earlier than
        /// three months ago, saving only when it creates the row or moves the date. Example: a
        /// stored date five months ago is moved forward to now minus three months. A stored date
        /// one month ago is left as it is.
        /// </summary>
        public DbConfig GetDbConfig()
        {
            var result = DbConfigs.FirstOrDefault();

            if (result == null)
            {
                result = DbConfigs.Add(
                    new DbConfig { HcaiLastActivityCheckDate = DateTime.Now.AddMonths(-3) });
                this.SaveChanges();
            }
            else if (result.HcaiLastActivityCheckDate < DateTime.Now.AddMonths(-3))
            {
                result.HcaiLastActivityCheckDate = DateTime.Now.AddMonths(-3);
                this.SaveChanges();
            }

            return result;
        }

        /// <summary>
        /// Lists the columns of a table or view in the order the database returns them. A column
        /// with a stored RM_Fields entry uses that entry and is skipped when the entry is marked
        /// internal. Any other column gets a default entry titled with its own name, not groupable
        /// but sortable.
        /// </summary>
        public IEnumerable<RM_Fields> GetRM_Fields(string objectName)
        {
            var list = new List<RM_Fields>();

            var sqlText = "SELECT * FROM RM_Fields WHERE ObjectName=@p0";
            var rmFields = Database.SqlQuery<RM_Fields>(sqlText, objectName ?? string.Empty).ToList();

            // OBJECT_ID resolves the name, and QUOTENAME brackets the schema and object names.
            // Only a name the database can resolve ever reaches the SELECT built below, and an
            // unknown name returns null.
            var objectRef = Database.SqlQuery<string>(
                "SELECT QUOTENAME(OBJECT_SCHEMA_NAME(OBJECT_ID(@p0))) + '.' + QUOTENAME(OBJECT_NAME(OBJECT_ID(@p0)))",
                objectName ?? string.Empty).FirstOrDefault();
            if (objectRef == null)
                throw new ArgumentException("Invalid object name '" + objectName + "'.", "objectName");

            // The connection is opened here when needed and closed again if it was opened here.
            var connectionState = Database.Connection.State;
            if (connectionState != ConnectionState.Open)
                Database.Connection.Open();

            using (var cmd = Database.Connection.CreateCommand())
            {
                // Only the column names and the count are read from this reader; no row values are
                // used.
                cmd.CommandText = "SELECT* FROM " + objectRef;
                using (var reader = cmd.ExecuteReader())
                {
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        var fieldName = reader.GetName(i);
                        var f = rmFields.FirstOrDefault(item => item.FieldName == fieldName);
                        // The nullable comparison means a missing entry, or one whose IsInternal
                        // is null, is kept rather than skipped.
                        if (f?.IsInternal == true) continue;
                        list.Add(f ?? new RM_Fields
                        {
                            ObjectName = objectName,
                            FieldName = fieldName,
                            Title = fieldName,
                            IsInternal = false,
                            CanGroup = false,
                            CanSort = true
                        });
                    }
                }
            }

            // The connection is closed only when this method opened it, so a connection that was
            // already open stays open for the caller.
            if (connectionState != ConnectionState.Open)
                Database.Connection.Close();

            return list;
        }

        public string GetRM_FieldName(string objectName, string title)
        {
            var sqlText = "SELECT FieldName FROM RM_Fields WHERE ObjectName=@p0 AND Title=@p1";
            var fieldName = Database.SqlQuery<string>(sqlText, objectName ?? string.Empty, title ?? string.Empty).FirstOrDefault();
            // Falls back to the title itself when no mapping row exists. When several rows match,
            // the first one returned is used.
            return fieldName ?? title;
        }

        /// <summary>
        /// Runs any SQL text and returns the first column of the first row, or null when there are
        /// no rows. A database NULL comes back as DBNull.Value, not null. The parameters must be
        /// parameter objects for the connection's provider.
        /// </summary>
        public object GetFieldValue(string sqlText, params object[] parameters)
        {
            var connectionState = Database.Connection.State;

            if (connectionState != ConnectionState.Open)
                Database.Connection.Open();

            var cmd = Database.Connection.CreateCommand();
            cmd.CommandText = sqlText;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);    
            }
            var reader = cmd.ExecuteReader();

            // The reader is closed before the connection so that the connection can be closed when
            // this method opened it.
            var value = reader.Read() ? reader[0] : null;
            reader.Close();

            if (connectionState != ConnectionState.Open)
                Database.Connection.Close();

            return value;
        }

        /// <summary>
        /// Same as the overload above, but reads the named column. A column name that is not in the
        /// result makes the reader indexer throw.
        /// </summary>
        public object GetFieldValue(string sqlText, string fieldName, params object[] parameters)
        {
            var connectionState = Database.Connection.State;

            if (connectionState != ConnectionState.Open)
                Database.Connection.Open();

            var cmd = Database.Connection.CreateCommand();
            cmd.CommandText = sqlText;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }

            var reader = cmd.ExecuteReader();

            var value = reader.Read() ? reader[fieldName] : null;
            reader.Close();

            if (connectionState != ConnectionState.Open)
                Database.Connection.Close();

            return value;
        }

        /// <summary>
        /// Scans the result rows until recordField matches recordValue and returns fieldName from
        /// that row. It returns null when no row matches.
        /// </summary>
        public object GetFieldValue(string sqlText, string fieldName, string recordField, string recordValue, params object[] parameters)
        {
            object outValue = null;
            var connectionState = Database.Connection.State;

            if (connectionState != ConnectionState.Open)
                Database.Connection.Open();

            var cmd = Database.Connection.CreateCommand();
            cmd.CommandText = sqlText;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            var reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                var ordinal = reader.GetOrdinal(recordField);
                var value = reader[ordinal];
                // A NULL column matches only a null recordValue, and strings compare exactly.
                // Double and DateTime columns parse recordValue with the current culture, so "2.5"
                // matches a stored 2.50. Other types compare their ToString text with recordValue.
                var found = value is DBNull ? recordValue == null :
                    (reader.GetFieldType(ordinal).Name == "String" ? value as string == recordValue :
                    (reader.GetFieldType(ordinal).Name == "Double" ? Convert.ToDouble(value) == double.Parse(recordValue) :
                    (reader.GetFieldType(ordinal).Name == "DateTime" ? Convert.ToDateTime(value) == DateTime.Parse(recordValue) :
                    reader[ordinal].ToString() == recordValue)));
                if (found)
                {
                    outValue = reader[fieldName];
                    break;
                }
            }
            reader.Close();

            if (connectionState != ConnectionState.Open)
                Database.Connection.Close();

            return outValue;
        }

        /// <summary>
        /// Reads the connection string named UniversalCPR from the application configuration. It
        /// must be an entity connection string with metadata, because Code First model building is
        /// refused.
        /// </summary>
        public UniversalCPR()
            : base("name=UniversalCPR")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building the model in code, so the mapping
            // always comes from the designer metadata.
            throw new UnintentionalCodeFirstException();
        }

        /// <summary>
        /// Each DbSet maps to an entity set in the designer model. The properties are virtual and
        /// are assigned when the context is constructed.
        /// </summary>
        public virtual DbSet<CasePlan> CasePlans { get; set; }
        public virtual DbSet<Client_Case> Client_Case { get; set; }
        public virtual DbSet<ClientCaseEHCCoverage> ClientCaseEHCCoverages { get; set; }
        public virtual DbSet<EClaimsConstant> EClaimsConstants { get; set; }
        public virtual DbSet<EClaimsLicensingBody> EClaimsLicensingBodies { get; set; }
        public virtual DbSet<EClaimsLog> EClaimsLogs { get; set; }
        public virtual DbSet<eClaimsResponse> eClaimsResponses { get; set; }
        public virtual DbSet<eClaimsResponseCaused> eClaimsResponseCauseds { get; set; }
        public virtual DbSet<eClaimsResponseError> eClaimsResponseErrors { get; set; }
        public virtual DbSet<eClaimsResponseItem> eClaimsResponseItems { get; set; }
        public virtual DbSet<EClaimsServeCodeToProviderTypeRelation> EClaimsServeCodeToProviderTypeRelations { get; set; }
        public virtual DbSet<EClaimsSystemCode> EClaimsSystemCodes { get; set; }
        public virtual DbSet<eGeneralLog> eGeneralLogs { get; set; }
        public virtual DbSet<EHCInvoice> EHCInvoices { get; set; }
        public virtual DbSet<InvoceGeneralInfo> InvoceGeneralInfoes { get; set; }
        public virtual DbSet<InvoiceItemDetail> InvoiceItemDetails { get; set; }
        public virtual DbSet<PaperWork> PaperWorks { get; set; }
        public virtual DbSet<PaperWork_Log> PaperWork_Log { get; set; }
        public virtual DbSet<Product> Products { get; set; }
        public virtual DbSet<Referral> Referrals { get; set; }
        public virtual DbSet<ServiceCodesGroup> ServiceCodesGroups { get; set; }
        public virtual DbSet<Staff> Staffs { get; set; }
        public virtual DbSet<StaffType> StaffTypes { get; set; }
        public virtual DbSet<eClaimsProviderRegistration> eClaimsProviderRegistrations { get; set; }
        public virtual DbSet<City> Cities { get; set; }
        public virtual DbSet<OCFGoodsAndService> OCFGoodsAndServices { get; set; }
        public virtual DbSet<Tax> Taxes { get; set; }
        public virtual DbSet<Comment> Comments { get; set; }
        public virtual DbSet<EClaimsBatch> EClaimsBatches { get; set; }
        public virtual DbSet<WSIBInvoice> WSIBInvoices { get; set; }
        public virtual DbSet<WSIBInvoiceProduct> WSIBInvoiceProducts { get; set; }
        public virtual DbSet<eClaimsWSIBAdjudicationResult> eClaimsWSIBAdjudicationResults { get; set; }
        public virtual DbSet<eClaimsWSIBAdjudicationResultReasonOf> eClaimsWSIBAdjudicationResultReasonOfs { get; set; }
        public virtual DbSet<eClaimsWSIBAdjudicationResultReasonOfLine> eClaimsWSIBAdjudicationResultReasonOfLines { get; set; }
        public virtual DbSet<eClaimsWSIBPaymentAdvice> eClaimsWSIBPaymentAdvices { get; set; }
        public virtual DbSet<eClaimsWSIBPaymentAdviceInvoiceReferece> eClaimsWSIBPaymentAdviceInvoiceRefereces { get; set; }
        public virtual DbSet<eClaimsWSIBDeliveryLocationCode> eClaimsWSIBDeliveryLocationCodes { get; set; }
        public virtual DbSet<eClaimsWSIBExplanationCode> eClaimsWSIBExplanationCodes { get; set; }
        public virtual DbSet<EClaimsWSIBServeCodeToProviderTypeRelation> EClaimsWSIBServeCodeToProviderTypeRelations { get; set; }
        public virtual DbSet<EClaimsWSIBLog> EClaimsWSIBLogs { get; set; }
        public virtual DbSet<EM_BroadcastFiles> EM_BroadcastFiles { get; set; }
        public virtual DbSet<EM_EmailAttachments> EM_EmailAttachments { get; set; }
        public virtual DbSet<EM_Events> EM_Events { get; set; }
        public virtual DbSet<EM_MailChimpInvalidItems> EM_MailChimpInvalidItems { get; set; }
        public virtual DbSet<EM_MailChimpSyncStatus> EM_MailChimpSyncStatus { get; set; }
        public virtual DbSet<EM_Privilege> EM_Privilege { get; set; }
        public virtual DbSet<EM_PrivilegeToUserRoleRelation> EM_PrivilegeToUserRoleRelation { get; set; }
        public virtual DbSet<EM_Settings> EM_Settings { get; set; }
        public virtual DbSet<EM_SettingsMailChimp> EM_SettingsMailChimp { get; set; }
        public virtual DbSet<EM_TemplateFiles> EM_TemplateFiles { get; set; }
        public virtual DbSet<EM_UserRole> EM_UserRole { get; set; }
        public virtual DbSet<eBroadcastQueueLogItem> eBroadcastQueueLogItems { get; set; }
        public virtual DbSet<eClaimsWSIBProviderRegistration> eClaimsWSIBProviderRegistrations { get; set; }
        public virtual DbSet<EM_SmsSettings> EM_SmsSettings { get; set; }
        public virtual DbSet<EM_BroadcastRecipients> EM_BroadcastRecipients { get; set; }
        public virtual DbSet<Activity> Activities { get; set; }
        /// <summary>
        /// Bookings read by GetAllAppts and GetAvailiableTimes and written by AddNewAppt.
        /// </summary>
        public virtual DbSet<Schedule_Book> Schedule_Book { get; set; }
        public virtual DbSet<EM_Notification> EM_Notification { get; set; }
        public virtual DbSet<eClaimWSIBAdjudicationAndPaymentHeader> eClaimWSIBAdjudicationAndPaymentHeaders { get; set; }
        /// <summary>
        /// Per-date shift and break times for each resource, used by the date and time lookups.
        /// </summary>
        public virtual DbSet<Resource_Schedule> Resource_Schedule { get; set; }
        public virtual DbSet<Resource_Activity_Relation> Resource_Activity_Relation { get; set; }
        public virtual DbSet<eClaimWSIBInvoiceHeader> eClaimWSIBInvoiceHeaders { get; set; }
        public virtual DbSet<EClaimsWSIBInvoice> EClaimsWSIBInvoices { get; set; }
        public virtual DbSet<eClaimInvoiceAndPredeterminationHeader> eClaimInvoiceAndPredeterminationHeaders { get; set; }
        /// <summary>
        /// Queue rows written by AddToEmailQueueSimple, de-duplicated on UniqueKey.
        /// </summary>
        public virtual DbSet<EM_EmailQueue> EM_EmailQueue { get; set; }
        public virtual DbSet<Business_Center_Arc> Business_Center_Arc { get; set; }
        public virtual DbSet<EM_Broadcast> EM_Broadcast { get; set; }
        public virtual DbSet<EM_EmailQueue_Archive> EM_EmailQueue_Archive { get; set; }
        public virtual DbSet<ActivityOnlineTag> ActivityOnlineTags { get; set; }
        public virtual DbSet<ExternalFile> ExternalFiles { get; set; }
        public virtual DbSet<EXRC_Program> EXRC_Program { get; set; }
        public virtual DbSet<EXRC_Settings> EXRC_Settings { get; set; }
        public virtual DbSet<EXRC_UserRole> EXRC_UserRole { get; set; }
        public virtual DbSet<FORM1> FORM1 { get; set; }
        public virtual DbSet<HCAIErrorLog> HCAIErrorLogs { get; set; }
        public virtual DbSet<InjuryCode> InjuryCodes { get; set; }
        public virtual DbSet<InjuryCodesGroup> InjuryCodesGroups { get; set; }
        public virtual DbSet<MVAInvoiceGeneric> MVAInvoiceGenerics { get; set; }
        public virtual DbSet<OCF18> OCF18 { get; set; }
        public virtual DbSet<OCF23> OCF23 { get; set; }
        public virtual DbSet<OCF9> OCF9 { get; set; }
        public virtual DbSet<OCFForm1> OCFForm1 { get; set; }
        public virtual DbSet<Preference> Preferences { get; set; }
        public virtual DbSet<TTField> TTFields { get; set; }
        public virtual DbSet<FORM1_Parts123> FORM1_Parts123 { get; set; }
        public virtual DbSet<HCAIStatusLog> HCAIStatusLogs { get; set; }
        public virtual DbSet<RecycleBinUserParameter> RecycleBinUserParameters { get; set; }
        public virtual DbSet<RecycleBinUserRole> RecycleBinUserRoles { get; set; }
        public virtual DbSet<CalendarTable> CalendarTables { get; set; }
        /// <summary>
        /// GetDbConfig keeps a single row here, creating it on first use.
        /// </summary>
        public virtual DbSet<DbConfig> DbConfigs { get; set; }
        public virtual DbSet<HCAIUserParameter> HCAIUserParameters { get; set; }
        public virtual DbSet<HCAIUserRole> HCAIUserRoles { get; set; }
        public virtual DbSet<OhipErrorCode> OhipErrorCodes { get; set; }
        public virtual DbSet<OhipRuleProgram> OhipRulePrograms { get; set; }
        public virtual DbSet<OhipSpecialityCodeRule> OhipSpecialityCodeRules { get; set; }
        public virtual DbSet<ThirdPartyContact> ThirdPartyContacts { get; set; }
        public virtual DbSet<TTCategory> TTCategories { get; set; }
        public virtual DbSet<WSIBUserParameter> WSIBUserParameters { get; set; }
        public virtual DbSet<WSIBUserRole> WSIBUserRoles { get; set; }
        public virtual DbSet<eClaimsUserParameter> eClaimsUserParameters { get; set; }
        public virtual DbSet<OHIPUserRole> OHIPUserRoles { get; set; }
        public virtual DbSet<OhipPaymentProgram> OhipPaymentPrograms { get; set; }
        public virtual DbSet<OHIPUserParameter> OHIPUserParameters { get; set; }
        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<EdtSubmitUidsDocument> EdtSubmitUidsDocuments { get; set; }
        public virtual DbSet<McedtBalanceForward> McedtBalanceForwards { get; set; }
        public virtual DbSet<McedtBatchClaimError> McedtBatchClaimErrors { get; set; }
        public virtual DbSet<McedtClaimError> McedtClaimErrors { get; set; }
        public virtual DbSet<McedtClaimErrorItem> McedtClaimErrorItems { get; set; }
        public virtual DbSet<McedtClaimErrorReportFile> McedtClaimErrorReportFiles { get; set; }
        public virtual DbSet<McedtClaimFileLog> McedtClaimFileLogs { get; set; }
        public virtual DbSet<McedtClaimRemittance> McedtClaimRemittances { get; set; }
        public virtual DbSet<McedtErrorCodeItem> McedtErrorCodeItems { get; set; }
        public virtual DbSet<McedtGenericGovernanceReportFile> McedtGenericGovernanceReportFiles { get; set; }
        public virtual DbSet<McedtGovernanceConversionDetail> McedtGovernanceConversionDetails { get; set; }
        public virtual DbSet<McedtRemittanceAdviceFile> McedtRemittanceAdviceFiles { get; set; }
        public virtual DbSet<McedtRemittanceTransaction> McedtRemittanceTransactions { get; set; }
        public virtual DbSet<McedtServiceRemittance> McedtServiceRemittances { get; set; }
        public virtual DbSet<ClientCaseCharges_Log> ClientCaseCharges_Log { get; set; }
        public virtual DbSet<McedtClaimFileBatch> McedtClaimFileBatches { get; set; }
        public virtual DbSet<McedtInputFile> McedtInputFiles { get; set; }
        public virtual DbSet<McedtBillableItem> McedtBillableItems { get; set; }
        public virtual DbSet<McedtServicePayment> McedtServicePayments { get; set; }
        public virtual DbSet<McedtBatchEditReportFile> McedtBatchEditReportFiles { get; set; }
        public virtual DbSet<McedtBatchEditReportLine> McedtBatchEditReportLines { get; set; }
        public virtual DbSet<McedtBatchRejectMessageFile> McedtBatchRejectMessageFiles { get; set; }
        public virtual DbSet<OhipServiceCodeSubgroup> OhipServiceCodeSubgroups { get; set; }
        public virtual DbSet<OhipServiceCodeGroup> OhipServiceCodeGroups { get; set; }
        public virtual DbSet<OhipDiagnosticCodeGroup> OhipDiagnosticCodeGroups { get; set; }
        public virtual DbSet<OhipSpecialityCodeGroup> OhipSpecialityCodeGroups { get; set; }
        public virtual DbSet<ServiceLocator> ServiceLocators { get; set; }
        public virtual DbSet<OhipPrnValidationRule> OhipPrnValidationRules { get; set; }
        public virtual DbSet<OhipProvince> OhipProvinces { get; set; }
        public virtual DbSet<Province> Provinces { get; set; }
        public virtual DbSet<OhipEdtGroupMailbox> OhipEdtGroupMailboxes { get; set; }
        public virtual DbSet<OhipServiceLocator> OhipServiceLocators { get; set; }
        public virtual DbSet<OhipDiagnosticCode> OhipDiagnosticCodes { get; set; }
        public virtual DbSet<OhipServiceCodeLocationPreset> OhipServiceCodeLocationPresets { get; set; }
        public virtual DbSet<OhipServiceCodeLocationPresetsItem> OhipServiceCodeLocationPresetsItems { get; set; }
        public virtual DbSet<OhipEdtMailboxSpeciality> OhipEdtMailboxSpecialities { get; set; }
        public virtual DbSet<ClientCaseCharge> ClientCaseCharges { get; set; }
        public virtual DbSet<OhipEdtMailbox> OhipEdtMailboxes { get; set; }
        public virtual DbSet<OhipSpecialityCode> OhipSpecialityCodes { get; set; }
        public virtual DbSet<Client> Clients { get; set; }
        public virtual DbSet<EM_NotificationFiles> EM_NotificationFiles { get; set; }
        public virtual DbSet<PresetList> PresetLists { get; set; }
        public virtual DbSet<PresetListCol> PresetListCols { get; set; }
        public virtual DbSet<TxEditorPreset> TxEditorPresets { get; set; }
        /// <summary>
        /// Also read with raw SQL in GetRM_Fields and GetRM_FieldName, so the table and column
        /// names in those queries must match this mapping.
        /// </summary>
        public virtual DbSet<RM_Fields> RM_Fields { get; set; }
        public virtual DbSet<Resource> Resources { get; set; }
        public virtual DbSet<UserSetting> UserSettings { get; set; }
        public virtual DbSet<EM_Template> EM_Template { get; set; }
        public virtual DbSet<EClaimsPred> EClaimsPreds { get; set; }
        public virtual DbSet<EClaimsEHCInvoice> EClaimsEHCInvoices { get; set; }
        public virtual DbSet<MVAInvoice> MVAInvoices { get; set; }
        public virtual DbSet<TempUser> TempUsers { get; set; }
        public virtual DbSet<ServiceCode> ServiceCodes { get; set; }
        public virtual DbSet<PaymentInfo> PaymentInfoes { get; set; }
        public virtual DbSet<eClaimsUserRole> eClaimsUserRoles { get; set; }
        public virtual DbSet<InvoiceItemDistributePayment> InvoiceItemDistributePayments { get; set; }
        public virtual DbSet<PaymentInfo_Log> PaymentInfo_Log { get; set; }
        public virtual DbSet<PaidInvoiceRelation> PaidInvoiceRelations { get; set; }
        public virtual DbSet<PaymentAppliedHeader> PaymentAppliedHeaders { get; set; }
        public virtual DbSet<PaymentMethod> PaymentMethods { get; set; }
        public virtual DbSet<TxCaseDocument> TxCaseDocuments { get; set; }
        /// <summary>
        /// Several methods read only the first row of this set: the business name, the active check
        /// and the name builders.
        /// </summary>
        public virtual DbSet<Business_Center> Business_Center { get; set; }
        public virtual DbSet<OhipEdtMailboxDiagnosticCodeRelation> OhipEdtMailboxDiagnosticCodeRelations { get; set; }
        public virtual DbSet<OhipEdtMailboxServiceCodeRelation> OhipEdtMailboxServiceCodeRelations { get; set; }
        public virtual DbSet<OhipTrackingCodePresetsItem> OhipTrackingCodePresetsItems { get; set; }
        public virtual DbSet<OhipServiceCode> OhipServiceCodes { get; set; }
        public virtual DbSet<OhipTrackingCodePreset> OhipTrackingCodePresets { get; set; }
        public virtual DbSet<Third_Party> Third_Party { get; set; }
        public virtual DbSet<PaymentDistributionLog> PaymentDistributionLogs { get; set; }
        public virtual DbSet<EM_Notification_Log> EM_Notification_Log { get; set; }
        public virtual DbSet<v_MailChimpSyncStatus> v_MailChimpSyncStatus { get; set; }
        public virtual DbSet<OhipClearSetting> OhipClearSettings { get; set; }
    }
}
