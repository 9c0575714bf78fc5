/*
 * Tests FileWorker on files written with Put: installed files under Constants.UniversalCprPath and
 * a package under pkg/app. The worker is used in a fixed order: Analize, then counting and saving
 * the installed files that differ, then counting and deploying the package.
 * RestoreSavedWorkDiffFiles undoes both, even after a failed save. The last test checks the status
 * the analysis gives each file, for a client worker whose script marks a server source.
 */
using System.IO;
using System.Linq;
using ElteBex.Api.Files;
using ElteBex.Api.Install;
using Xunit;

namespace ElteBex.Api.Tests
{
    public class FileWorkerTests : TempRoot
    {
        private string Installed(string rel) => Path.Combine(Constants.UniversalCprPath, rel);

        /// <summary>
        /// The package folder is Root/pkg, and a default MainScript is used unless one is given.
        /// </summary>
        private FileWorker Worker(bool isServer, MainScript script = null) =>
            new FileWorker(isServer, script ?? new MainScript(), Path.Combine(Root, "pkg"));

        /// <summary>
        /// Depth-first search of the analysis tree by file name: a folder's own files first, then
        /// each subfolder in turn; null when no file has that name.
        /// </summary>
        private static InfoFile Find(InfoPath p, string name) =>
            p.Files.FirstOrDefault(f => f.PureFileName == name) ?? p.Directories.Select(d => Find(d, name)).FirstOrDefault(f => f != null);

        [Fact]
        public void DiffBackupDeployAndRollBack()
        {
            Put(Installed("same.dll"), "same");
            Put(Installed("changed.dll"), "old");
            Put(Installed("gone.dll"), "gone");
            Put(Installed("sub/inner.dll"), "old inner");
            Put("pkg/app/same.dll", "same");
            Put("pkg/app/changed.dll", "new!");
            Put("pkg/app/new.dll", "new");
            Put("pkg/app/sub/inner.dll", "new inner");
            var w = Worker(true);

            w.Analize(null);
            // Three installed files differ from the package or are missing from it (changed.dll,
            // gone.dll and sub/inner.dll); the equal same.dll is not counted.
            Assert.Equal(3, w.CalcSaveWorkDiffFiles());
            Assert.True(w.SaveWorkDiffFiles(null, out var error), error);
            // Saving moves those files away, so gone.dll disappears while the equal file stays in
            // place.
            Assert.False(File.Exists(Installed("gone.dll")));
            Assert.True(File.Exists(Installed("same.dll")));
            // Deploy counts the three package files that are not equal to installed ones:
            // changed.dll, new.dll and sub/inner.dll.
            Assert.Equal(3, w.CalcWorkDeployFiles());
            Assert.True(w.WorkDeployFiles(null, out error), error);
            Assert.Equal("new!", File.ReadAllText(Installed("changed.dll")));
            Assert.Equal("new inner", File.ReadAllText(Installed(Path.Combine("sub", "inner.dll"))));
            Assert.Equal(3, w.InstalledFiles.Count);

            // Rollback restores every saved file, including one the package dropped, and removes
            // the save folder.
            Assert.True(w.RestoreSavedWorkDiffFiles(out error), error);
            Assert.Equal("old", File.ReadAllText(Installed("changed.dll")));
            Assert.Equal("gone", File.ReadAllText(Installed("gone.dll")));
            Assert.Equal("old inner", File.ReadAllText(Installed(Path.Combine("sub", "inner.dll"))));
            Assert.False(Directory.Exists(w.SaveWorkPath));
        }

        [Fact]
        public void FilesMovedBeforeASubfolderSaveFailedAreRestored()
        {
            Put(Installed("sub/a.dll"), "old a");
            Put(Installed("sub/deeper/b.dll"), "old b");
            Put("pkg/app/sub/a.dll", "new a");
            Put("pkg/app/sub/deeper/b.dll", "new b");
            var w = Worker(true);
            w.Analize(null);
            // b is gone after the analysis, so the save of sub stops after a was moved.
            File.Delete(Installed(Path.Combine("sub", "deeper", "b.dll")));

            // The save reports failure; the restore afterwards must still return a.dll, which had
            // already been moved when the save stopped.
            Assert.False(w.SaveWorkDiffFiles(null, out _));
            Assert.True(w.RestoreSavedWorkDiffFiles(out var error), error);
            Assert.Equal("old a", File.ReadAllText(Installed(Path.Combine("sub", "a.dll"))));
        }

        [Fact]
        public void FilesAreSortedIntoDiffCategories()
        {
            Put(Installed("same.dll"), "same");
            Put(Installed("changed.dll"), "a");
            Put(Installed("app.log"), "old log");
            Put(Installed("SrvConn.txt"), "srv");
            Put(Installed("only.dll"), "x");
            Put(Installed("TELUSeClaims/cfg.dll"), "x");
            Put("pkg/app/same.dll", "same");
            Put("pkg/app/changed.dll", "b");
            Put("pkg/app/app.log", "new log");
            Put("pkg/app/TELUSeClaims/cfg2.dll", "y");
            Put("pkg/app/Server/srv.dll", "s");
            var script = new MainScript();
            script.ListSources.Add(new SourceDescription { Source = "srv", DestDir = "Server", IsServer = true });
            // A client worker; the script declares the Server folder as the destination of a
            // server source.
            var w = Worker(false, script);

            w.Analize(null);

            Assert.Equal(StatusFile.Equal, Find(w.InfoPath, "same.dll").Status);
            Assert.Equal(StatusFile.NotEqual, Find(w.InfoPath, "changed.dll").Status);
            // app.log and SrvConn.txt are SkipFile even though both exist on the installed side;
            // only.dll, found only in the installation, is OldFile.
            Assert.Equal(StatusFile.SkipFile, Find(w.InfoPath, "app.log").Status);
            Assert.Equal(StatusFile.SkipFile, Find(w.InfoPath, "SrvConn.txt").Status);
            Assert.Equal(StatusFile.OldFile, Find(w.InfoPath, "only.dll").Status);
            // In the same subfolder, the installed-only cfg.dll is skipped while the package-only
            // cfg2.dll is NewFile.
            Assert.Equal(StatusFile.SkipFile, Find(w.InfoPath, "cfg.dll").Status);
            Assert.Equal(StatusFile.NewFile, Find(w.InfoPath, "cfg2.dll").Status);
            // A client leaves out the folders of server sources.
            Assert.Null(Find(w.InfoPath, "srv.dll"));
        }
    }
}
