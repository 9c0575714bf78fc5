/*
 * Maps a table of dates, one DateTime value per row.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class CalendarTable
    {
        public DateTime Date { get; set; }
    }
}
