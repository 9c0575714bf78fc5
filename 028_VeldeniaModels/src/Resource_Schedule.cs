/*
 * Holds one resource's schedule entry: a date, shift and break times, a 24-hour flag, an optional
 * shift length and a working flag.
 */
using System;

namespace Veldenia.Models
{
	public class Resource_Schedule
	{
		public double resource_sch_id { get; set; }
		public DateTime? sch_date { get; set; }
		public DateTime? shift_start_time { get; set; }
		public DateTime? shift_end_time { get; set; }
		public string break_name { get; set; }
		public DateTime? break_start_time { get; set; }
		public DateTime? break_end_time { get; set; }
		public string resource_id { get; set; }
		public string assigned_res_id { get; set; }
		public bool Is24Hours { get; set; }
		/// <summary>
		/// This value is stored on its own; nothing here computes it from the start and end times.
		/// </summary>
		public double? shift_length { get; set; }
		public bool scheduled_to_work { get; set; }
		public virtual Resource Resource { get; set; }
	}
}
