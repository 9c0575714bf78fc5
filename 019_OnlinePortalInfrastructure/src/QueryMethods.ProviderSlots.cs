/*
 * Computes the free booking slots of one resource between two Unix times. The start is clamped to
 * now, adjusted by CorrectFrom when the online-booking setting is positive, and rounded up to the
 * business center's minimum interval. The resource's shift schedules and its non-cancelled
 * bookings, each booking padded by the after-booking buffer, are then loaded. Each shift is walked
 * in steps, and a candidate is dropped if it overlaps the break or if its overlapping bookings
 * reach the occupancy limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using OnlinePortalInfrastructure.Models;
using Veldenia.Models;

namespace OnlinePortalInfrastructure
{
    public partial class QueryMethods
    {

        private static TimeSlot[] AvailableProviderSlots(UniversalCPR dbContext, long lFrom, long lTo, long lDuration, int calendarId, bool isProvider = false, bool searchMode = false, int? excludeEventId = null)
        {
            var result = new List<TimeSlot>();
            var dtFrom = lFrom.FromUnixDateTime();
            var dtTo = lTo.FromUnixDateTime();
            var duration = lDuration.FromMinute2TimeSpan();

            var resource = dbContext.Resources.First(r => r.Id == calendarId);

            // Providers get the larger of max_occupancy (1 when null) and OB, while everyone else
            // gets OB. For example, max_occupancy 3 and OB 2 give 3 for a provider and 2
            // otherwise.
            var maxResource = isProvider ? Math.Max(resource.max_occupancy ?? 1, resource.OB) : resource.OB;

            var bc = dbContext.Business_Center.First();
            var minInterval = bc.MinTimeInterval;

            if (dtFrom < DateTime.Now) dtFrom = DateTime.Now;

            if (!isProvider)
            {
                if ((resource.AllowOnlineBooking ?? 0) > 0)
                    dtFrom = CorrectFrom(dtFrom, resource.AllowOnlineBooking.Value);
            }
            // An empty array is returned once the adjusted start is no longer before the end.
            if (dtFrom >= dtTo) return result.ToArray();
            if (duration.TotalSeconds < minInterval.TotalSeconds) duration = minInterval;

            var tsFrom = dtFrom.TimeOfDay;

            // This rounds the start up to a multiple of minInterval from midnight. With a
            // 15-minute interval and 10:07, 36420 / 900 gives 40, so from is 10:00. That is
            // earlier than dtFrom, so it becomes 10:15.
            var iOffset = (int)tsFrom.TotalSeconds / (int)minInterval.TotalSeconds;
            var from = dtFrom.Date.AddSeconds(iOffset * minInterval.TotalSeconds);

            if (from < dtFrom)
            {
                from = from.AddSeconds(minInterval.TotalSeconds);
            }

            // CorrectFrom is applied again because rounding up may have moved the start.
            if (!isProvider)
            {
                if ((resource.AllowOnlineBooking ?? 0) > 0)
                    from = CorrectFrom(from, resource.AllowOnlineBooking.Value);
            }

            var allRange = new TimeSlot() { dtStart = from, dtEnd = dtTo };

            var dtStart = from.Date;
            // The schedule window spans whole days, from the start's date through the day after
            // dtTo's date.
            var dtEnd = dtTo.Date.AddDays(1);

            // Only the Is24Hours or positive shift_length test runs in memory, after ToList.
            var schedules = dbContext.Resource_Schedule
                .Where(rs => rs.Resource.Id == calendarId
                            && rs.sch_date != null
                            && (rs.sch_date >= dtStart
                                && rs.sch_date <= dtEnd)
                            && rs.shift_start_time != null
                            && rs.shift_end_time != null
                            && rs.Resource.Resource_Activity_Relation.Any(ra => ra.Activity != null && ra.Activity.active_activity == 1)).ToList()
                .Where(rs => rs.Is24Hours || rs.shift_length > 0).ToArray();
            // Bookings have no upper date bound here. Intersecting allRange then drops those
            // outside the range.
            var bookings = dbContext.Schedule_Book
                .Where(sb => sb.resource_id == resource.resource_id
                             && sb.app_date >= dtStart
                             && sb.status != (int)AppStatus.Cancelled
                             && sb.app_date != null
                             && sb.app_start_time != null
                             && sb.app_end_time != null
                             && (excludeEventId == null || sb.book_id != excludeEventId)).ToList()
                .Select(sb => new TimeSlot
                                 {
                                     dtStart = sb.app_date.Value.Add(sb.app_start_time.Value.TimeOfDay),
                                     dtEnd = sb.app_date.Value.Add(sb.app_end_time.Value.TimeOfDay).Add(resource.BufferTimeAfter),
                                 })
                .Where(ts => ts.Intersects(allRange))
                .ToArray();
            foreach (var sched in schedules)
            {
                var shiftStart = sched.sch_date.Value.Add(sched.shift_start_time.Value.TimeOfDay);
                var shiftEnd = sched.sch_date.Value.Add(sched.shift_end_time.Value.TimeOfDay);

                TimeSlot breakSlot = sched.break_end_time > sched.break_start_time ? new TimeSlot
                {
                    dtStart = sched.sch_date.Value.Add(sched.break_start_time.Value.TimeOfDay),
                    dtEnd = sched.sch_date.Value.Add(sched.break_end_time.Value.TimeOfDay)
                } : null;
                // The shift is clipped to the requested range before stepping.
                var startSlot = shiftStart > from ? shiftStart : from;
                var endSlot = shiftEnd > dtTo ? dtTo : shiftEnd;

                // The loop runs while a full duration still fits before endSlot. Each branch below
                // advances slotStart.
                for (var slotStart = startSlot; slotStart <= endSlot.Add(-duration); /* increment in cycle code */)
                {
                    var slot = new TimeSlot()
                    {
                        dtStart = slotStart,
                        dtEnd = slotStart.Add(duration).Add(resource.BufferTimeAfter)
                    };

                    if (breakSlot != null && breakSlot.Intersects(slot)) slot = null;

                    // The candidate still carries the buffer. It is therefore rejected when
                    // bookings touching it plus the buffer reach maxResource.
                    if (slot != null && bookings.Count(b => b.Intersects(slot)) >= maxResource) slot = null;

                    if (slot != null)
                    {
                        // The buffer is only used for overlap tests, so the returned slot ends at
                        // start plus duration.
                        slot.dtEnd = slot.dtEnd.Add(-resource.BufferTimeAfter);
                        result.Add(slot);

                        // With time utilization outside search mode, slots are packed back to
                        // back. For a 10:00 slot of 30 minutes with a 15-minute interval, the next
                        // start is 10:30 rather than 10:15.
                        if (!searchMode && resource.TimeUtilization)
                        {
                            slotStart = slot.dtEnd;
                        }
                        else
                        {
                            slotStart = slotStart.Add(minInterval);
                        }

                        // Outside search mode, the buffer is also skipped. With a 10-minute
                        // buffer, 10:30 becomes 10:40.
                        if (!searchMode)
                            slotStart = slotStart.Add(resource.BufferTimeAfter);
                    }
                    else
                    {
                        // A rejected candidate always advances by one minimum interval.
                        slotStart = slotStart.Add(minInterval);
                    }
                }


            }

            return result.ToArray();
        }

    }
}
