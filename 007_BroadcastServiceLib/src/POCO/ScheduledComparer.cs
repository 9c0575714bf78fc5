using Veldenia.Models;
using System;
using System.Collections.Generic;

namespace BroadcastServiceLib.POCO
{
    /// <summary>
    /// Orders broadcasts by schedule start, nulls first.
    /// </summary>
    public class ScheduledComparer : Comparer<EM_Broadcast>
    {
        public override int Compare(EM_Broadcast firstBroadcast, EM_Broadcast secondBroadcast)
        {
            if (firstBroadcast == null)
            {
                return (secondBroadcast == null) ? 0 : -1;
            }
            if (secondBroadcast == null)
            {
                return 1;
            }
            // A missing schedule counts as now, and DateTime.Now is read once for both sides,
            // so two unscheduled broadcasts compare equal.
            var now = DateTime.Now;
            var firstSchedule = string.IsNullOrEmpty(firstBroadcast.Schedule)   ? now : Schedule.CreateFromText(firstBroadcast.Schedule).StartDateTime;
            var secondSchedule = string.IsNullOrEmpty(secondBroadcast.Schedule) ? now : Schedule.CreateFromText(secondBroadcast.Schedule).StartDateTime;
            return firstSchedule.CompareTo(secondSchedule);
        }
    }
}
