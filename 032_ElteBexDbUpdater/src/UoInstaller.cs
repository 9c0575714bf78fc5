/*
 * Backs up a list of databases through SMO, runs the SQL update on each through DbWorker, and
 * restores from the backups when any step fails. The phases share state on each DatabaseInfo:
 * MakeAllBackups sets BackupFileName, UpdateAll sets InWork once a database's connection is open,
 * and RestoreOnErrors restores only databases that have both, deleting the backup files of the
 * rest. MakeAllBackups is therefore meant to run before UpdateAll, since a restore needs a backup
 * file. Step text, progress and log lines go out through the callbacks given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using ElteBex.Api.DbWork;
using ElteBex.Api.Install;
using ElteBex.Api.Model;
using ElteBex.Api.Utils;
using ElteBex.Api.Visual;
using static ElteBex.Api.Visual.Delegates;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

namespace ElteBex.DbUpdater
{
    public class UoInstaller
    {
        private readonly ReleaseInfo _currentVersion;
        private readonly MainScript _mainScript;
        private readonly string _backupPath;
        /// <summary>
        /// Direct calls to these callbacks use ?.Invoke, so a null callback just skips that report.
        /// </summary>
        private readonly UpdateStepInfo _cbStepInfo;
        private readonly UpdateProgress _cbUpdateProgress;
        private readonly IncreaseProgress _cbIncreaseProgress;
        private readonly Add2Log _cbAdd2Log;
        #region Init
        //-------------------------------------------------------------------------------------------
        public UoInstaller(MainScript mainScript, ReleaseInfo currentVersion, string backupPath
            , UpdateStepInfo cbStepInfo, IncreaseProgress cbIncreaseProgress
            , UpdateProgress cbUpdateProgress, Add2Log cbAdd2Log)
        {
            _currentVersion = currentVersion;
            _mainScript = mainScript;
            _backupPath = backupPath;

            _cbStepInfo = cbStepInfo;
            _cbIncreaseProgress = cbIncreaseProgress;
            _cbUpdateProgress = cbUpdateProgress;
            _cbAdd2Log = cbAdd2Log;
        }
        #endregion Init

        #region Methods
        //-------------------------------------------------------------------------------------------
        // Make all backups
        public bool MakeAllBackups(DatabaseInfo[] dbList, List<string> errors)
        {
            // Creates the backup folder first so each backup file can be written into it.
            if (!Directory.Exists(_backupPath))
            {
                Directory.CreateDirectory(_backupPath);
            }
            // Grouping by server lets one SMO Server object serve every database on that server.
            foreach (var sGroup in dbList.GroupBy(d => d.ServerName).ToArray())
            {
                var serverConnection = new ServerConnection(sGroup.Key) { LoginSecure = false, Login = "dbservice", Password = "<DB_PASSWORD>" };
                // 1800 seconds gives each statement up to 30 minutes.
                serverConnection.StatementTimeout = 1800;    // в секундах
                var server = new Server(serverConnection);

                foreach (var database in sGroup.ToArray())
                {
                    _cbStepInfo?.Invoke($"Backup database [{database.ServerName}]\\[{database.DbName}]", 100);
                    // If connections can't be dropped, the collected errors are logged and
                    // RestoreOnErrors runs over the whole list before returning false.
                    if (!Common.DropAllConnections(database, errors))
                    {
                        _cbAdd2Log?.Invoke(string.Join(Environment.NewLine, errors), true);
                        RestoreOnErrors(dbList, errors);
                        return false;
                    }
                    try
                    {
                        if (string.IsNullOrEmpty(database.Description))
                        {
                            database.Description = database.DbName;
                        }

                        // The name is DbName, a dash, the local time as yyyyMMddHHmmss and ".bak";
                        // it is stored before SqlBackup so the catch below can clear it again.
                        database.BackupFileName = Path.Combine(_backupPath, $"{database.DbName}-{DateTime.Now:yyyyMMddHHmmss}.bak");
                        // A full, non-incremental backup; Initialize overwrites any backup sets
                        // already in the file, and progress is reported every 5 percent.
                        var backup = new Backup()
                        {
                            Database = database.DbName,
                            Action = BackupActionType.Database,
                            Initialize = true,
                            Incremental = false,
                            PercentCompleteNotification = 5
                        };
                        backup.Devices.Clear();
                        backup.Devices.AddDevice(database.BackupFileName, DeviceType.File);
                        backup.PercentComplete += PercentCompleteEvent;
                        backup.SqlBackup(server);
                    }
                    catch (Exception e)
                    {
                        Delegates.Add(errors, $"Databases back up is failed [{database.ServerName}]\\[{database.DbName}]: {UpdateUtils.InnerMessage(e)}", _cbAdd2Log);
                        Thread.Sleep(1000);
                        // Clearing the name makes RestoreOnErrors skip this database, whose backup
                        // did not finish.
                        database.BackupFileName = string.Empty;
                        RestoreOnErrors(dbList, errors);
                        return false;
                    }
                }
            }
            return true;
        }

        //-------------------------------------------------------------------------------------------
        // Update all
        public bool UpdateAll(DatabaseInfo[] dbList, string[] sqlFiles, List<string> errors, string dataPath)
        {
            var result = true;
            // The step total is the database count; each pass adds 1 below, whether or not it
            // succeeded.
            _cbStepInfo?.Invoke("DB Updater", dbList.Length);
            foreach (var dbInfo in dbList)
            {
                _cbAdd2Log?.Invoke($"database [{dbInfo.ServerName}]\\[{dbInfo.DbName}]", true);
                if (!Common.DropAllConnections(dbInfo, errors))
                {
                    _cbAdd2Log?.Invoke(string.Join(Environment.NewLine, errors), true);
                    RestoreOnErrors(dbList, errors);
                    return false;
                }
                var dbWorker = new DbWorker(dbInfo, _cbAdd2Log);
                if (dbWorker.OpenSqlConnection())
                {
                    // InWork is set only after the connection opens and before RunUpdate, so a
                    // database that fails partway through its update is still restored.
                    dbInfo.InWork = true;
                    if (!dbWorker.RunUpdate(_currentVersion, _mainScript.ReleaseDate, sqlFiles, errors, dataPath))
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
                // Dispose runs before the result check, so it also runs for a database whose
                // update returned false.
                dbWorker.Dispose();
                _cbIncreaseProgress?.Invoke(1);
                // The first failing database stops the loop: databases marked InWork are restored,
                // and those not marked have their backup files deleted.
                if (!result)
                {
                    RestoreOnErrors(dbList, errors);
                    return false;
                }
            }
            return true;
        }

        //-------------------------------------------------------------------------------------------
        // Restore all from back-up on exceptions
        public void RestoreOnErrors(DatabaseInfo[] dbList, List<string> errors)
        {
            // Only databases with a recorded backup file are handled.
            foreach (var d in dbList.Where(d => !string.IsNullOrEmpty(d.BackupFileName)).ToArray())
            {
                _cbStepInfo?.Invoke($"Restore database [{d.ServerName}]\\[{d.DbName}]", 100);
                try
                {
                    // A database never marked InWork was not changed, so its backup is only
                    // deleted and forgotten.
                    if (!d.InWork)
                    {
                        FileServices.DeleteFile(d.BackupFileName, "");
                        d.BackupFileName = string.Empty;
                        continue;
                    }

                    // A failure to drop connections is only logged; the restore still goes ahead.
                    if (!Common.DropAllConnections(d, errors))
                    {
                        _cbAdd2Log?.Invoke(string.Join(Environment.NewLine, errors), true);
                    }

                    // Создаем подключение
                    var serverConnection = new ServerConnection(d.ServerName) { LoginSecure = false, Login = "dbservice", Password = "<DB_PASSWORD>" };
                    serverConnection.StatementTimeout = 1800;    // в секундах
                    var server = new Server(serverConnection);

                    // Создаем задание на восстановление БД.
                    var restore = new Restore()
                    {
                        Database = d.DbName,
                        Action = RestoreActionType.Database,
                        PercentCompleteNotification = 5,
                    };
                    restore.PercentComplete += PercentCompleteEvent;

                    // Устанавливаем источник - файл резервной копии
                    restore.Devices.Clear();
                    restore.Devices.Add(new BackupDeviceItem(d.BackupFileName, DeviceType.File));
                    // ReplaceDatabase overwrites the existing database and NoRecovery false leaves
                    // it online once the restore ends; KillAllProcesses then ends remaining
                    // sessions, since a restore needs exclusive use of the database.
                    restore.ReplaceDatabase = true;
                    restore.NoRecovery = false;
                    server.KillAllProcesses(d.DbName);

                    restore.SqlRestore(server);

                    // The file is deleted and the name cleared only after a successful restore, so
                    // a later call will not restore it again.
                    FileServices.DeleteFile(d.BackupFileName, "");
                    d.BackupFileName = string.Empty;

                    // Brackets quote the name and any ']' inside is doubled, e.g. "a]b" becomes
                    // "[a]]b]".
                    var quotedName = "[" + d.DbName.Replace("]", "]]") + "]";
                    // After the restore, the database owner and TRUSTWORTHY ON are set through a
                    // separate connection to master; a failure here is logged but doesn't undo the
                    // restore.
                    var sSql = $"ALTER AUTHORIZATION ON DATABASE::{quotedName} TO dbservice; ALTER DATABASE {quotedName} SET TRUSTWORTHY ON; ";
                    try
                    {
                        using (var cn = new SqlConnection($"Server={d.ServerName};Database=master;User ID=dbservice;Password=<DB_PASSWORD>"))
                        {
                            cn.Open();
                            using (var cm = new SqlCommand(sSql, cn))
                            {
                                cm.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Delegates.Add(errors, $"Exception on DB owner set: {UpdateUtils.InnerMessage(e)}", _cbAdd2Log);
                    }
                }
                catch (Exception e)
                {
                    // Any restore failure is logged and the loop moves on; this database keeps its
                    // backup file and name.
                    Delegates.Add(errors, $"Exception on DB restore: {UpdateUtils.InnerMessage(e)}", _cbAdd2Log);
                    Thread.Sleep(1000);
                }
            }
        }

        //-------------------------------------------------------------------------------------------
        // Контроль за процессом
        private void PercentCompleteEvent(object sender, PercentCompleteEventArgs e)
        {
            // Forwards SMO's percent for both backups and restores to the progress callback.
            _cbUpdateProgress?.Invoke(e.Percent);
        }
        #endregion Methods
    }
}
