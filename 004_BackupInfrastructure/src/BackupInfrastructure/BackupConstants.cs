/*
 * Holds fixed backup settings and file-name parts, plus path helpers. The helpers detect network
 * drives, rewrite a mapped-drive path as a UNC path through WMI, and compare paths without regard
 * to slash direction or case. DirectoryFiles lists a folder's files with the relative
 * '/'-separated names they would take inside a zip, and GetZipArchiveFiles reads the entry names
 * of an existing archive through Ionic.Zip.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using BackupInfrastructure.Models.Archive;
using Ionic.Zip;

namespace BackupInfrastructure
{
    public static class BackupConstants
    {
        public const bool WeeklyModeEnabled = false;
        public const bool WeeklyIncremental = true;
        public const bool DailyIncremental = false;
        public const bool EnabledIncremental = false;
        public const bool IsNeedZipBackup = false;

        public const string BackupExt = ".bak";
        public const string ZipExt = ".zip";

        public const char ZipSeparatorChar = '/';

        public const string WeekSuffix = "_week";
        public const string PartSuffix = "_part";

        public const string DiffFileName = "diffFiles.xml";
        public const string BackupPath = @"C:\UOBackUp";

        public const string PrimaryFileGroupName = "PRIMARY";
        public const string DaySuffix = "-";

        /// <summary>
        /// A path starting with "\\" counts as network at once. Otherwise its root, such as "Z:\",
        /// is matched case-insensitively against the drive list. No match gives false, because the
        /// null from ?. is not equal to Network.
        /// </summary>
        public static bool IsNetworkPath(string path)
        {
            if (path.StartsWith(@"\\"))
                return true;

            var driveName = Path.GetPathRoot(path).ToUpper();

            var di = DriveInfo.GetDrives().FirstOrDefault(d => d.Name.ToUpper() == driveName);

            return di?.DriveType == DriveType.Network;
        }

        /// <summary>
        /// Has no UNC-prefix check, so it returns true only for a path on a drive letter whose type
        /// is Network.
        /// </summary>
        public static bool IsMappedPath(string path)
        {
            var driveName = Path.GetPathRoot(path).ToUpper();

            var di = DriveInfo.GetDrives().FirstOrDefault(d => d.Name.ToUpper() == driveName);

            return di?.DriveType == DriveType.Network;
        }

        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        public static string ResolveToUnc(string path)
        {
            if (path.StartsWith(@"\\") || !IsNetworkPath(path))
                return path;

            try
            {
                var driveName = Path.GetPathRoot(path).ToUpper();

                var driveLetter = driveName.Replace(Path.DirectorySeparatorChar.ToString(), "");

                using (var res = new System.Management.ManagementObject())
                {
                    res.Path = new System.Management.ManagementPath("Win32_LogicalDisk='" + driveLetter + "'");

                    var driveType = (uint)res["DriveType"];

                    var unc = Convert.ToString(res["ProviderName"]);

                    switch (driveType)
                    {
                        case 4:
                            return path.Replace(Path.GetPathRoot(path), unc + Path.DirectorySeparatorChar);
                        default:
                            return path;
                    }
                }
            }
            catch (Exception)
            {
            }

            return path;
        }

        /// <summary>
        /// Backslashes become '/' on both sides before a case-insensitive compare, so "A\b.txt"
        /// equals "a/B.txt". Parts such as ".." and trailing slashes are not normalised.
        /// </summary>
        public static bool PathEquals(this string self, string other)
        {
            return string.Equals(self.Replace(Path.DirectorySeparatorChar, '/'),
                                 other.Replace(Path.DirectorySeparatorChar, '/'),
                                 StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// "Data\Sub" becomes "Data/Sub/". A trailing '/' is added only when it is missing.
        /// </summary>
        private static string MakeZipDirectoryName(this string path)
        {
            var din = path.Replace(Path.DirectorySeparatorChar, '/');

            if (!din.EndsWith($@"{'/'}"))
                din += "/";

            return din;
        }

        public static readonly Dictionary<string, DayOfWeek> DayOfWeeks = new Dictionary<string, DayOfWeek>
        {
            {"Sun", DayOfWeek.Sunday},
            {"Mon", DayOfWeek.Monday},
            {"Tue", DayOfWeek.Tuesday},
            {"Wed", DayOfWeek.Wednesday},
            {"Thu", DayOfWeek.Thursday},
            {"Fri", DayOfWeek.Friday},
            {"Sat", DayOfWeek.Saturday}
        };

        /// <summary>
        /// Entry names are cut at the parent path's length plus one, so they begin with the source
        /// folder's own name. For "C:\Data\Db" the offset is 8, and "C:\Data\Db\x\f.bak" gives
        /// entry "Db/x/f.bak" and zip directory "Db/x/".
        /// </summary>
        public static List<LiteFileInfo> DirectoryFiles(string sourceDirectory, SearchOption searchOption= SearchOption.AllDirectories)
        {
            var di = new DirectoryInfo(sourceDirectory);
            // TrimEnd handles a drive-root parent: "C:\Db" has parent "C:\", which trims to "C:"
            // for an offset of 3. A source with no parent gets offset 0 and keeps full paths.
            var indexOfEntry = di.Parent?.FullName.TrimEnd(Path.DirectorySeparatorChar).Length + 1 ?? 0;

            var fileVersions = di.GetFiles("*", searchOption);
            var res = fileVersions.Select(fileInfo => new LiteFileInfo
            {
                FullName = fileInfo.FullName,
                LastWriteTime = fileInfo.LastWriteTime,
                ZipDirectoryName = Path.GetDirectoryName(fileInfo.FullName)
                    .Substring(indexOfEntry)
                    .MakeZipDirectoryName(),
                EntryName = fileInfo.FullName
                    .Substring(indexOfEntry)
                    .Replace(Path.DirectorySeparatorChar, '/'),
            });
            return res.ToList();
        }

        public static List<string> GetZipArchiveFiles(string fileName)
        {
            using (var zipFile = new ZipFile(fileName))
                return zipFile.EntryFileNames.ToList();
        }
    }
}
