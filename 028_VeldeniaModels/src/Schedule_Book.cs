/*
 * Maps one booked appointment. It records the client, case, resource and activity it belongs to,
 * its nullable date, start and end times, a numeric status, and flags for transport, translation,
 * notice and online booking. Activity, Resource and Client are virtual navigations so Entity
 * Framework can lazy-load them.
 */
using System;

namespace Veldenia.Models
{
    public class Schedule_Book
    {
        public int book_id { get; set; }
        public double? client_id { get; set; }
        public string CaseID { get; set; }
        public string resource_id { get; set; }
        public string res_type { get; set; }
        public DateTime? app_date { get; set; }
        public DateTime? app_start_time { get; set; }
        public DateTime? app_end_time { get; set; }
        /// <summary>
        /// A null status compares unequal to every enum value. The value 2 means cancelled for both
        /// BookStatus.CancelledR and Enums.AptStatus.Canceled.
        /// </summary>
        public int? status { get; set; }
        public string activity_id { get; set; }
        public string app_color { get; set; }
        public string app_note { get; set; }
        public short? TransportReq { get; set; }
        public byte? TranslationReq { get; set; }
        public bool? notify_user { get; set; }
        public bool? isOnlineBooking { get; set; }
        public DateTime? modify_date { get; set; }
        public string UserName { get; set; }
        public string ComputerName { get; set; }

        public virtual Activity Activity { get; set; }
        public virtual Resource Resource { get; set; }
        public virtual Client Client { get; set; }

        /// <summary>
        /// status values the online booking tests by name (2 is a cancelled booking, as Enums.AptStatus.Canceled).
        /// </summary>
        public enum BookStatus
        {
            CancelledR = 2
        }
    }
}
