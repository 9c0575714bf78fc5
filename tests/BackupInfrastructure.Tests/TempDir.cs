using System;
using System.IO;
using Xunit;

// The settings files are fixed Windows paths; off Windows they resolve under the working directory,
// so the tests that touch them run one at a time, each in its own temporary directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackupInfrastructure.Tests
{
    public sealed class TempDir : IDisposable
    {
        private readonly string _oldCurrent = Environment.CurrentDirectory;
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bi-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
            Environment.CurrentDirectory = Path;
            if (!System.IO.Path.IsPathRooted(CommonConfiguration.ScheduleConfigFilename))
                return;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(CommonConfiguration.ScheduleConfigFilename));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldCurrent;
            try { Directory.Delete(Path, true); } catch { }
        }
    }
}
