/*
 * Restores a SQL Server database and its file repository from the backup described by
 * CommonData.BackupDir, which is read once in the constructor. Restore gets a local .bak through
 * CommonData.WorkWithBackFile and runs an SMO restore that replaces the target database. It
 * deletes any temporary copy, then sets the database's owner and trust. For a new company it also
 * clears WebID and renames the primary data file's logical name. ExtractRepository unpacks the
 * repository zip, the part archive and the diff list into the file transfer repository folder. SMO
 * progress reaches the caller through the delegate passed to Restore.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BackupInfrastructure;
using BackupInfrastructure.Models.Archive;
using BackupManagerApp.Resources;
using FileTransfer.Utils;
using Microsoft.SqlServer.Management.Smo;
using NLog;
using Rsdn.Framework.Data;
using BackupManagerApp.Archivers;

namespace BackupManagerApp.Models.Backups
{
	public class DbBackupExtractor : DbBackupBase
	{
		public delegate void PercentCompleteDelegate(object sender, PercentCompleteEventArgs e);

		/// <summary>
		/// Set by each Restore call; RestoreOnPercentComplete forwards each event to whatever
		/// delegate is stored when the event fires.
		/// </summary>
		PercentCompleteDelegate _onPercentCompleteDelegate;
		private readonly Server _server;
		private readonly BackupDirInfo _pathBackupInfo;

		public DbBackupExtractor(Server server, Logger backupLogger) : base(backupLogger)
		{
			_server = server;

			// Keeps the BackupDirInfo current at construction; a later assignment to
			// CommonData.BackupDir does not reach this instance.
			_pathBackupInfo = CommonData.BackupDir;
		}

		private void RestoreOnPercentComplete(object sender, PercentCompleteEventArgs e)
		{
			if (_onPercentCompleteDelegate != null)
				_onPercentCompleteDelegate(sender, e);
		}

		public void Restore(string dbName, string dataPath, string logPath, bool isDatabaseExists, bool isNewCompany
			, string companyName, PercentCompleteDelegate onPercentCompleteDelegate)
		{
			if (!File.Exists(_pathBackupInfo.FileOfBackupFull))
				throw new Exception("Backup File '" + Path.GetFileName(_pathBackupInfo.FileOfBackupFull) + "' is not found");

			_onPercentCompleteDelegate = onPercentCompleteDelegate;
			BackupLogger?.Info(isNewCompany ? "New company, DB " + dbName + " creating..." : dbName + " DB restoring...");
			bool isTempBackFile;
			// isTempBackFile reports whether backupFile is a copied or extracted file that must be
			// deleted after the restore.
			string backupFile = CommonData.WorkWithBackFile(_pathBackupInfo.FileOfBackupFull, BackupLogger, out isTempBackFile);
			Restore backup = new Restore { Action = RestoreActionType.Database, ReplaceDatabase = true, Database = dbName };
			backup.Devices.Clear();
			backup.Devices.Add(new BackupDeviceItem(backupFile, DeviceType.File));
			backup.PercentComplete += RestoreOnPercentComplete;
			// Ends the sessions on an existing database first, so that the replacing restore can
			// take it over.
			if (isDatabaseExists)
				_server.KillAllProcesses(dbName);

			// For a new company, each file in the backup is relocated. Data files (type D) go to
			// dataPath and all others to logPath, and each keeps its extension but is renamed to
			// dbName.
			if (isNewCompany)
			{
				DataTable dbfileTable = backup.ReadFileList(_server);
				foreach (DataRow r in dbfileTable.Rows)
				{
					string logName = r["LogicalName"] as string;
					string phName = r["PhysicalName"] as string;
					string t = r["Type"] as string;
					RelocateFile rf = new RelocateFile(logName, ReplaceFileName(phName, t == "D" ? dataPath : logPath, dbName));
					backup.RelocateFiles.Add(rf);
				}
			}
			// The finally block deletes the temporary .bak even when the restore throws.
			try
			{
				backup.SqlRestore(_server);
			}
			finally
			{
				if (isTempBackFile)
					FileService.DeleteFile(backupFile, BackupLogger, "temp bak-file");
			}

			const string sqlUpdateWebId = @"update {0}.dbo.Business_Center set WebID=null";
			string updateWebId = string.Format(sqlUpdateWebId, QuoteName(dbName));
			const string sqlAddRights = "ALTER AUTHORIZATION ON DATABASE::{0} TO uouser; " +
			                            "ALTER DATABASE {0} SET TRUSTWORTHY ON; ";
			string updateRights = string.Format(sqlAddRights, QuoteName(dbName));
			using (DbManager dbManager = new DbManager())
			{
				// Any exception from these statements is caught and dropped, so Restore still goes
				// on to the rename and the final log line.
				try
				{
					if (isNewCompany)
					{
						dbManager.SetCommand(updateWebId).ExecuteNonQuery();
					}

					dbManager.SetCommand(updateRights).ExecuteNonQuery();
				}
				catch { }
			}

			if (isNewCompany)
			{
				// The refresh lets the collection see the database just created, before it is
				// indexed by name.
				_server.Databases.Refresh();
				// Sets the primary data file's logical name to companyName; the null-conditional
				// skips the rename when no primary file is found.
				_server.Databases[dbName].FileGroups["PRIMARY"].Files.OfType<DataFile>().FirstOrDefault(item => item.IsPrimaryFile)?.Rename(companyName);
			}
			BackupLogger?.Info(isNewCompany ? "New company, DB " + dbName + " created." : dbName + " DB restored.");
		}

		public Exception ExtractRepository(string dbName, Zip zip, bool isNewCompany)
		{
			// No repository zip means there is nothing to extract, and null is returned as
			// success.
			if (string.IsNullOrEmpty(_pathBackupInfo.FullFileArchivePathName))
				return null;
			BackupLogger?.Info(dbName + " file catalog " + (isNewCompany ? "creating" : "restoring") + "...");
			DirectoryInfo services = new DirectoryInfo(CommonConfiguration.FileTransferRepository);
			if (!services.Exists)
				services.Create();

			// Any existing folder matching dbName is deleted with its contents before extraction.
			services.GetDirectories(dbName).FirstOrDefault()?.Delete(true);
			// Extract's exception is returned rather than thrown. A new company passes dbName as
			// the last argument, an existing one passes null.
			Exception ex = zip.Extract(services.FullName, _pathBackupInfo.FullFileArchivePathName,
				_pathBackupInfo.PartFileArchivePathName, DiffFiles.LoadFromFile(_pathBackupInfo.DiffFileArchivePathName),
					(isNewCompany ? dbName : null));
			if (ex != null)
				return ex;
			BackupLogger?.Info(isNewCompany ? "New company, " + dbName + " file catalog created." : dbName + " file catalog restored.");
			return null;
		}

		/// <summary>
		/// Wraps the name in brackets and doubles each ], so a]b becomes [a]]b] and null gives [].
		/// </summary>
		private static string QuoteName(string name)
		{
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}

		/// <summary>
		/// Example: C:\Old\Db.mdf with newPath D:\Data and newName Co1 becomes D:\Data\Db.mdf after
		/// the first Replace, then D:\Data\Co1.mdf.
		/// </summary>
		private static string ReplaceFileName(string path, string newPath, string newName)
		{
			string fileName = Path.GetFileNameWithoutExtension(path);
			string extension = Path.GetExtension(path);
			string currPath = Path.GetDirectoryName(path);

			return path.Replace(currPath, newPath).Replace(fileName + extension, newName + extension);
		}
	}
}
