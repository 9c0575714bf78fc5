/*
 * Calls QueryMethods.GetServiceLogs in three states of the logs folder beside the test binaries:
 * missing, empty and holding one file. It checks the error text for the first two states and the
 * zipped contents for the third. The folder is deleted first so the missing case holds whatever a
 * previous run left behind.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using OnlinePortalInfrastructure;
using Xunit;

namespace OnlinePortalInfrastructure.Tests
{
    public class ServiceLogsTests
    {
        [Fact]
        public void ServiceLogsComeBackZippedOrWithTheReasonThereAreNone()
        {
            var logs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            if (Directory.Exists(logs)) Directory.Delete(logs, true);
            var methods = new QueryMethods("clinic", "127.0.0.1", "UniversalCPR");

            var missing = methods.GetServiceLogs();
            Assert.Null(missing.Data);
            // With no folder, no data comes back, and the error text contains "is not fond".
            Assert.Contains("is not fond", missing.Error);

            Directory.CreateDirectory(logs);
            Assert.Contains("is empty", methods.GetServiceLogs().Error);

            File.WriteAllText(Path.Combine(logs, "service.log"), "started");
            var result = methods.GetServiceLogs();
            Assert.Null(result.Error);
            // The returned bytes are a zip archive with exactly one entry, named and filled as the
            // file written above.
            using (var zip = new ZipArchive(new MemoryStream(result.Data)))
            {
                var entry = zip.Entries.Single();
                Assert.Equal("service.log", entry.Name);
                Assert.Equal("started", new StreamReader(entry.Open()).ReadToEnd());
            }
            Directory.Delete(logs, true);
        }
    }
}
