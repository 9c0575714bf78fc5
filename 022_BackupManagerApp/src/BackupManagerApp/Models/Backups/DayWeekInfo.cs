/*
 * Pairs a day of the week with a display name for it.
 */
using System;

namespace BackupManagerApp.Models.Backups
{
	public class DayWeekInfo
	{
		public DayOfWeek Day
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}
	}
}
