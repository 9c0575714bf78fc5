/*
 * Finds the earliest bookable start for a calendar and activity by walking the resource's
 * scheduled shifts over 180 days and testing each candidate slot against breaks and existing
 * bookings. PeriodFromAllow and CorrectFrom push that search past the resource's online-booking
 * notice period. Separately, GetServiceLogs packs the service's .log files into a zip returned as
 * bytes, under a lock because every call reuses the same temporary paths. Two test methods time a
 * request and write a log file, or return a string of a requested size. DateEventCheck is a shared
 * 90-day cutoff read by the event queries.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;

using Veldenia.Models;

using OnlinePortalInfrastructure;
using OnlinePortalInfrastructure.Models;

using BaseCommunications.Commands;

using UniversalInfrastructure;

namespace OnlinePortalInfrastructure
{
    public partial class QueryMethods
    {
        /// <summary>
        /// Returns the start of the earliest free slot, or null if none is found within 180 days. A
        /// slot is free when it fits in a scheduled shift, misses that shift's break and overlaps
        /// fewer bookings than maxConflict.
        /// </summary>
        private static DateTime? FindStartAvailableWeekProviderSlotsByProviderActivity(
            UniversalCPR dbContext,
            int calendarId,
            int activityId,
            bool isProvider)
        {
            var from = DateTime.Now;
            var duration = TimeSpan.FromSeconds(0);

            var businessCenter = dbContext.Business_Center.First();
            var minTimeInterval = businessCenter.MinTimeInterval;

            // First throws if no resource has this Id.
            var resource = dbContext.Resources
                .First(r => r.Id == calendarId);

            // A slot is rejected once its overlapping bookings reach maxConflict. For provider
            // searches it is the larger of max_occupancy (1 when null) and OB. For example, 3 and
            // 1 give 3, so a slot overlapped by two bookings is still free.
            int maxConflict = 0;
            if (!isProvider)
                maxConflict = resource.OB;
            else
            {
                maxConflict = Math.Max(resource.max_occupancy ?? 1, resource.OB);
            }

            // For non-provider searches with a positive notice code, the start moves to at least
            // now plus that code's notice period.
            if (!isProvider && (resource.AllowOnlineBooking != null && resource.AllowOnlineBooking > 0))
                from = CorrectFrom(from, resource.AllowOnlineBooking.Value);
            
            // duration is still zero here, so this block always runs. A missing activity or an
            // empty duration string leaves it at zero, and the next check raises it to the minimum
            // interval.
            if (duration.TotalSeconds <= 1)
            {
                var activity = dbContext.Activities.FirstOrDefault(a => a.Id == activityId);
                if (!string.IsNullOrEmpty(activity?.activity_duration))
                {
                    duration = TimeSpan.Parse(activity.activity_duration);
                }
            }

            if (duration.TotalSeconds < minTimeInterval.TotalSeconds)
            {
                duration = minTimeInterval;
            }

            // Rounds the start up onto the minimum-interval grid counted from midnight. At 10:07
            // with 15 minutes, 36420 s / 900 s truncates to 40, giving 10:00. That is before
            // 10:07, so the start becomes 10:15.
            var time = (int) from.TimeOfDay.TotalSeconds/(int) minTimeInterval.TotalSeconds;
            var earliest = from;
            
            from = from.Date.AddSeconds(time*minTimeInterval.TotalSeconds);
            if (from < earliest)
                from = from.AddSeconds(minTimeInterval.TotalSeconds);

            // The notice cutoff is checked again on the rounded time, using a fresh DateTime.Now.
            if (!isProvider && (resource.AllowOnlineBooking != null && resource.AllowOnlineBooking > 0))
                from = CorrectFrom(from, resource.AllowOnlineBooking.Value);

            var allRange = new TimeSlot
            {
                dtStart = from,
                dtEnd = from.AddDays(180)
            };

            var dtStart = from.Date;
            var dtEnd = allRange.dtEnd;

            // Проверка выходы в рабочие дни
            var scheduleRows = dbContext.Resource_Schedule
                .Where(rs => rs.Resource.Id == calendarId &&
                             rs.shift_start_time != null &&
                             rs.shift_end_time != null &&
                             rs.sch_date != null &&
                             rs.sch_date >= dtStart &&
                             rs.sch_date <= dtEnd &&
                             rs.Resource.Resource_Activity_Relation.Any(
                                 ra => ra.Activity != null && ra.Activity.Id == activityId)
                )
                .ToList();
            // Проверка выходов на работу
            var scheduleDays = scheduleRows.Where(rs => rs.scheduled_to_work)
                .OrderBy(rs => rs.sch_date)
                .ToArray();

            // Bookings with status 4 are ignored. The rest become slots on their date, and any
            // whose end is not after its start is dropped.
            var ScheduleRes = dbContext.Schedule_Book.
                                    Where(sb =>
                                        sb.resource_id == resource.resource_id &&
                                        sb.app_date != null &&
                                        sb.app_start_time != null &&
                                        sb.app_end_time != null &&
                                        sb.app_date >= dtStart &&
                                        sb.app_date <= dtEnd &&
                                        sb.status != 4)
                                    .ToList()
                                    .Select(sb => new TimeSlot
                                    {
                                        dtStart = sb.app_date.Value.Add(sb.app_start_time.Value.TimeOfDay),
                                        dtEnd = sb.app_date.Value.Add(sb.app_end_time.Value.TimeOfDay)
                                    })
                                    .Where(sb => sb != null && sb.dtEnd > sb.dtStart)
                                    .ToArray();

            // Days are visited in date order and the first fitting slot is returned, so the result
            // is the earliest free start.
            foreach (var day in scheduleDays)
            {
                var dtfrom = (day.sch_date.Value.Add(day.shift_start_time.Value.TimeOfDay));
                var dtto = (day.sch_date.Value.Add(day.shift_end_time.Value.TimeOfDay));

                // Перерыв в работе
                TimeSlot breakSlot = (day.break_end_time != null && day.break_start_time != null &&
                                      day.break_end_time.Value > day.break_start_time.Value)
                    ? new TimeSlot
                    {
                        dtStart = day.sch_date.Value.Add(day.break_start_time.Value.TimeOfDay),
                        dtEnd = day.sch_date.Value.Add(day.break_end_time.Value.TimeOfDay)
                    }
                    : null;

                // Candidates start at the later of shift start and the search start, and step by
                // the minimum interval while the activity still ends by shift end. For a
                // 09:00–12:00 shift with 45 minutes, the last candidate is 11:15. BufferTimeAfter
                // widens only the overlap check, so it may run past shift end.
                for (var t = dtfrom > from ? dtfrom : from; t <= dtto.Add(-duration); t = t.Add(minTimeInterval))
                {
                    // Слот приема
                    var slot = new TimeSlot
                    {
                        dtStart = t,
                        dtEnd = t.Add(duration).Add(resource.BufferTimeAfter)
                    };

                    // Обед
                    if (breakSlot != null && breakSlot.Intersects(slot))
                        slot = null;

                    // Проверка на занятую запись
                    if (slot != null && ScheduleRes.Count(sb => sb.Intersects(slot)) >= maxConflict)
                        slot = null;

                    if (slot != null)
                        return slot.dtStart;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps the online-booking code to a notice period: 1 and 2 give one hour, 3 gives 12
        /// hours, 4 gives 24 hours, and any other value gives none.
        /// </summary>
        private static TimeSpan PeriodFromAllow(short allowOnlineBooking)
        {
            switch (allowOnlineBooking)
            {
                case 1:
                    return TimeSpan.FromHours(1);
                case 2:
                    return TimeSpan.FromHours(1);
                case 3:
                    return TimeSpan.FromHours(12);
                case 4:
                    return TimeSpan.FromHours(24);
                default:
                    return TimeSpan.FromHours(0);
            }
        }

        /// <summary>
        /// Returns the later of from and now plus the notice. With code 3 at 09:00, a from of 10:00
        /// becomes 21:00.
        /// </summary>
        private static DateTime CorrectFrom(DateTime from, short allowOnlineBooking)
        {
            var nowDT = DateTime.Now.Add(PeriodFromAllow(allowOnlineBooking));
            return from  >= nowDT ? from : nowDT;
        }

        #region Service

        /// <summary>
        /// Set once when the type is initialised, so this cutoff does not advance while the process
        /// keeps running.
        /// </summary>
        private static readonly DateTime DateEventCheck = DateTime.Today.AddDays(-90);
        private static readonly string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
        /// <summary>
        /// Serialises GetServiceLogs, because every call reuses the same zip file and staging
        /// folder.
        /// </summary>
        private static readonly object logsLock = new object();

        /// <summary>
        /// Returns null bytes with a message when the folder is missing or has no top-level .log
        /// files; otherwise it returns the zip bytes with a null message.
        /// </summary>
        public BaseCommunications.Commands.ResultProviderCommand GetServiceLogs()
        {
            if (!Directory.Exists(logPath))
            {
                return new BaseCommunications.Commands.ResultProviderCommand((byte[])null, "Directory " + logPath + " is not fond");
            }

            string[] files = Directory.GetFiles(logPath, "*.log");

            if (!files.Any())
            {
                return new BaseCommunications.Commands.ResultProviderCommand((byte[])null, "Directory " + logPath + " is empty");
            }

            string zip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs.zip");

            string sentLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SentLogs");

            // Leftovers are removed first because File.Copy without overwrite and
            // ZipFile.CreateFromDirectory throw when their target already exists.
            lock (logsLock)
            {
                // Отчистка от предыдущих данных
                if (File.Exists(zip))
                    File.Delete(zip);
                if (Directory.Exists(sentLog))
                    Directory.Delete(sentLog, true);

                Directory.CreateDirectory(sentLog);

                foreach (string log in files)
                    File.Copy(log, Path.Combine(sentLog, Path.GetFileName(log)));

                ZipFile.CreateFromDirectory(sentLog, zip);
                Directory.Delete(sentLog, true);

                // The bytes are read into memory before the zip is deleted, so nothing is left on
                // disk.
                var res = File.ReadAllBytes(zip);
                File.Delete(zip);

                return new BaseCommunications.Commands.ResultProviderCommand(res, (string)null);
            }
        }
        #endregion

        #region Testing

        /// <summary>
        /// Times travel as UTC file-time values. ForwardTime is taken on arrival and WorkingTime
        /// after sleeping workingDelay milliseconds. All four are written to a file named after
        /// testId.
        /// </summary>
        public ResultWrapper<TestingTimes> TestTransportTimes(string testId, long startTime, long requestTime, int workingDelay)
        {
            // Создаем ответ
            var res = new TestingTimes
            {
                TestId = testId,
                StartTime = startTime,
                RequestTime = requestTime,
                ForwardTime = DateTime.Now.ToFileTimeUtc(),
            };

            // Имитация работы
            Thread.Sleep(workingDelay);

            // Добавляем время окончания работы
            res.WorkingTime = DateTime.Now.ToFileTimeUtc();

            // Подготавливаем лог
            var log =
                $"Start Time = {DateTime.FromFileTimeUtc(startTime):HH:mm:ss.fff}{Environment.NewLine}"
                + $"Request Time = {DateTime.FromFileTimeUtc(requestTime):HH:mm:ss.fff}{Environment.NewLine}"
                + $"Forward Time = {DateTime.FromFileTimeUtc(res.ForwardTime):HH:mm:ss.fff}{Environment.NewLine}"
                + $"Working Time = {DateTime.FromFileTimeUtc(res.WorkingTime):HH:mm:ss.fff}";

            // Сохраняем лог
            var testingDir = Path.GetFullPath(TestingPath);
            // testId becomes part of a path, so the resolved file must stay inside the testing
            // folder. A value like "..\x" resolves above it and throws ArgumentException. The
            // trailing separator stops a sibling folder with the same leading name from passing.
            var testingFile = Path.GetFullPath(Path.Combine(testingDir, testId + ".txt"));
            var testingPrefix = testingDir.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? testingDir
                : testingDir + Path.DirectorySeparatorChar;
            if (!testingFile.StartsWith(testingPrefix, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid test id", nameof(testId));

            if (!Directory.Exists(TestingPath))
                Directory.CreateDirectory(TestingPath);
            File.WriteAllText(testingFile, log);

            // Отправляем ответ
            return new ResultWrapper<TestingTimes>
            {
                Result = res
            };
        }

        /// <summary>
        /// Convert.ToInt32 throws OverflowException above int.MaxValue, and PadRight throws on a
        /// negative size.
        /// </summary>
        public ResultWrapper<TestingData> TestDataTransfer(string testId, long dataSize)
        {
            // Создаем ответ
            var res = new TestingData
            {
                TestId = testId,
                Data = string.Empty.PadRight(Convert.ToInt32(dataSize), '?')
            };

            return new ResultWrapper<TestingData>
            {
                Result = res
            };
        }
        #endregion
    }
}
