/*
 * Converts a legacy backup schedule XML file into the current schedule and notification
 * configuration files. Run reads the old file into a typed DataSet. It builds BackupSchedule
 * entries from the "Schedule" rows and a BackupNotification from the first "NotificationSettings"
 * row, and it writes each target only when that target file does not exist yet. Failures go into
 * the caller's error list and the log callback, and Run returns false if any read or save fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using BackupInfrastructure;
using BackupInfrastructure.Models;
using ElteBex.Api.Utils;
using static ElteBex.Api.Visual.Delegates;
using Path = System.IO.Path;
using ElteBex.Api;

namespace ElteBex.SettingsConverter
{
	public static class ConvertRunner
	{
		#region inner

		private static readonly string OldScheduleConfigFilename = Path.Combine(Constants.UniversalCprPath, "BackupSchedule.xml");
		private static List<string> _errors;
		private static Add2Log _cbAdd2Log;

		#endregion

		public static bool Run(List<string> errors, UpdateStepInfo cbStepInfo, Add2Log cbAdd2Log)
		{
			// no need to copy the schedule settings 
			if (!File.Exists(OldScheduleConfigFilename) || File.Exists(CommonConfiguration.ScheduleConfigFilename) && File.Exists(CommonConfiguration.NotificationConfigFilename))
			{
				// This runs when the old file is missing, or when both new files already exist,
				// because && binds tighter than ||. The old file is then deleted and the
				// conversion counts as a success.
				FileServices.DeleteFile(OldScheduleConfigFilename, "");
				return true;
			}

			// These static fields are set only after the early exit, so every later error report
			// goes to this call's list and logger.
			_cbAdd2Log = cbAdd2Log;
			_errors = errors;
			cbStepInfo?.Invoke("Converting scheduler settings", 0);
			var schedulerConfigurationDs = new BackupScheduleDs();
			var readerScheduler = new XmlTextReader(new FileStream(OldScheduleConfigFilename, FileMode.Open, FileAccess.Read));
			try
			{
				schedulerConfigurationDs.ReadXml(readerScheduler);
			}
			catch (Exception e)
			{
				// If the read fails, nothing is converted and the old file is left in place.
				_errors.Add(UpdateUtils.InnerMessage(e));
				_cbAdd2Log?.Invoke("Failed on converting scheduler settings: " + UpdateUtils.InnerMessage(e), true);
				return false;
			}
			finally
			{
				readerScheduler.Close();
			}

			var result = true;
			// Convert scheduler settings
			if (!File.Exists(CommonConfiguration.ScheduleConfigFilename))
			{
				var scheduleTable = schedulerConfigurationDs.Tables["Schedule"];
				var schedules = new List<BackupSchedule>();
				foreach (DataRow row in scheduleTable.Rows)
				{
					// SqlOnly is true only when the column holds the exact string "1".
					var backup = new BackupSchedule
					{
						InstanceName = GetInstanceName(row["ServerName"] as string),
						DbName = row["DbName"] as string,
						DestinationFolder = row["DestinationFolder"] as string,
						IsEnabled = (bool)row["IsEnabled"],
						Monday = (DateTime)row["Monday"],
						IsMondayEnabled = IsDayEnable((DateTime)row["Monday"]),
						Tuesday = (DateTime)row["Tuesday"],
						IsTuesdayEnabled = IsDayEnable((DateTime)row["Tuesday"]),
						Wednesday = (DateTime)row["Wednesday"],
						IsWednesdayEnabled = IsDayEnable((DateTime)row["Wednesday"]),
						Thursday = (DateTime)row["Thursday"],
						IsThursdayEnabled = IsDayEnable((DateTime)row["Thursday"]),
						Friday = (DateTime)row["Friday"],
						IsFridayEnabled = IsDayEnable((DateTime)row["Friday"]),
						Saturday = (DateTime)row["Saturday"],
						IsSaturdayEnabled = IsDayEnable((DateTime)row["Saturday"]),
						Sunday = (DateTime)row["Sunday"],
						IsSundayEnabled = IsDayEnable((DateTime)row["Sunday"]),
						SqlOnly = row["SqlOnly"] as string == "1"
					};
					// Rows without an instance name are dropped, which includes a server name that
					// has no backslash. Rows without a database name are dropped as well.
					if (!string.IsNullOrEmpty(backup.InstanceName) && !string.IsNullOrEmpty(backup.DbName))
						schedules.Add(backup);
				}

				// SaveSchedules reports failure by returning an exception rather than throwing
				// one. It still receives an empty array when every row was dropped.
				var exc = BackupSchedule.SaveSchedules(schedules.ToArray());
				if (exc != null)
				{
					_errors.Add(exc.Message);
					_cbAdd2Log?.Invoke(exc.Message, true);
					result = false;
				}
			}

			// Convert notification settings
			if (!File.Exists(CommonConfiguration.NotificationConfigFilename))
			{
				var notificationTable = schedulerConfigurationDs.Tables["NotificationSettings"];
				// If the table has no rows, no notification file is written. Only the first row is
				// ever used.
				if (notificationTable.Rows?.Count > 0)
				{
					var row = notificationTable.Rows[0];
					var exc = BackupNotification.SaveNotification(new BackupNotification
					{
						FromName = row["FromName"] as string,
						ToEmail = row["ToEmail"] as string,
						OnFails = (bool)row["OnFails"],
						OnWasNotDone = (bool)row["OnWasNotDone"],
						OnComplete = (bool)row["OnComplete"]
					});
					if (exc != null)
					{
						_errors.Add(UpdateUtils.InnerMessage(exc));
						_cbAdd2Log?.Invoke(UpdateUtils.InnerMessage(exc), true);
						result = false;
					}
				}
			}

			return result;
		}

		private static string GetInstanceName(string serverName)
		{
			if (string.IsNullOrEmpty(serverName))
				return null;
			// Takes the part after the first backslash, so "HOST\SQLEXPRESS" gives
			// "SQLEXPRESS" and a bare "HOST" gives null.
			var names = serverName.Split('\\');
			// With more than one backslash, only the second segment is kept, so "A\B\C" gives "B".
			return names.Length > 1 ? names[1] : null;
		}

		private static bool IsDayEnable(DateTime date)
		{
			// A date of 1900-01-01 at any time of day marks the day as disabled. For example,
			// 1900-01-01 02:00 counts as disabled, while 2000-01-01 02:00 counts as enabled.
			return date.Date != new DateTime(1900, 1, 1);
		}
	}
}
