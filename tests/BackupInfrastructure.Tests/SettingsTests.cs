/*
 * Round-trips schedules, notification settings and daily reports through their Save and Load
 * methods, and checks the encryption helper and email validation. The file tests run inside a
 * TempDir so the settings files resolve into a fresh folder for each test.
 */
using System;
using System.IO;
using System.Linq;
using BackupInfrastructure.Models;
using Xunit;

namespace BackupInfrastructure.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SchedulesNotificationsAndReportsSurviveSaveAndLoad()
        {
            using (new TempDir())
            {
                var monday = new DateTime(2024, 1, 1, 21, 30, 0);
                // A null return from a Save method means no error.
                Assert.Null(BackupSchedule.SaveSchedules(new[]
                {
                    new BackupSchedule { InstanceName = "SQLEXPRESS", DbName = "Clinic", DestinationFolder = @"D:\Bk", IsEnabled = true, Monday = monday, IsMondayEnabled = true, SqlOnly = true }
                }));
                Assert.Null(BackupNotification.SaveNotification(new BackupNotification { ToEmail = "a@b.com", FromName = "Clinic", OnFails = true, OnComplete = true }));
                Assert.Null(BackupDailyReport.SaveReports(new[] { new BackupDailyReport { InstanceName = "SQLEXPRESS", DbName = "Clinic", LastBackupDate = monday } }));

                var schedule = BackupSchedule.LoadSchedules().Single();
                // Only the Monday time and flag were set, so Monday is enabled at 21:30 and
                // Tuesday is not.
                Assert.Equal(("SQLEXPRESS", "Clinic", @"D:\Bk", true, true), (schedule.InstanceName, schedule.DbName, schedule.DestinationFolder, schedule.IsEnabled, schedule.SqlOnly));
                Assert.True(schedule.EnabledOnDayOfWeek(DayOfWeek.Monday));
                Assert.False(schedule.EnabledOnDayOfWeek(DayOfWeek.Tuesday));
                Assert.Equal(monday.TimeOfDay, schedule.TimeSpanOnDayOfWeek(DayOfWeek.Monday));

                var notification = BackupNotification.LoadNotification();
                // OnWasNotDone was never set and loads back as false.
                Assert.Equal(("a@b.com", "Clinic", true, false, true), (notification.ToEmail, notification.FromName, notification.OnFails, notification.OnWasNotDone, notification.OnComplete));

                Assert.Equal(monday, BackupDailyReport.LoadReports().Single().LastBackupDate);
            }
        }

        [Fact]
        public void MissingFilesGiveEmptyReportsButFailScheduleLoading()
        {
            using (new TempDir())
            {
                Assert.Empty(BackupDailyReport.LoadReports());
                // A missing reports file loads as an empty list, but a missing schedules file
                // throws an IOException or a subtype.
                Assert.ThrowsAny<IOException>(() => BackupSchedule.LoadSchedules());
            }
        }

        [Fact]
        public void EncryptedSettingDecryptsBackAndPlainTextPassesThrough()
        {
            var encrypted = CommonConfiguration.Encrypt("sa-password");
            // Each byte is written as "0xHH" plus a separating space, 5 characters apiece less one
            // for the last, so 16 bytes give 79 characters for this 11-character input.
            Assert.Matches(@"^(0x[0-9A-F]{2} )*0x[0-9A-F]{2}$", encrypted);
            Assert.Equal(16 * 5, encrypted.Length + 1);
            Assert.Equal("sa-password", CommonConfiguration.Decrypt(encrypted));
            // A value not in that hex form comes back unchanged.
            Assert.Equal("plain value", CommonConfiguration.Decrypt("plain value"));
        }

        [Fact]
        public void EmailValidation()
        {
            Assert.True(HelperValidation.ValidateEmail("first.last@clinic.co.uk"));
            // Rejected forms: empty, no @, a leading dot, a double dot, no dot in the domain, a
            // digit in the last label, and the seven-letter ending "toolong".
            foreach (var bad in new[] { "", "no-at.com", ".a@b.com", "a..b@c.com", "a@b", "a@b.c0m", "a@b.toolong" })
                Assert.False(HelperValidation.ValidateEmail(bad), bad);
        }
    }
}
