/*
 * Reads typed values from the test config file through ConfigurationHelper, and checks that
 * LogManager writes error files, reads them back filtered by type and date, and removes old ones.
 * The log test deletes the error folder first so counts start from zero.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigurationHelper = BaseInfrastructure.Configuration.ConfigurationHelper;
using BaseInfrastructure.Errors.AbstractLayer;
using BaseInfrastructure.Log;
using Xunit;
using LogSettings = BaseInfrastructure.Log.ConfigurationHelper;

namespace BaseInfrastructure.Tests
{
    public class ConfigurationAndLogTests
    {
        [Fact]
        public void TypedSettingsAreReadFromTheConfigFile()
        {
            // Values come from the test project's config: Name "clinic", Hosts "a,b,c", Port
            // 48655, Enabled true and a Period of 90 minutes.
            Assert.Equal("clinic", ConfigurationHelper.GetString("Name"));
            Assert.Equal(new[] { "a", "b", "c" }, ConfigurationHelper.GetList("Hosts", new[] { ',' }));
            Assert.Equal(48655, ConfigurationHelper.GetInt("Port"));
            // A non-numeric or missing value gives null instead of throwing; the int list for
            // "Ports" is null as well.
            Assert.Null(ConfigurationHelper.GetInt("Name"));
            Assert.Null(ConfigurationHelper.GetIntList("Ports", new[] { ';' }));
            Assert.True(ConfigurationHelper.GetBoolean("Enabled"));
            Assert.Null(ConfigurationHelper.GetBoolean("Missing"));
            Assert.Equal(TimeSpan.FromMinutes(90), ConfigurationHelper.GetTimeSpan("Period"));
        }

        [Fact]
        public void ErrorsAreWrittenReadBackByTypeAndDateAndCleaned()
        {
            var folder = LogSettings.ErrorLogPath;
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            var log = new LogManager("Tests");
            var start = DateTime.Now;

            log.RegisterError("Sync", new InvalidOperationException("boom"));
            // The pause gives the two errors distinct times.
            Thread.Sleep(20);
            log.RegisterApplicationError("Shell", "Login", "UI", new Exception("bad login"));

            var process = log.GetErrors<ProcessErrorLogItem>().Single();
            Assert.Equal("Sync", process.ProcessName);
            Assert.Equal("boom", process.Message);
            // A range starting at start with no end holds both errors; one ending at start holds
            // none, since both were written later.
            var both = log.GetErrors(start, null, new[] { typeof(ProcessErrorLogItem), typeof(ApplicationErrorLogItem) }).ToList();
            Assert.Equal(2, both.Count);
            Assert.Single(both.OfType<ApplicationErrorLogItem>());
            Assert.Empty(log.GetErrors(null, start, new[] { typeof(ProcessErrorLogItem) }));

            // An old report goes by age, and only the newest MaxNumErrorFiles (3 here) stay.
            var old = Directory.GetFiles(folder, "*.log").First();
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-40));
            // Each network error adds a file; with the backdated file gone and a limit of 3, only
            // these three should stay.
            for (var i = 0; i < 3; i++)
            {
                Thread.Sleep(20);
                log.RegisterInternetworkError("Host" + i, "Listen", 48655, new Exception("net"));
            }
            var deadline = DateTime.Now.AddSeconds(5);
            // The cleanup is polled for up to 5 seconds rather than checked once.
            while (Directory.GetFiles(folder, "*.log").Length > 3 && DateTime.Now < deadline)
                Thread.Sleep(50);
            var left = Directory.GetFiles(folder, "*.log");
            Assert.Equal(3, left.Length);
            Assert.DoesNotContain(old, left);
            // Network error files are expected to be named from their host, so every file left
            // starts with "Host".
            Assert.All(left, f => Assert.StartsWith("Host", Path.GetFileName(f)));
        }
    }
}
