/*
 * Wraps zip extraction and creation, reporting progress through the notifying Total and Completed
 * properties and stopping work through a shared cancel flag. Extract unpacks a base archive and
 * then, if given, a part archive over it. Before unpacking it can rename each entry's top folder
 * to newDbName, and it rejects any archive whose entries would land outside the destination. It
 * then deletes the files that the diff lists as deleted. Create picks the Ionic writer or the
 * System.IO.Compression writer from a configuration setting. Each public operation returns the
 * caught exception instead of throwing, returns null otherwise, and resets the cancel flag in its
 * finally block.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using BackupInfrastructure;
using BackupInfrastructure.Models.AbstractLayer;
using BackupInfrastructure.Models.Archive;
using Ionic.Zlib;
using NLog;

namespace BackupManagerApp.Archivers
{
    public class Zip : NotifiedEntity
    {
        /// <summary>
        /// Item count for the running operation, set from the entry or file count; it starts at 100
        /// until an operation sets it. Change notification is raised only when the value differs.
        /// </summary>
        public int Total
        {
            get { return _total; }
            set
            {
                if (_total == value)
                    return;
                _total = value;
                NotifyPropertyChanged("Total");
            }
        }

        private int _completed;

        /// <summary>
        /// Items processed so far; it is reset to 0 at the start of each operation and raised by
        /// the progress handlers.
        /// </summary>
        public int Completed
        {
            get { return _completed; }
            set
            {
                if (_completed == value)
                    return;
                _completed = value;
                NotifyPropertyChanged("Completed");
            }
        }

        private int _total = 100;
        /// <summary>
        /// Null while nothing runs, false while an operation runs, and true once Cancel was called;
        /// only true stops work.
        /// </summary>
        private bool? _cancel;
        private readonly Logger _backupLogger;

        public Zip(Logger backupLogger)
        {
            _backupLogger = backupLogger;
        }
        public Exception Extract(string destinationDirectory, string baseArchiveFile, string partArchiveFile, DiffFiles diffs, string newDbName)
        {
            _cancel = false;
            Completed = 0;

            try
            {
                using (var zip = new ZipFile(baseArchiveFile))
                {
                    Total = zip.Entries.Count;
                    // The library raises this per entry; the comparison keeps Completed from
                    // moving backwards, and setting e.Cancel aborts ExtractAll.
                    zip.ExtractProgress += (sender, e) =>
                    {
                        if (_cancel == true) { e.Cancel = true; }
                        else if (_completed < e.EntriesExtracted)
                        {
                            Completed = e.EntriesExtracted;
                        }
                    };
                    // Renaming comes before the containment check so the check sees the names that
                    // will actually be written.
                    ZipEntriesRenaming(zip, newDbName);
                    // Throws IOException on the first escaping entry before anything is written;
                    // the catch below turns it into the return value.
                    EnsureEntriesInside(zip, destinationDirectory);
                    zip.ExtractAll(destinationDirectory);
                }
                // An empty part archive path means the restore consists of the base archive alone,
                // and the diff is then ignored.
                if (string.IsNullOrEmpty(partArchiveFile)) { return null; }
                using (var zip = new ZipFile(partArchiveFile))
                {
                    Total = zip.Entries.Count;
                    zip.ExtractProgress += (sender, e) =>
                    {
                        if (_cancel == true) { e.Cancel = true; }
                        else if (_completed < e.EntriesExtracted)
                        {
                            Completed = e.EntriesExtracted;
                        }
                    };
                    ZipEntriesRenaming(zip, newDbName);
                    EnsureEntriesInside(zip, destinationDirectory);

                    // Files from the part archive replace same-named files already extracted from
                    // the base archive.
                    zip.ExtractAll(destinationDirectory, ExtractExistingFileAction.OverwriteSilently);
                }

                if (diffs == null)
                { return null; }

                // Deletions are applied only after both archives are extracted, so they also
                // remove files that came from the base archive.
                foreach (DiffFileInfo file in diffs.Deleted)
                {
                    string f = file.RelativePath.Replace('/', Path.DirectorySeparatorChar);
                    if (!string.IsNullOrEmpty(newDbName))
                    {
                        // Replaces the first path segment, for example "Db1/data/a.mdf" with
                        // newDbName "Db2" becomes "Db2\data\a.mdf" on Windows, matching the
                        // renamed entries.
                        var split = f.Split(Path.DirectorySeparatorChar);
                        split[0] = newDbName;
                        f = string.Join($"{Path.DirectorySeparatorChar}", split);
                    }
                    string deletedFile;
                    // A path that resolves outside the destination is logged and skipped, and the
                    // remaining deletions continue.
                    if (!TryGetPathInside(destinationDirectory, f, out deletedFile))
                    {
                        _backupLogger?.Error($"Zip.Extract. File for deleting is outside of destination directory: {f}!");
                        continue;
                    }
                    if (!File.Exists(deletedFile))
                    {
                        _backupLogger?.Error($"Zip.Extract. Can`t find file fo deleting: {deletedFile}!");
                        continue;
                    }

                    FileTransfer.Utils.FileService.DeleteFile(deletedFile, _backupLogger, "Zip.Extract - deleted file", false);
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
            finally
            {
                _cancel = null;
            }
        }

        private static void EnsureEntriesInside(ZipFile zip, string destinationDirectory)
        {
            foreach (ZipEntry entry in zip.Entries)
            {
                string fullPath;
                if (!TryGetPathInside(destinationDirectory, entry.FileName, out fullPath))
                    throw new IOException($"Archive entry is outside of destination directory: {entry.FileName}");
            }
        }

        /// <summary>
        /// Resolves relativePath against the base directory and reports whether the result stays
        /// under it. For example, base "C:\dest" becomes "C:\dest\", and "../x.txt" resolves to
        /// "C:\x.txt", which fails the prefix test. The added trailing separator keeps "C:\dest2\a"
        /// from matching "C:\dest". An empty base means the current directory, and the comparison
        /// ignores case.
        /// </summary>
        private static bool TryGetPathInside(string baseDirectory, string relativePath, out string fullPath)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath.Replace('/', Path.DirectorySeparatorChar)));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Entry names use '/' separators; for example "Db1/a.bak" becomes "Db2/a.bak", and an
        /// entry without a slash is renamed to newDbName itself.
        /// </summary>
        private void ZipEntriesRenaming(ZipFile zip, string newDbName)
        {
            if (string.IsNullOrEmpty(newDbName))
                return;
            foreach (ZipEntry entry in zip.Entries.ToList())
            {
                var split = entry.FileName.Split('/');
                split[0] = newDbName;
                entry.FileName = string.Join($"{'/'}", split);
            }
        }

        /// <summary>
        /// Only moves false to true, so a call while no operation runs (null) has no effect.
        /// </summary>
        public void Cancel()
        {
            if (_cancel == false)
                _cancel = true;
        }

        /// <summary>
        /// The setting is compared in lower case, so "Microsoft" also selects
        /// System.IO.Compression; any other value selects Ionic.
        /// </summary>
        public Exception Create(string archiveFile, string sourceDirectory)
        {
            _cancel = false;

            return CommonConfiguration.ZipPerformer.ToLower() == "microsoft" ? CreateByMicrosoft(archiveFile, sourceDirectory) : CreateByIonic(archiveFile, sourceDirectory);
        }

        /// <summary>
        /// Не работает с файлами которые имеют длинный путь >255
        /// </summary>
        private Exception CreateByIonic(string archiveFile, string sourceDirectory)
        {
            Completed = 0;
            // The last path segment becomes the root folder inside the archive, for example
            // "D:\backup\Db1" gives "Db1".
            var directory = sourceDirectory.Split(Path.DirectorySeparatorChar).Last();
            try
            {
                using (var zip = new ZipFile())
                {
                    zip.AddDirectory(sourceDirectory, directory);
                    Total = zip.Entries.Count;
                    zip.SaveProgress += (sender, e) =>
                    {
                        if (_cancel == true)
                        {
                            e.Cancel = true;
                            return;
                        }
                        if (_completed >= e.EntriesSaved) return;
                        Completed = e.EntriesSaved;
                    };
                    // Zip64 extensions are written only when sizes or entry counts need them.
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.Save(archiveFile);
                    return null;
                }
            }
            catch (Exception ex)
            {
                return ex;
            }
            finally
            {
                _cancel = null;
            }
        }

        /// <summary>
        /// Работает с файлами у которых длинный путь - net 4.5
        /// </summary>
        private Exception CreateByMicrosoft(string archiveFile, string sourceDirectory)
        {
            Completed = 0;
            try
            {
                // Each listed file carries its full path and the name it gets inside the archive.
                var files = BackupConstants.DirectoryFiles(sourceDirectory, SearchOption.AllDirectories);

                Total = files.Count;

                using (var fileStream = new FileStream(archiveFile, FileMode.Create))
                using (var archive = new System.IO.Compression.ZipArchive(fileStream, System.IO.Compression.ZipArchiveMode.Create))
                {
                    foreach (LiteFileInfo file in files)
                    {
                        // A cancel request stops adding entries; the using blocks close the
                        // archive written so far, and null is returned.
                        if (_cancel == true)
                            return null;

                        // Files that disappeared after listing are skipped without counting, so
                        // Completed can end below Total.
                        if (!File.Exists(file.FullName))
                            continue;

                        System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(archive, file.FullName, file.EntryName);
                        Completed++;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
            finally
            {
                _cancel = null;
            }
        }
    }
}
