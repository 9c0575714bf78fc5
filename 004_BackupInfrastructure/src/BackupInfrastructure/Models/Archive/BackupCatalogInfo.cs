/*
 * Wraps one backup folder and classifies it by its name: a week folder if the name contains
 * "_week", a day folder if it ends with a key of BackupConstants.DayOfWeeks. The constructor sets
 * these flags once. GetIndex and IsActual then read the end of the name again: the last character
 * as a week number, or the last three characters as a day key. SetDiffs merges incoming change
 * lists into the folder's diffFiles.xml through DiffFiles.
 */
using System;
using System.IO;
using System.Linq;

namespace BackupInfrastructure.Models.Archive
{
    public class BackupCatalogInfo
    {
        public DirectoryInfo DirectoryInfo { get; private set; }
        public bool IsWeek { get; private set; }
        public bool IsDay { get; private set; }

        public string PathName => DirectoryInfo.Name;

        /// <summary>
        /// Scans the folder again on every read and returns the first .zip file whose base name
        /// ends in "_part", or null when none matches.
        /// </summary>
        public FileInfo ZipArchiveFile => DirectoryInfo.GetFiles().FirstOrDefault(
            fileInfo =>
                Path.GetExtension(fileInfo.Name).ToLower() == ".zip" && Path.GetFileNameWithoutExtension(fileInfo.Name).EndsWith("_part"));

        public bool IsOldDayArchive => IsDay && File.Exists(Path.Combine(DirectoryInfo.FullName, PathName + ".bak"));

        public string DiffFileFullName => Path.Combine(DirectoryInfo.FullName, "diffFiles.xml");

        public BackupCatalogInfo(string path)
        {
            SetPath(path);
        }

        #region Service

        private void SetPath(string path)
        {
            DirectoryInfo = new DirectoryInfo(path);
            IsWeek = DirectoryInfo.Name.Contains("_week");
            IsDay = BackupConstants.DayOfWeeks.Any(d => PathName.EndsWith(d.Key));
        }

        #endregion

        /// <summary>
        /// For a day folder, gives the days from the folder's weekday to dateTime's weekday,
        /// wrapped into 0..6; e.g. a Friday folder on a Monday gives 7 + (1 - 5) = 3. For a week
        /// folder, gives the trailing digit. Returns -1 when the name does not parse.
        /// </summary>
        public int GetIndex(DateTime dateTime)
        {
            if (IsWeek)
            {
                if (int.TryParse(PathName.Substring(PathName.Length - 1), out var weekIndex))
                    return weekIndex;
            }
            else
            {
                var substring = PathName.Substring(PathName.Length - 3);
                if (BackupConstants.DayOfWeeks.TryGetValue(substring, out var dayOfWeek))
                {
                    var weekDay = dateTime.DayOfWeek;
                    if (weekDay < dayOfWeek)
                        return 7 + (weekDay - dayOfWeek);
                    return weekDay - dayOfWeek;
                }
            }

            return -1;
        }

        /// <summary>
        /// A week folder is actual while its digit is below WeeklyCount; e.g. with WeeklyCount 2,
        /// digits 0 and 1 pass and 2 fails. A day folder follows the schedule for its weekday.
        /// Names that parse as neither count as actual.
        /// </summary>
        public bool IsActual(BackupSchedule backupSchedule)
        {
            if (IsWeek)
            {
                if (int.TryParse(PathName.Substring(PathName.Length - 1), out var weekIndex))
                    return weekIndex < backupSchedule.WeeklyCount;
            }
            else
            {
                var substring = PathName.Substring(PathName.Length - 3);
                if (BackupConstants.DayOfWeeks.TryGetValue(substring, out var dayOfWeek))
                {
                    return backupSchedule.EnabledOnDayOfWeek(dayOfWeek);
                }
            }

            return true;
        }

        public DiffFiles SetDiffs(DiffFiles setDiffs)
        {
            if (setDiffs == null) return null;
            
            var diffs = Diffs();
            // With no saved diff file, the incoming diffs are returned unchanged and nothing is
            // written. Otherwise the merged result overwrites the file.
            if (diffs == null) return setDiffs;

            var applied = diffs.ApplyOther(setDiffs);
            applied.SaveToFile(DiffFileFullName);

            return applied;
        }

        private DiffFiles Diffs()
        {
            return DiffFiles.LoadFromFile(DiffFileFullName);
        }
    }
}
