/*
 * Maps one log entry: the module, user, record and record id an event concerns, its category,
 * event name and description, and a non-nullable time.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eGeneralLog
    {
        public int Id { get; set; }
        public string Module { get; set; }
        public string UserName { get; set; }
        public string Record { get; set; }
        public string RecordId { get; set; }
        public string Category { get; set; }
        public string EventName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Stored in the EventDate column.
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}
