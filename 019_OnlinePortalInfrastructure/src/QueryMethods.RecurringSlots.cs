/*
 * Works out provider availability for online booking. AvailableProviderSlotsRecurring loads a
 * calendar's shifts, the calendar's reservations and the patient's own bookings over the span of
 * the requested day slots. It walks each shift in steps of the center's MinTimeInterval to build
 * free slots, then labels every requested slot. FindStartAvailableWeekProviderSlotsByActivity
 * finds resources offering an activity with a shift in the next 180 days and returns the earliest
 * date that FindStartAvailableWeekProviderSlotsByProviderActivity reports for any of them. Both
 * methods take their step size from the first Business_Center row.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Veldenia.Models;
using NodaTime;
using OnlinePortalInfrastructure.Models;

namespace OnlinePortalInfrastructure
{
    public partial class QueryMethods
    {
        /// <summary>
        /// Sets AvailableSlots and Availability on each entry of requiredSlots in place, then
        /// returns them as a new array. requiredSlots must not be empty, because Min and Max throw
        /// on an empty sequence.
        /// </summary>
        private static DayTimeSlot[] AvailableProviderSlotsRecurring(UniversalCPR dbContext, DayTimeSlot[] requiredSlots,
           TimeSpan duration, int calendarId, int patientId, bool isProvider)
        {
            // The start is cut to midnight so shifts dated on the first requested day match the
            // sch_date filter, while the end keeps its time of day.
            DateTime dtStart = requiredSlots.Min(s => s.dtStart).Date;
            DateTime dtEnd = requiredSlots.Max(s => s.dtEnd);
            var center = dbContext.Business_Center.First();
            var minTimeInterval = center.MinTimeInterval;
            var schedule = dbContext.Resource_Schedule
                .Where(rs => rs.Resource.Id == calendarId && rs.shift_start_time != null && rs.shift_end_time != null && rs.sch_date != null && rs.sch_date >= dtStart && rs.sch_date <= dtEnd)
                .ToArray();
            var resource = dbContext.Resources.First(r => r.Id == calendarId);
            // A provider uses the larger of max_occupancy (default 1) and OB, and other callers
            // use OB. A candidate is rejected once overlapping reservations reach this number, so
            // with capacity 2 two overlapping bookings block it.
            int capacity = (isProvider ? Math.Max(resource.max_occupancy ?? 1, resource.OB) : resource.OB);
            // Rows are materialised with ToList before the date and time columns are combined into
            // TimeSlot values in memory.
            var allReservations = dbContext.Schedule_Book
                .Where(sb => sb.resource_id == resource.resource_id && sb.app_date != null && sb.app_start_time != null && sb.app_end_time != null && sb.app_date >= dtStart && sb.status != (int)Schedule_Book.BookStatus.CancelledR)
                .ToList()
                .Select(s => new TimeSlot(s.app_date.Value.Add(s.app_start_time.Value.TimeOfDay), s.app_date.Value.Add(s.app_end_time.Value.TimeOfDay)))
                .Where(s => s.dtStart >= dtStart)
                .ToArray();

            // For each patient prefetch all reservations. This is needed to prevent double bookings for the same patient.
            TimeSlot[] patientReservations = dbContext.Schedule_Book
                .Where(s => s.client_id == patientId && s.app_date != null && s.app_start_time != null && s.app_end_time != null && s.app_date >= dtStart && s.status != (int)Schedule_Book.BookStatus.CancelledR)
                .ToList()
                .Select(s => new TimeSlot(s.app_date.Value.Add(s.app_start_time.Value.TimeOfDay), s.app_date.Value.Add(s.app_end_time.Value.TimeOfDay)))
                .ToArray();

            // Create slots for each day
            foreach (var requiredSlot in requiredSlots)
            {
                DateTime day = requiredSlot.dtStart.Date;
                var availableSlots = new List<TimeSlot>();
                var daySchedule = schedule.Where(s => s.sch_date == day).ToArray();
                foreach (var dayScheduleItem in daySchedule)
                {
                    // Shift bounds are built by adding the time of day of the shift columns to
                    // sch_date.
                    DateTime t0 = ((DateTime)dayScheduleItem.sch_date).Add(((DateTime)dayScheduleItem.shift_start_time).TimeOfDay);
                    DateTime t2 = ((DateTime)dayScheduleItem.sch_date).Add(((DateTime)dayScheduleItem.shift_end_time).TimeOfDay);
                    // A break counts only when both ends are set and its end is later than its
                    // start; otherwise no time is blocked.
                    TimeSlot blockedSlot = (
                            dayScheduleItem.break_end_time != null
                            && dayScheduleItem.break_start_time != null
                            && (DateTime)dayScheduleItem.break_end_time > (DateTime)dayScheduleItem.break_start_time
                            ? new TimeSlot
                            {
                                dtStart = ((DateTime)dayScheduleItem.sch_date).Add(((DateTime)dayScheduleItem.break_start_time).TimeOfDay),
                                dtEnd = ((DateTime)dayScheduleItem.sch_date).Add(((DateTime)dayScheduleItem.break_end_time).TimeOfDay)
                            }
                            : null
                        );

                    DateTime t1 = t0;
                    // A candidate must end by the shift end. For a 9:00–12:00 shift with a
                    // one-hour duration, the last start tried is 11:00.
                    while (t1 <= t2.Add(-duration))
                    {
                        // The candidate includes BufferTimeAfter, so the buffer after the
                        // appointment must also be clear of the break and of bookings.
                        TimeSlot slot = new TimeSlot
                        {
                            dtStart = t1,
                            dtEnd = t1.Add(duration).Add(resource.BufferTimeAfter)
                        };

                        // No available slot if intersects the break
                        if (blockedSlot != null && blockedSlot.Intersects(slot)) slot = null;

                        // No available slot if intersects with any existing reservation
                        if (slot != null && allReservations.Count(b => b.Intersects(slot)) >= capacity) slot = null;

                        if (slot != null)
                        {
                            // The buffer is removed again, so the stored slot covers only the
                            // appointment duration.
                            slot.dtEnd = slot.dtEnd.Add(-resource.BufferTimeAfter);
                            availableSlots.Add(slot);
                            // With TimeUtilization the next start follows the slot end plus the
                            // buffer; otherwise it is the current start plus the interval plus the
                            // buffer. For a 9:00 start, 30 minutes, a 10-minute buffer and a
                            // 15-minute interval, the next start is 9:40 or 9:25.
                            t1 = (resource.TimeUtilization ? slot.dtEnd : t1.Add(minTimeInterval)).Add(resource.BufferTimeAfter);
                        }
                        else
                        {
                            t1 = t1.Add(minTimeInterval);
                        }
                    }
                }
                
                // Free slots from all shifts of the day are gathered into one array.
                requiredSlot.AvailableSlots = availableSlots.ToArray();

                // Any overlap with a free slot is enough; full containment is not checked. If the
                // patient already has an overlapping booking, the slot becomes Conflict instead.
                if (availableSlots.Any(s => s.Intersects(requiredSlot)))
                {
                    requiredSlot.Availability = (patientReservations.Any(sh => sh.Intersects(requiredSlot)) ? "Conflict" : "Available");
                }
                else
                {
                    requiredSlot.Availability = "Unavailable";
                }
            }

            return requiredSlots.ToArray();
        }

        

        /// <summary>
        /// Returns null when no matching resource yields a date.
        /// </summary>
        private static DateTime? FindStartAvailableWeekProviderSlotsByActivity(UniversalCPR dbContext, int activityId, bool isProvider)
        {
            DateTime now = DateTime.Now;
            DateTime from = now;
            var center = dbContext.Business_Center.First();
            var minTimeInterval = center.MinTimeInterval;
            // Rounds the current time down to a multiple of the interval by integer division of
            // seconds, then moves it up one step if it is earlier than now. For 10:07 with 15
            // minutes, this gives 10:00 and then 10:15.
            var minsRounded = (int)from.TimeOfDay.TotalSeconds / (int)minTimeInterval.TotalSeconds;
            from = from.Date.AddSeconds(minsRounded * minTimeInterval.TotalSeconds);
            if (from < now)
            {
                from = from.AddSeconds(minTimeInterval.TotalSeconds);
            }
            DateTime to = from.AddDays(30 * 6);

            var allRange = new TimeSlot { dtStart = from, dtEnd = to };
            var dtStart = from.Date;
            var dtEnd = allRange.dtEnd;
            var resourceIds = dbContext.Resource_Schedule
                .Where(rs => rs.Resource.status == (int)Resource.ResourceStatus.Active && rs.Resource.AllowToOnline == (int)Resource.AllowToOnlineType.Show && rs.shift_start_time != null && rs.shift_end_time != null && rs.sch_date != null && rs.sch_date >= dtStart && rs.sch_date <= dtEnd && rs.Resource.Resource_Activity_Relation.Any(ra => ra.Activity != null && ra.Activity.Id == activityId))
                .ToList()
                .Where(rs =>
                {
                    // Providers, and resources without a positive AllowOnlineBooking, use the
                    // whole window. Otherwise the start comes from CorrectFrom with that setting.
                    TimeSlot availableSlot = allRange;
                    if (!isProvider)
                    {
                        if (rs.Resource.AllowOnlineBooking > 0)
                        {
                            DateTime r = CorrectFrom(from, rs.Resource.AllowOnlineBooking.Value);
                            availableSlot = new TimeSlot { dtStart = r, dtEnd = from.AddDays(30 * 6) };
                        }
                    }
                    // A resource is kept when any of its shifts overlaps its window. Distinct
                    // removes the repeats caused by several shifts.
                    var slot = new TimeSlot(rs.sch_date.Value.Add(rs.shift_start_time.Value.TimeOfDay), rs.sch_date.Value.Add(rs.shift_end_time.Value.TimeOfDay));
                    return slot.Intersects(availableSlot);
                })
                .Select(rs => rs.Resource.Id)
                .Distinct()
                .ToArray();

            // Resource ids are already distinct, so Add does not meet a duplicate key.
            var availableSlots = new Dictionary<int, DateTime>();
            foreach (var resId in resourceIds)
            {
                var availableSlot = FindStartAvailableWeekProviderSlotsByProviderActivity(dbContext, resId, activityId, isProvider);

                if (availableSlot != null)
                {
                    availableSlots.Add(resId, availableSlot.Value);
                }
            }

            if (!availableSlots.Any()) return null;
            // Takes the earliest date found across all resources.
            return availableSlots.Select(r => r.Value).OrderBy(date => date).First();

        }
        
    }
}
