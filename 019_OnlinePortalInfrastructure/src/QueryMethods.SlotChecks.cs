/*
 * Looks up booked calendar events and free time slots for calendars. GetCalendarEvents matches
 * clients by a search term in memory, then loads their schedule entries for the given resources
 * from DateEventCheck onward, sorted by start. CheckNotBusy4Slot widens one slot to the whole
 * business day and asks GetAvailableProviderSlotsByProvider for slots of the same length. Both
 * slot builders open their own context, read MinTimeInterval from the first Business_Center row
 * and leave slot computation to AvailableProviderSlots. A missing calendar throws in one builder
 * but returns a 404 wrapper in the other.
 */
using System;
using System.Data.Entity;
using System.Linq;
using OnlinePortalInfrastructure.Models;
using Veldenia.Models;

namespace OnlinePortalInfrastructure
{
    public partial class QueryMethods
    {
        private static Event[] GetCalendarEvents(UniversalCPR dbContext, int[] resourceIds, string searchParam)
        {
            // A null search becomes empty, and any term shorter than three characters matches
            // every non-deleted client.
            var search = searchParam?.ToLower() ?? string.Empty;
            // ToArray loads all clients before filtering, so ToLower and Contains run in memory
            // rather than being translated to SQL; a client matches if any of email, first name,
            // last name or mobile phone contains the term.
            var clientIds = dbContext.Clients.ToArray()
                .Where(c => c.is_deleted == 0 && (search.Length < 3|| (!string.IsNullOrEmpty(c.Email)&&c.Email.ToLower().Contains(search))|| c.first_name.ToLower().Contains(search)|| c.last_name.ToLower().Contains(search)|| (c.MobilePhone ?? "").ToLower().Contains(search)))
                .Select(c => (int)c.client_id).ToArray();

            // Returning early when no client matches skips the schedule query entirely.
            if (!clientIds.Any()) return new Event[] { };

            var bc = dbContext.Business_Center.First();

            // Only the part before ToArray runs as a database query; FillEvent then runs in
            // memory, and entries it maps to null are dropped before sorting by dtStart.
            return dbContext.Schedule_Book
                .Where(s =>
                    resourceIds.Any(r => r == s.Resource.Id) &&
                    s.Client != null &&
                    clientIds.Any(id => id == s.client_id) &&
                    s.app_date >= (Nullable<DateTime>)DateEventCheck).ToArray()
                .Select(s => FillEvent(s, bc.MinTimeInterval)).Where(v => v != null).OrderBy(v=> v.dtStart).ToArray();
        }
        /// <summary>
        /// A slot counts as free only if it reappears among the slots computed for the whole
        /// business day of the given date. eventId leaves that event out, so an event being moved
        /// does not block its own slot.
        /// </summary>
        private bool CheckNotBusy4Slot(
            UniversalCPR dbContext,
            int calendarId,
            DateTime date,
            TimeSlot slot,
            int eventId,
            bool isProvider)
        {
            var businessCenter = dbContext.Business_Center.First();
            // The StartTime and EndTime strings become offsets added to date, so "08:00" on a
            // midnight date gives 08:00 that day; a date that carries a time of day shifts the
            // window.
            var minTimeTo = TimeSpan.Parse(businessCenter.StartTime);
            var maxTimeTo = TimeSpan.Parse(businessCenter.EndTime);
            var dtFrom = date.Add(minTimeTo);
            var dtTo = date.Add(maxTimeTo);
            var lFrom = UnixConvert.ToUnixDateTime(dtFrom);
            var lTo = UnixConvert.ToUnixDateTime(dtTo);
            // Fractional minutes are truncated, so a slot from 10:00 to 10:45 asks for 45-minute
            // slots.
            var lDuration = (long) slot.dtEnd.Subtract(slot.dtStart).TotalMinutes;

            // searchMode is true here, and eventId is passed as the event to leave out.
            var slots =
                GetAvailableProviderSlotsByProvider(
                    lFrom, lTo, lDuration, calendarId, isProvider, true, eventId);
            return slots.TimeSlots.Any(s=> s.Equels(slot));
        }
        private AvailableSlotByProvider GetAvailableProviderSlotsByProvider(
            long lFrom, long lTo, long lDuration, int calendarId, bool isProvider, bool searchMode, int? excludeEventId = null)
        {
            // Opens a fresh context from _serverName and _dbName instead of taking one from the
            // caller.
            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var businessCenter = dbContext.Business_Center.First();
                var minDuration = businessCenter.MinTimeInterval;
                var cInfo = Calendar(dbContext, calendarId, minDuration);
                // A missing calendar is reported by throwing, unlike the 404 wrapper in the
                // activity variant.
                if (cInfo == null) throw new Exception($"Calendar with Id={calendarId} is not found.");

                var providerSlotInfo = new AvailableSlotByProvider()
                {
                    Calendar = new ProviderInfoWithActivities()
                    {
                        CalendarId = calendarId,
                        CalendarName = cInfo.CalendarName,
                        MinDuration = minDuration,
                        Activities = GetActivities(calendarId).Result
                    },
                    TimeSlots = AvailableProviderSlots(dbContext, lFrom, lTo, lDuration, calendarId, isProvider, searchMode, excludeEventId)
                };

                return providerSlotInfo;
            }
        }
        private ResultWrapper<AvailableSlotByProviderActivity> GetAvailableProviderSlotsByProviderActivityCmn(long lFrom, long lTo,
            int calendarId, int activityId, long lDuration, bool isProvider)
        {
            using (var dbContext = UniversalCPR.Open(_serverName, _dbName))
            {
                var businessCenter = dbContext.Business_Center.First();
                var minDuration = businessCenter.MinTimeInterval;
                var cInfo = Calendar(dbContext, calendarId, minDuration);
                if (cInfo == null)
                    return new ResultWrapper<AvailableSlotByProviderActivity>()
                    {
                        Message = $"Calendar with Id={calendarId} is not found.",
                        ResponseCode = 404
                    };
                // An unknown activity id gives a 404 wrapper, just like an unknown calendar.
                var activity = dbContext.Activities.FirstOrDefault(a => a.Id == activityId);
                if(activity==null)
                    return new ResultWrapper<AvailableSlotByProviderActivity>()
                    {
                        Message = $"Activity with Id={activityId} is not found.",
                        ResponseCode = 404
                    };
                var slotByProviderActivity = new AvailableSlotByProviderActivity()
                {
                    Activity = ParseActivityInfo(activity, minDuration),
                    Calendar = new ProviderInfo
                    {
                        CalendarId = calendarId,
                        CalendarName = cInfo.CalendarName,
                        MinDuration = minDuration
                    },
                    TimeSlots = AvailableProviderSlots(dbContext, lFrom, lTo, 
                        lDuration>0 ? lDuration : UnixConvert.ToMinuteTimeSpan(activity.Duration), calendarId, isProvider, false, null)
                };

                return new ResultWrapper<AvailableSlotByProviderActivity>() { Result = slotByProviderActivity };
            }
        }
    }
}
