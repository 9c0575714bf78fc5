using System;
using System.Data;

namespace ElteBex.SettingsConverter
{
	/// <summary>
	/// The old Backup Manager's settings (BackupSchedule.xml, written by DataSet.WriteXml): a Schedule row
	/// per backed-up database and one NotificationSettings row.
	/// </summary>
	public class BackupScheduleDs : DataSet
	{
		public BackupScheduleDs()
		{
			DataSetName = nameof(BackupScheduleDs);

			var schedule = Tables.Add("Schedule");
			foreach (var name in new[] { "ServerName", "DbName", "DestinationFolder" })
				schedule.Columns.Add(name, typeof(string));
			schedule.Columns.Add("IsEnabled", typeof(bool));
			foreach (var day in new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" })
				schedule.Columns.Add(day, typeof(DateTime));
			schedule.Columns.Add("SqlOnly", typeof(string));

			var notification = Tables.Add("NotificationSettings");
			notification.Columns.Add("FromName", typeof(string));
			notification.Columns.Add("ToEmail", typeof(string));
			foreach (var name in new[] { "OnFails", "OnWasNotDone", "OnComplete" })
				notification.Columns.Add(name, typeof(bool));
		}
	}
}
