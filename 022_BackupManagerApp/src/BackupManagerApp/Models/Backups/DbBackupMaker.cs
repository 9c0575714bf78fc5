/*
 * Makes a full SQL Server backup of one database into a .bak file through SMO, and zips a
 * documents folder into the same destination folder. Backup builds the path
 * destination\backupPath\description.bak. When that path is a network path, the server writes to a
 * local fallback folder and the file is then moved. SMO progress is passed on through a delegate
 * stored for each call. A failed backup is aborted and its exception rethrown, while
 * CreateFileArchive returns a zip error instead of throwing.
 */
using System;
using System.IO;
using BackupManagerApp.Archivers;
using BackupManagerApp.Resources;
using BackupInfrastructure;
using Ionic.Zip;
using FileTransfer.Utils;
using Microsoft.SqlServer.Management.Smo;
using BackupInfrastructure.Models.Archive;
using NLog;

namespace BackupManagerApp.Models.Backups
{
    #region Creating

    public class DbBackupMaker : DbBackupBase
    {
        /// <summary>
        /// Local folder the server writes to when the real destination is a network path.
        /// </summary>
        private const string LocalBackupFallbackFolder = "C:\\UOBackUp";

        /// <summary>
        /// Replaced by each Backup call and invoked by BackupOnPercentComplete.
        /// </summary>
        private DbBackupExtractor.PercentCompleteDelegate _onPercentCompleteDelegate;

        private readonly Server _server;

        public DbBackupMaker(Server server, Logger backupLogger)
            : base(backupLogger)
        {
            _server = server;
        }

        private void BackupOnPercentComplete(object sender, PercentCompleteEventArgs e)
        {
            _onPercentCompleteDelegate?.Invoke (sender, e);
        }

        public void Backup(string dbName, string backupPath, string dbDescription, string backupDestinationFolder,
                          DbBackupExtractor.PercentCompleteDelegate onPercentCompleteDelegate)
        {
            _onPercentCompleteDelegate = onPercentCompleteDelegate;
            BackupLogger?.Info (dbName + ": Backing up database...");
            var folderPath = Path.Combine (backupDestinationFolder, backupPath);
            var backupFilePath = Path.Combine (folderPath, dbDescription + ".bak");

            // Если целевая папка — сетевая, бэкап пишется во временный каталог C:\UOBackUp\,
            // а затем переносится в целевую папку.
            var sqlTargetFilePath = BackupConstants.IsNetworkPath (backupFilePath)
                ? Path.Combine (LocalBackupFallbackFolder, dbDescription + ".bak")
                : backupFilePath;

            // The network case is known by the target path having been swapped for the fallback
            // one.
            bool isNetworkPath = sqlTargetFilePath != backupFilePath;
            string targetDirectory = Path.GetDirectoryName (backupFilePath);
            // The destination folder is created in both cases, because the finished file ends up
            // there.
            if (!Directory.Exists (targetDirectory))
            {
                Directory.CreateDirectory (targetDirectory);
            }
            if (isNetworkPath && !Directory.Exists (LocalBackupFallbackFolder))
            {
                Directory.CreateDirectory (LocalBackupFallbackFolder);
            }

            // Initialize overwrites any existing backup sets in the file; Incremental false means
            // a full backup; progress events come in 10 percent steps.
            var backup = new Backup
            {
                Action = BackupActionType.Database,
                Database = dbName,
                Initialize = true,
                Incremental = false,
                PercentCompleteNotification = 10
            };
            // Devices are cleared, so the single file device added below is the only target.
            backup.Devices.Clear ();
            backup.PercentComplete += BackupOnPercentComplete;
            try
            {
                backup.Devices.AddDevice (sqlTargetFilePath, DeviceType.File);
                backup.SqlBackup (_server);
                BackupLogger?.Info (dbName + ": SqlBackup end.");
                if (isNetworkPath)
                {
                    // The move happens only after SqlBackup returns, so the destination gets a
                    // finished file.
                    FileService.FileMove (sqlTargetFilePath, backupFilePath, BackupLogger, false);
                }
            }
            catch
            {
                // The backup is aborted and the exception rethrown, so callers still see the
                // original error.
                backup.Abort ();
                throw;
            }
        }

        public Exception CreateFileArchive(string dbName, Zip zip, string backupPath, string sourceDirectory, string backupDestinationFolder)
        {
            BackupLogger?.Info (dbName + ": Backing up documents...");
            var folderPath = Path.Combine (backupDestinationFolder, backupPath);
            // The archive is named after backupPath. Example: destination D:\B with backupPath
            // "Daily" gives D:\B\Daily\Daily.zip.
            var backupFileName = Path.Combine (folderPath, backupPath + ".zip");

            // zip.Create returns an exception or null, and the result is passed back unchanged.
            var er = zip.Create (backupFileName, sourceDirectory);
            if (er != null)
                return er;
            BackupLogger?.Info (dbName + ": zip documents end.");
            return null;
        }

        private void OnZipSaveProgress(object sender, SaveProgressEventArgs e)
        {
            // Cancel copies CancelFlag, so setting the flag stops a zip save in progress.
            e.Cancel = CancelFlag;
        }
    }
    #endregion
}
