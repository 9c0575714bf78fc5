/*
 * Exercises the document launcher against a real file store started on loopback. A class fixture
 * empties the store's configured root, starts the host once for the test class, then stops it and
 * deletes the root when the class is done. The first test adds a folder from a throwaway working
 * copy and deletes that copy. It then has the launcher fetch the file back and checks that the
 * launcher's folder is gone after disposal. The second test checks that a missing document raises
 * an IOException that names the file. Every store call goes through Within, which limits each wait
 * to sixty seconds.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using FileStorageLib;
using FileTransfer;
using FileTransfer.Log;
using Xunit;

namespace DocumentLauncher.Tests
{
    /// <summary>
    /// A file store (017 Host) on loopback; port and root from App.config.
    /// </summary>
    public class StoreFixture : IDisposable
    {
        /// <summary>
        /// Made absolute so the constructor and Dispose delete the same folder whatever the working
        /// directory is; if the FileTransferRootPath setting is missing, GetFullPath throws and the
        /// fixture fails.
        /// </summary>
        private readonly string _root = Path.GetFullPath(ConfigurationManager.AppSettings["FileTransferRootPath"]);
        private readonly Host _host = new Host { Log = new NLogWrapper() };

        public StoreFixture()
        {
            // A root left behind by an earlier aborted run is removed before the host starts, so
            // every class run begins from an empty store.
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
            _host.Start();
        }

        public void Dispose()
        {
            _host.Stop();
            Directory.Delete(_root, true);
        }
    }

    public class DocumentLauncherTests : IClassFixture<StoreFixture>
    {
        /// <summary>
        /// Runs the call on the thread pool and waits at most 60 seconds, so a silent store fails
        /// the test with a readable message instead of hanging. GetResult then rethrows the call's
        /// own exception unwrapped, which is what lets Assert.Throws&lt;IOException&gt; in the
        /// second test see it.
        /// </summary>
        private static T Within<T>(Func<T> call)
        {
            var task = Task.Run(call);
            Assert.True(((IAsyncResult)task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)), "no answer from the file store");
            return task.GetAwaiter().GetResult();
        }

        private static string NewFolder()
        {
            // A new folder per call, named with a 32-hex-digit GUID, so tests never share a
            // working copy.
            var path = Path.Combine(Path.GetTempPath(), "dl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void AddedFolder_IsInTheStore_AndTheLauncherFetchesItsFile()
        {
            // A document folder as 021's FileHandler adds it (files named after the folder): the store gets it
            // at once, with no commit after.
            var workingCopy = NewFolder();
            var relative = Path.Combine("ClinicDb", "Exercises", "program");
            Directory.CreateDirectory(Path.Combine(workingCopy, relative));
            File.WriteAllText(Path.Combine(workingCopy, relative, "program.pdf"), "pdf");
            var storage = new FileStorage { RootDir = workingCopy, Server = "127.0.0.1", Login = "sa" };
            // If AddFile fails, the store's LastError becomes the assertion message.
            Assert.True(Within(() => storage.AddFile(relative)), storage.LastError);
            // Deleting the working copy before the fetch means the launcher can only get the file
            // from the store.
            Directory.Delete(workingCopy, true);

            string path;
            string launcherFolder;
            using (var launcher = new DocumentLauncher())
            {
                // DbName plus SvnPath rebuilds ClinicDb\Exercises\program, the same relative path
                // that AddFile stored above.
                path = Within(() => launcher.GetFileFromSvn(new FileControlData
                {
                    ServerName = "127.0.0.1", UserName = "sa", DbName = "ClinicDb",
                    SvnPath = Path.Combine("Exercises", "program"), FileName = "program.pdf"
                }));
                Assert.Equal("pdf", File.ReadAllText(path));
                launcherFolder = Path.GetDirectoryName(path);
            }

            // Disposing the launcher must remove the folder it downloaded the file into.
            Assert.False(Directory.Exists(launcherFolder));
        }

        [Fact]
        public void MissingDocument_ThrowsWithTheStoresReason()
        {
            using (var launcher = new DocumentLauncher())
            {
                // The exception passes out of Within unchanged, so its own message must carry the
                // store's reason, including the requested file name.
                var error = Assert.Throws<IOException>(() => Within(() => launcher.GetFileFromSvn(new FileControlData
                {
                    ServerName = "127.0.0.1", UserName = "sa", DbName = "ClinicDb",
                    SvnPath = Path.Combine("Exercises", "none"), FileName = "none.pdf"
                })));
                Assert.Contains("none.pdf", error.Message);
            }
        }
    }
}
