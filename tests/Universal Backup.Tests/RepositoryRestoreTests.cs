/*
 * Builds small backup folders in temp with DotNetZip and restores them through the Zip archiver.
 * The first test lays out a day folder the way BackupDirInfo reads it: a .bak file beside a full
 * archive, a part archive and a diff file. It then checks that extraction renames the top folder
 * to a new database name, adds the part archive's files and leaves out the files the diff marks
 * deleted. The second test cancels from a progress event and checks that extraction stops early.
 */
using System;
using System.IO;
using BackupInfrastructure;
using BackupInfrastructure.Models.Archive;
using BackupManagerApp.Archivers;
using BackupManagerApp.Models.Backups;
using Ionic.Zip;
using Xunit;

namespace BackupManagerApp.Tests
{
    public class RepositoryRestoreTests
    {
        private static void MakeZip(string fileName, params string[] entries)
        {
            using (var zip = new ZipFile())
            {
                // Each entry's text is its own name, so a file's origin can be read from its
                // contents.
                foreach (var entry in entries) zip.AddEntry(entry, "text of " + entry);
                zip.Save(fileName);
            }
        }

        [Fact]
        public void BackupFolderRepositoryIsExtractedUnderTheNewDatabaseName()
        {
            var root = Path.Combine(Path.GetTempPath(), "ubackup-" + Guid.NewGuid().ToString("N"));
            var day = Path.Combine(root, "Day1");
            var store = Path.Combine(root, "store");
            Directory.CreateDirectory(day);
            try
            {
                // The .bak file can be empty; BackupDirInfo is built from its path and must report
                // a repository beside it.
                File.WriteAllText(Path.Combine(day, "UniversalCPR.bak"), "");
                MakeZip(Path.Combine(day, "Day1.zip"), "UniversalCPR/docs/a.txt", "UniversalCPR/b.txt", "UniversalCPR/gone.txt");
                MakeZip(Path.Combine(day, "Day1_part.zip"), "UniversalCPR/docs/c.txt");
                // The diff names Day1.zip as its base and lists gone.txt as deleted, so that entry
                // must be missing after extraction.
                var diffs = new DiffFiles { BaseArchiveFileName = "Day1.zip" };
                diffs.Deleted.Add(new DiffFileInfo { RelativePath = "UniversalCPR/gone.txt" });
                diffs.SaveToFile(Path.Combine(day, BackupConstants.DiffFileName));

                var info = new BackupDirInfo(Path.Combine(day, "UniversalCPR.bak"));
                Assert.Null(info.ErrorInfo);
                Assert.True(info.IsExistsRepository);

                var zip = new Zip(null);
                // the folder's diff file is passed on as the extractor does
                var error = zip.Extract(store, info.FullFileArchivePathName, info.PartFileArchivePathName, DiffFiles.LoadFromFile(info.DiffFileArchivePathName), "UniversalCPR3");

                // The last Extract argument, UniversalCPR3, replaces the top-level UniversalCPR
                // folder of each entry, as the checks below show.
                Assert.Null(error);
                Assert.Equal("text of UniversalCPR/docs/a.txt", File.ReadAllText(Path.Combine(store, "UniversalCPR3", "docs", "a.txt")));
                Assert.True(File.Exists(Path.Combine(store, "UniversalCPR3", "b.txt")));
                Assert.True(File.Exists(Path.Combine(store, "UniversalCPR3", "docs", "c.txt")));
                Assert.False(Directory.Exists(Path.Combine(store, "UniversalCPR")));
                Assert.False(File.Exists(Path.Combine(store, "UniversalCPR3", "gone.txt")));

                // an archive whose entry points outside the store is refused
                MakeZip(Path.Combine(day, "evil.zip"), "../evil.txt");
                // The error is returned rather than thrown, and it must be an IOException.
                Assert.IsType<IOException>(new Zip(null).Extract(store, Path.Combine(day, "evil.zip"), null, null, null));
                Assert.False(File.Exists(Path.Combine(root, "evil.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ExtractionStopsWhenCancelled()
        {
            var root = Path.Combine(Path.GetTempPath(), "ubackup-" + Guid.NewGuid().ToString("N"));
            var store = Path.Combine(root, "store");
            Directory.CreateDirectory(root);
            try
            {
                MakeZip(Path.Combine(root, "Day1.zip"), "UniversalCPR/a.txt", "UniversalCPR/b.txt", "UniversalCPR/c.txt", "UniversalCPR/d.txt");

                var zip = new Zip(null);
                // Cancel is called on the first Completed change above zero, so at least one entry
                // is already extracted when the stop is requested.
                zip.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Zip.Completed) && zip.Completed > 0) zip.Cancel(); };
                zip.Extract(store, Path.Combine(root, "Day1.zip"), null, null, null);

                // Fewer than four completed entries and no d.txt show that extraction ended before
                // the last entry.
                Assert.True(zip.Completed < 4);
                Assert.False(File.Exists(Path.Combine(store, "UniversalCPR", "d.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
