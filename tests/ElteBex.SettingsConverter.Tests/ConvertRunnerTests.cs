/*
 * Runs the backup-settings conversion against an old BackupSchedule.xml and checks the new
 * schedule and notification files it writes. Each test gets a fresh temporary directory as the
 * working directory, so the fixed paths resolve under it, and collects the runner's errors,
 * progress steps and log entries in lists for the asserts. Run is the only entry point: one call
 * writes the new files, and the old file is removed on a later call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackupInfrastructure;
using BackupInfrastructure.Models;
using ElteBex.Api;
using Xunit;

// The settings files are fixed Windows paths; off Windows they resolve under the working directory,
// so the tests run one at a time, each in its own temporary directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElteBex.SettingsConverter.Tests
{
    public sealed class ConvertRunnerTests : IDisposable
    {
        /// <summary>
        /// Two schedules: an enabled one with Monday and Friday set, and a disabled one with every
        /// day at 1900-01-01T00:00:00. A day dated 1900-01-01 counts as not scheduled whatever its
        /// time, as Tuesday shows.
        /// </summary>
        private const string OldSchedule = @"<?xml version=""1.0"" standalone=""yes""?>
<BackupScheduleDs>
  <Schedule>
    <ServerName>HOST\SQLEXPRESS</ServerName>
    <DbName>Clinic</DbName>
    <DestinationFolder>D:\Backups</DestinationFolder>
    <IsEnabled>true</IsEnabled>
    <Monday>2015-03-02T21:30:00</Monday>
    <Tuesday>1900-01-01T20:00:00</Tuesday>
    <Wednesday>1900-01-01T00:00:00</Wednesday>
    <Thursday>1900-01-01T00:00:00</Thursday>
    <Friday>2015-03-06T19:00:00</Friday>
    <Saturday>1900-01-01T00:00:00</Saturday>
    <Sunday>1900-01-01T00:00:00</Sunday>
    <SqlOnly>1</SqlOnly>
  </Schedule>
  <Schedule>
    <ServerName>HOST</ServerName>
    <DbName>Other</DbName>
    <DestinationFolder>D:\Backups</DestinationFolder>
    <IsEnabled>false</IsEnabled>
    <Monday>1900-01-01T00:00:00</Monday>
    <Tuesday>1900-01-01T00:00:00</Tuesday>
    <Wednesday>1900-01-01T00:00:00</Wednesday>
    <Thursday>1900-01-01T00:00:00</Thursday>
    <Friday>1900-01-01T00:00:00</Friday>
    <Saturday>1900-01-01T00:00:00</Saturday>
    <Sunday>1900-01-01T00:00:00</Sunday>
    <SqlOnly>0</SqlOnly>
  </Schedule>
  <NotificationSettings>
    <FromName>Clinic</FromName>
    <ToEmail>admin@clinic.test</ToEmail>
    <OnFails>true</OnFails>
    <OnWasNotDone>false</OnWasNotDone>
    <OnComplete>true</OnComplete>
  </NotificationSettings>
</BackupScheduleDs>";

        private readonly string _oldCurrent = Environment.CurrentDirectory;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "sc-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldFile = Path.Combine(Constants.UniversalCprPath, "BackupSchedule.xml");
        private readonly List<string> _errors = new List<string>();
        private readonly List<(string, bool)> _log = new List<(string, bool)>();
        private readonly List<string> _steps = new List<string>();

        public ConvertRunnerTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.CurrentDirectory = _dir;
            // The working directory is set first so that GetFullPath places both settings folders
            // under _dir.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_oldFile)));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(CommonConfiguration.ScheduleConfigFilename)));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldCurrent;
            try { Directory.Delete(_dir, true); } catch { }
        }

        /// <summary>
        /// The progress callback records only the step name, and the log callback records the
        /// message with its detail flag.
        /// </summary>
        private bool Run() => ConvertRunner.Run(_errors, (step, max) => _steps.Add(step), (message, detail) => _log.Add((message, detail)));

        [Fact]
        public void OldScheduleBecomesNewScheduleAndNotificationFiles()
        {
            File.WriteAllText(_oldFile, OldSchedule);

            Assert.True(Run());
            Assert.Empty(_errors);
            Assert.Equal(new[] { "Converting scheduler settings" }, _steps);

            // Only the enabled schedule comes through; HOST\SQLEXPRESS gives the instance name
            // after the backslash, and SqlOnly 1 becomes true.
            var schedule = BackupSchedule.LoadSchedules().Single();
            Assert.Equal(("SQLEXPRESS", "Clinic", @"D:\Backups", true, true), (schedule.InstanceName, schedule.DbName, schedule.DestinationFolder, schedule.IsEnabled, schedule.SqlOnly));
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().Where(schedule.EnabledOnDayOfWeek).ToArray());
            // The time comes from Monday's value, 2015-03-02T21:30:00, with the date part dropped.
            Assert.Equal(new TimeSpan(21, 30, 0), schedule.TimeSpanOnDayOfWeek(DayOfWeek.Monday));

            var notification = BackupNotification.LoadNotification();
            Assert.Equal(("Clinic", "admin@clinic.test", true, false, true), (notification.FromName, notification.ToEmail, notification.OnFails, notification.OnWasNotDone, notification.OnComplete));

            // the old file goes on the next run, once both new files exist
            Assert.True(File.Exists(_oldFile));
            Assert.True(Run());
            Assert.False(File.Exists(_oldFile));
        }

        [Fact]
        public void ExistingScheduleFileIsKeptWhileMissingNotificationsAreConverted()
        {
            File.WriteAllText(_oldFile, OldSchedule);
            // Saved before the run, this file must survive it unchanged while the notification
            // file is still produced from the old one.
            BackupSchedule.SaveSchedules(new[] { new BackupSchedule { InstanceName = "KEEP", DbName = "Kept" } });

            Assert.True(Run());
            Assert.Equal("KEEP", BackupSchedule.LoadSchedules().Single().InstanceName);
            Assert.Equal("admin@clinic.test", BackupNotification.LoadNotification().ToEmail);
        }

        [Fact]
        public void UnreadableOldFileIsReportedAndNothingIsWritten()
        {
            File.WriteAllText(_oldFile, "<BackupScheduleDs><Schedule>");

            Assert.False(Run());
            Assert.Single(_errors);
            // The single log entry has its flag set and carries the failure text.
            Assert.True(_log.Single().Item2);
            Assert.StartsWith("Failed on converting scheduler settings: ", _log.Single().Item1);
            // The failure leaves no partial schedule file and keeps the old file for a later try.
            Assert.False(File.Exists(CommonConfiguration.ScheduleConfigFilename));
            Assert.True(File.Exists(_oldFile));
        }
    }
}
