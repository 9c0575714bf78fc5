/*
 * Checks the free appointment start times that the context's GetAvailiableTimes returns. It covers
 * how they depend on the provider's shift, the activity's duration, the provider's maximum
 * occupancy and which bookings count against it. FreeTimes replaces four of the context's sets
 * with InMemorySet instances over fixed rows, so the method's LINQ runs over lists, and each test
 * compares the returned strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Xunit;

namespace Veldenia.Models.Tests
{
    /// <summary>
    /// A set over a list, so the context's own methods can be fed without a database.
    /// </summary>
    public class InMemorySet<T> : DbSet<T>, IQueryable, IEnumerable<T> where T : class
    {
        /// <summary>
        /// The explicit interface members below hand out this LINQ-to-Objects queryable, so any
        /// query composed on the set runs over the items given to the constructor.
        /// </summary>
        private readonly IQueryable<T> _items;

        public InMemorySet(params T[] items)
        {
            _items = items.AsQueryable();
        }

        Type IQueryable.ElementType => _items.ElementType;
        Expression IQueryable.Expression => _items.Expression;
        IQueryProvider IQueryable.Provider => _items.Provider;
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public class AvailabilityTests
    {
        private static readonly DateTime Day = new DateTime(2026, 12, 14);

        private static Schedule_Book Booking(string from, string to, int status) => new Schedule_Book
        {
            resource_id = "P1", app_date = Day, status = status,
            app_start_time = Day + TimeSpan.Parse(from), app_end_time = Day + TimeSpan.Parse(to)
        };

        /// <summary>
        /// The shift runs 09:00 to 11:00 and the break falls after it, so with the default
        /// 30-minute duration the last start is 10:30, which ends at 11:00.
        /// </summary>
        private static List<string> FreeTimes(int maxOccupancy, string duration = "00:30")
        {
            using (var db = UniversalCPR.Open("127.0.0.1", "UniversalCPR"))
            {
                db.Resource_Schedule = new InMemorySet<Resource_Schedule>(new Resource_Schedule
                {
                    resource_id = "P1", sch_date = Day,
                    shift_start_time = Day.AddHours(9), shift_end_time = Day.AddHours(11),
                    break_start_time = Day.AddHours(12), break_end_time = Day.AddHours(12.5)
                });
                db.Activities = new InMemorySet<Activity>(new Activity { activity_id = "A1", activity_duration = duration });
                db.Resources = new InMemorySet<Resource>(new Resource { resource_id = "P1", max_occupancy = maxOccupancy });
                // Status 1 and 5 take up the provider; status 2 does not.
                db.Schedule_Book = new InMemorySet<Schedule_Book>(
                    Booking("09:30", "10:00", 1), Booking("09:30", "10:00", 5), Booking("10:30", "11:00", 2));
                return db.GetAvailiableTimes("P1", Day, "A1");
            }
        }

        [Fact]
        public void FreeSlotsStepByQuarterHoursAndSkipBookingsUpToTheOccupancy()
        {
            // 30-minute slots from 09:00 that end by 11:00; those overlapping 09:30-10:00 are taken.
            Assert.Equal(new[] { "09:00", "10:00", "10:15", "10:30" }, FreeTimes(1));
            Assert.Equal(new[] { "09:00", "10:00", "10:15", "10:30" }, FreeTimes(2));
            // Occupancy 3 lets the 09:15, 09:30 and 09:45 starts back in. At 1 or 2 they stay out
            // because the status 1 and status 5 bookings both count against the provider.
            Assert.Equal(new[] { "09:00", "09:15", "09:30", "09:45", "10:00", "10:15", "10:30" }, FreeTimes(3));
        }

        /// <summary>
        /// Hour-long starts run from 09:00 to 10:00. Only 10:00-11:00 misses 09:30-10:00, and it
        /// stays free even though the status 2 booking lies inside it.
        /// </summary>
        [Fact]
        public void AnHourLongSlotIsTakenByAShorterBookingInsideIt()
        {
            // 09:15-10:15 encloses the booking 09:30-10:00.
            Assert.Equal(new[] { "10:00" }, FreeTimes(1, "01:00"));
        }
    }
}
