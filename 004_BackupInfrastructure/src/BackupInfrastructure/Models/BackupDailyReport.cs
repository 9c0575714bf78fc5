/*
 * A per-database record of the last backup and the last skipped-backup notice, stored as an array
 * in the daily-report XML file through CommonConfiguration's serializer helpers.
 */
using System;
using BackupInfrastructure;

namespace BackupInfrastructure.Models
{
    public class BackupDailyReport
    {
        public string InstanceName { get; set; }
        public string DbName { get; set; }
        public DateTime? LastBackupDate { get; set; }
        public DateTime? LastSkippedBackupNotificationDate { get; set; }
        public bool WeeklyMode { get; set; }
        public string BackupPathName { get; set; }

	    /// <summary>
	    /// Replaces the whole file with the given array and returns any failure instead of
	    /// throwing.
	    /// </summary>
	    public static Exception SaveReports(BackupDailyReport[] reports)
        {
            return CommonConfiguration.SaveObjectToXmlFile(reports, CommonConfiguration.DailyReportConfigFilename);
        }

		/// <summary>
		/// New version Load <see cref="BackupDailyReport"/>s returns Array.Empty&lt;BackupDailyReport&gt;() if error
		/// </summary>
		public static BackupDailyReport[] LoadReports()
		{
			try
			{
				// A null result and any exception, such as a missing file or bad XML, both give an
				// empty array, so callers need no null check.
				return CommonConfiguration.LoadObjectFromXmlFile<BackupDailyReport[]>(CommonConfiguration.DailyReportConfigFilename) ?? Array.Empty<BackupDailyReport>();
			}
			catch
			{
				return Array.Empty<BackupDailyReport>();
			}
		}
    }
}
