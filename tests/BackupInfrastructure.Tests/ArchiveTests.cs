/*
 * Checks how the backup catalog code turns a folder into zip entry names, merges difference lists
 * saved beside a weekly catalog, and maps catalog folder names to schedule slots. The first test
 * builds a small tree and lists it with BackupConstants.DirectoryFiles. It zips that list with
 * DotNetZip, placing each file under its ZipDirectoryName, and reads the entry names back with
 * GetZipArchiveFiles. The diff test depends on call order: SetDiffs with no saved file returns its
 * input and writes nothing, while a file saved by DiffFiles.SaveToFile is merged by a later
 * SetDiffs call.
 */
using System;
using System.IO;
using System.Linq;
using BackupInfrastructure.Models;
using BackupInfrastructure.Models.Archive;
using Ionic.Zip;
using Xunit;

namespace BackupInfrastructure.Tests
{
    public class ArchiveTests
    {
        [Fact]
        public void FolderFilesGoIntoZipUnderTheirEntryNames()
        {
            using (var tmp = new TempDir())
            {
                // Entry names start with the source folder's own name ("Clinic"), so the source is
                // a subfolder of the temp root rather than the temp root itself.
                var source = Directory.CreateDirectory(Path.Combine(tmp.Path, "Clinic")).FullName;
                Directory.CreateDirectory(Path.Combine(source, "Docs"));
                File.WriteAllText(Path.Combine(source, "a.txt"), "a");
                File.WriteAllText(Path.Combine(source, "Docs", "b.txt"), "b");

                var files = BackupConstants.DirectoryFiles(source);
                // Entry names use forward slashes; ordinal order puts "Clinic/Docs/b.txt" first
                // because 'D' (0x44) sorts before 'a' (0x61).
                Assert.Equal(new[] { "Clinic/Docs/b.txt", "Clinic/a.txt" }, files.Select(f => f.EntryName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal("Clinic/Docs/", files.Single(f => f.EntryName.EndsWith("b.txt")).ZipDirectoryName);
                // Only a.txt sits directly in the source folder, so the top-directory search
                // yields a single file.
                Assert.Single(BackupConstants.DirectoryFiles(source, SearchOption.TopDirectoryOnly));

                var zipName = Path.Combine(tmp.Path, "Clinic_part.zip");
                using (var zip = new ZipFile())
                {
                    foreach (var file in files)
                        zip.AddFile(file.FullName, file.ZipDirectoryName);
                    zip.Save(zipName);
                }
                Assert.Equal(files.Select(f => f.EntryName).OrderBy(n => n), BackupConstants.GetZipArchiveFiles(zipName).OrderBy(n => n));
                // The catalog for tmp.Path is expected to resolve its ZipArchiveFile to the zip
                // just saved there.
                Assert.Equal("Clinic_part.zip", new BackupCatalogInfo(tmp.Path).ZipArchiveFile.Name);
            }
        }

        [Fact]
        public void AFolderAtTheDriveRootKeepsItsWholeNameInTheEntries()
        {
            // A folder directly under the drive root, such as C:\bi-<guid>, checks that the entry
            // prefix is the folder's whole name with nothing cut from its start.
            var source = Path.Combine(Path.GetPathRoot(Path.GetTempPath()), "bi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(source);
            try
            {
                File.WriteAllText(Path.Combine(source, "a.txt"), "a");

                Assert.Equal(Path.GetFileName(source) + "/a.txt", BackupConstants.DirectoryFiles(source).Single().EntryName);
            }
            finally
            {
                // Cleanup sits in finally because this folder lies outside any TempDir.
                Directory.Delete(source, true);
            }
        }

        [Fact]
        public void NewDiffsAreMergedIntoTheSavedDiffFile()
        {
            using (var tmp = new TempDir())
            {
                var week = new BackupCatalogInfo(Directory.CreateDirectory(Path.Combine(tmp.Path, "Clinic_week1")).FullName);
                var fresh = new DiffFiles { BaseArchiveFileName = "base.zip" };
                fresh.Added.Add(new DiffFileInfo { RelativePath = "db/new.txt" });
                // With no diff file yet, SetDiffs hands back the very same object and creates no
                // file.
                Assert.Same(fresh, week.SetDiffs(fresh));
                Assert.False(File.Exists(week.DiffFileFullName));

                var saved = new DiffFiles { BaseArchiveFileName = "base.zip" };
                saved.Added.Add(new DiffFileInfo { RelativePath = "db/old.txt" });
                // "DB/NEW.TXT" differs from "db/new.txt" only by case, and the merge result below
                // treats them as one path.
                saved.Added.Add(new DiffFileInfo { RelativePath = "DB/NEW.TXT" });
                saved.Deleted.Add(new DiffFileInfo { RelativePath = "db/gone.txt" });
                saved.Updated.Add(new DiffFileInfo { RelativePath = "db/u.txt", FileDateTime = new DateTime(2024, 1, 2) });
                saved.SaveToFile(week.DiffFileFullName);

                var other = new DiffFiles { BaseArchiveFileName = "base.zip" };
                other.Added.Add(new DiffFileInfo { RelativePath = "db/new.txt" });
                other.Added.Add(new DiffFileInfo { RelativePath = "db/another.txt" });
                other.Updated.Add(new DiffFileInfo { RelativePath = "db/u.txt", FileDateTime = new DateTime(2024, 1, 3) });
                // The asserts below fix the merge: the path added in both drops out of Added,
                // db/another.txt ends up in Deleted after db/gone.txt, and db/u.txt, updated in
                // both, leaves Updated empty.
                week.SetDiffs(other);

                var merged = DiffFiles.LoadFromFile(week.DiffFileFullName);
                Assert.Equal(new[] { "db/old.txt" }, merged.Added.Select(f => f.RelativePath));
                Assert.Equal(new[] { "db/gone.txt", "db/another.txt" }, merged.Deleted.Select(f => f.RelativePath));
                Assert.Empty(merged.Updated);

                // A different BaseArchiveFileName is refused with a plain Exception, and a
                // DiffFiles with no base name is refused with ArgumentOutOfRangeException.
                Assert.Throws<Exception>(() => week.SetDiffs(new DiffFiles { BaseArchiveFileName = "other.zip" }));
                Assert.Throws<ArgumentOutOfRangeException>(() => week.SetDiffs(new DiffFiles()));
            }
        }

        [Fact]
        public void CatalogSlotsFollowWeekDigitAndWeekday()
        {
            // 1 January 2024 is a Monday.
            var monday = new DateTime(2024, 1, 1);
            var schedule = new BackupSchedule { IsFridayEnabled = true, WeeklyCount = 4 };

            // These folders are never created; the checks use only the catalog name.
            var week = new BackupCatalogInfo(Path.Combine(Path.GetTempPath(), "Clinic_week3"));
            Assert.True(week.IsWeek);
            // "Clinic_week3" takes slot 3 from its digit; with WeeklyCount 4, week3 is actual and
            // week5 is not.
            Assert.Equal(3, week.GetIndex(monday));
            Assert.True(week.IsActual(schedule));
            Assert.False(new BackupCatalogInfo(Path.Combine(Path.GetTempPath(), "Clinic_week5")).IsActual(schedule));

            var friday = new BackupCatalogInfo(Path.Combine(Path.GetTempPath(), "Clinic-Fri"));
            Assert.True(friday.IsDay);
            // The "-Fri" catalog gives the number of days back to the latest Friday: 3 for Monday
            // 1 January (Friday 29 December) and 0 on Friday 5 January.
            Assert.Equal(3, friday.GetIndex(monday));
            Assert.Equal(0, friday.GetIndex(monday.AddDays(4)));
            Assert.True(friday.IsActual(schedule));
            // The Monday catalog is not actual because only IsFridayEnabled is set in the
            // schedule.
            Assert.False(new BackupCatalogInfo(Path.Combine(Path.GetTempPath(), "Clinic-Mon")).IsActual(schedule));

            var other = new BackupCatalogInfo(Path.Combine(Path.GetTempPath(), "Clinic"));
            // A name with neither a week digit nor a weekday gets index -1 but still counts as
            // actual.
            Assert.Equal(-1, other.GetIndex(monday));
            Assert.True(other.IsActual(schedule));
        }
    }
}
