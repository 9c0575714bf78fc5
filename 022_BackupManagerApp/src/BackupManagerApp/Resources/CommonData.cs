/*
 * Shared static state and helpers for the backup manager. It covers the current access mode, the
 * chosen backup directory, the login check, stopping and restarting a Windows service, SMO queries
 * on logins and databases, message boxes, the optional database updater, and preparing a local
 * .bak from a .bak or zip. StopUniversalOfficeService records that the service was running, and
 * StartUniversalOfficeService restarts it only in that case, so stop is expected before start.
 * WorkWithBackFile copies or extracts into C:\UOBackUp and reports whether the result is
 * temporary.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using BackupInfrastructure;
using BackupInfrastructure.Models;
using BackupInfrastructure.Models.Archive;
using BackupManagerApp.Archivers;
using BackupManagerApp.Models;
using Encrypter;
using FileTransfer.Utils;
using NLog;
using Rsdn.Framework.Data;
using Microsoft.SqlServer.Management.Smo;
using BackupManagerApp.Models.Backups;

namespace BackupManagerApp.Resources
{
	public static class CommonData
	{
		public enum AccessMode
		{
			sa = 0,
			admin = 1,
			user = 2,
			newCompany = 3,
		}

		public const string UsrAdmin = "admin";
		public const string UsrSa = "sa";
		public const string Pwd = "PASSWORD_PLACEHOLDER";

		/// <summary>
		/// Looked up once when the class is first used. It is null if no service has that name, and
		/// then start and stop return null without acting.
		/// </summary>
		private static readonly ServiceController ServiceController = GetServiceController();
		/// <summary>
		/// Stays null until a stop finds the service running; nothing shown resets it afterwards.
		/// </summary>
		private static ServiceControllerStatus? _previousServiceControllerStatus = null;

		public static readonly string DefaultServerInstance = BackupInfrastructure.CommonConfiguration.DefaultServerInstance;
		public static readonly string DefaultDataBaseName = BackupInfrastructure.CommonConfiguration.DefaultDataBaseName;
		public static readonly string DbUserId = BackupInfrastructure.CommonConfiguration.DbUserId;
		public static readonly string DbPass = BackupInfrastructure.CommonConfiguration.DbPass;

		public static AccessMode Mode { get; set; } = AccessMode.user;

		public static BackupDirInfo BackupDir { get; set; }

		private static ServiceController GetServiceController()
		{
			return ServiceController.GetServices().FirstOrDefault(item => item.ServiceName == "Universal Office Service");
		}

		public static Exception StartUniversalOfficeService()
		{
			if (ServiceController == null)
				return null;

			try
			{
				// Starts the service only if an earlier stop found it running and it is not
				// running now, then waits up to one minute.
				if (_previousServiceControllerStatus == ServiceControllerStatus.Running &&
				    ServiceController.Status != ServiceControllerStatus.Running)
				{
					ServiceController.Start();
					ServiceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));
				}
				return null;
			}
			catch (Exception startException)
			{
				// Failures, including a wait timeout, are returned to the caller rather than
				// thrown.
				return startException;
			}
		}
		public static Exception StopUniversalOfficeService()
		{
			if (ServiceController == null)
				return null;

			try
			{
				// Only a running service is stopped and recorded; the call waits up to one minute
				// for the Stopped state.
				if (ServiceController.Status == ServiceControllerStatus.Running)
				{
					_previousServiceControllerStatus = ServiceController.Status;
					ServiceController.Stop();
					ServiceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
				}
				return null;
			}
			catch (Exception stopException)
			{
				return stopException;
			}
		}

		/// <summary>
		/// Registers a connection string for the target server and database using the fixed uouser
		/// account, then reads the active user's BackupAccess flag and stored password. It succeeds
		/// only when exactly one row exists, its flag is 1 and StringEncrypter validates pass
		/// against the stored value. Every failure shows an error box and returns false.
		/// </summary>
		public static bool Login(string server, string dbName, string user, string pass)
		{
			DbManager.AddConnectionString(
				string.Format("Server={0};Database={1};User ID={2};Password={3}",
						server, dbName, "uouser", "DB_PASSWORD_PLACEHOLDER"));

			DataTable dt = new DataTable();
			const string sql = "SELECT BackupAccess, Password FROM Users WHERE UserName=@user AND Status=1";
			using (DbManager dbManager = new DbManager())
			{
				try
				{
					StringEncrypter encrypter = new StringEncrypter();
					dbManager.SetCommand(CommandType.Text, sql,
						dbManager.Parameter("@user", user),
						dbManager.Parameter("@pass", pass))
						.ExecuteDataTable(dt);

					if (dt.Rows.Count == 1 && Convert.ToInt16(dt.Rows[0]["BackupAccess"]) == 1 &&
					    encrypter.ValidatePassword(pass, dt.Rows[0]["Password"].ToString()))
						return true;
					else
					{
						// No row means an unknown or inactive user. Any other failure, including a
						// password that does not validate for an existing user, gets the
						// permissions message.
						if (dt.Rows.Count == 0)
						{
							throw new Exception("Invalid user name or password!");
						}
						else
						{
							throw new Exception("This user does not have permissions to access Backup Manager!");
						}
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					return false;
				}
			}
		}

		/// <summary>
		/// Rewrites each d: in the template as 0: and formats it with DateTime.Now. The result is a
		/// dash followed by the year, month, day, hour, minute and second, fourteen digits in all.
		/// </summary>
		public static string TemplateForSuffixNameToString()
		{
			int paramIndex = 0;
			Dictionary<int, object> dict = new Dictionary<int, object>();
			string str = TemplateForSuffixName;
			if (str.Contains("d:"))
			{
				str = str.Replace("d:", string.Format("{0}:", paramIndex));
				dict.Add(paramIndex, DateTime.Now);
			}
			object[] prm = dict.Values.OfType<object>().ToArray();
			return string.Format(str, prm);
		}

		private const string TemplateForSuffixName = "-{d:yyyy}{d:MM}{d:dd}{d:HH}{d:mm}{d:ss}";

		/// <summary>
		/// Refreshes the collection so recently created or restored databases are listed, and keeps
		/// only names starting with DefaultDataBaseName.
		/// </summary>
		public static List<DbInfo> GetDbInfoList(Server server)
		{
			server.Databases.Refresh();
			return server.Databases.OfType<Database>().Where(item => item.Name.StartsWith(DefaultDataBaseName)).Select(item => new DbInfo
				 {
					 ServerName = GetServerName(server),
					 DbName = item.Name,
					 Description = GetDbLogicalName(item),
					 Version = item.Version.ToString()

				 }).ToList();
		}

		public static string GetDbLogicalName(Database database)
		{
			// Returns the logical name of the primary data file in the PRIMARY filegroup, or null
			// if there is none.
			DataFile  df = database.FileGroups["PRIMARY"].Files.OfType<DataFile>().FirstOrDefault(item => item.IsPrimaryFile);
			return df == null ? null : df.Name;
		}

		public static string GetRestoreLogicalName(Server server, Restore restore)
		{
			// Takes the first row of type D from the backup's file list. If no such row exists, dr
			// is null and the next line throws NullReferenceException.
			DataRow dr = restore.ReadFileList(server).Rows.OfType<DataRow>().FirstOrDefault(item => item[TypeColumnName] as string == "D");
			string logicalName = dr[LogicalColumnName] as string;
			return logicalName;
		}

		public static Login CheckAnxLogin(Server server)
		{
			// Returns the existing login named DbUserId, or creates it with DbPass when it is
			// absent.
			return server.Logins.OfType<Login>().FirstOrDefault(item => item.Name == DbUserId) ?? AddDbLogin(server, DbUserId, DbPass);
		}

		public const string SuccessStatus = "Succesful";
		public const string FailedStatus = "Failed";
		public const string SkippedStatus = "Skip";

		private static Login AddDbLogin(Server server, string name, string pwd)
		{
			// Creates a SQL-authenticated login with password policy off and adds it to the
			// dbcreator and sysadmin server roles.
			Login login = new Login(server, name)
			{
				LoginType = LoginType.SqlLogin,
					PasswordPolicyEnforced = false
			};
			login.Create(pwd);
			login.AddToRole("dbcreator");
			login.AddToRole("sysadmin");
			return login;
		}

		private static string GetServerName(Server server)
		{
			// Takes the text after the first = in the server URN and strips the trailing ] and the
			// quotes. For example, Server[@Name='HOST\SQL01'] gives HOST\SQL01; with no = the
			// result is empty.
			string[] names = server.Urn.Value.Split(new []{'='});
			if (names.Length >= 2)
				return names[1].TrimEnd(']').Trim('\'');
			else return string.Empty;
		}


		public const string PhysicalColumnName = "PhysicalName";
		public const string LogicalColumnName = "LogicalName";
		public const string TypeColumnName = "Type";

		public static void ErrorMessage(string message, string caption = "Error")
		{
			MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		public static void WarningMessage(string message, string caption = "Warning")
		{
			MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
		}

		public static void WarningMessage(Exception ex, int deep = 0)
		{
			WarningMessage(ex, "Warning", deep);
		}

		public static void WarningMessage(Exception ex, string caption, int deep = 0)
		{
			// Appends up to deep inner exception messages, one per line. With deep 0 only the
			// outer message is shown, and a null inner exception ends the loop early.
			Exception currEx = ex;
			string message = currEx.Message;
			for (int i = 0; i < deep; i++)
			{
				currEx = currEx.InnerException;
				if (currEx == null)
					break;
				message += Environment.NewLine + currEx.Message;
			}
			MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
		}

		public static bool Confirm(string message, string caption = "")
		{
			// No is the default button; the result is true only when Yes is clicked.
			return MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
		}

		public static void PromptMessage(string message, string caption = "Prompt")
		{
			MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
		}

		/// <summary>
		/// Does nothing unless the updater executable exists and the RunDbUpdater app setting is
		/// exactly 1; for a new database the user must also confirm. It then launches the updater
		/// elevated via runas, with the quoted server and database names, and does not wait for it
		/// to finish.
		/// </summary>
		public static void RunDbUpdate(Server server, string dbName, bool isNewDb)
		{
			const string programPath = @"c:\Program Files\Pelterel\Universal CPR\ElteBexServer\UoDbUpdater.exe";
			if (!File.Exists(programPath) ||
			    ConfigurationManager.AppSettings["RunDbUpdater"] != "1")
				return;

			if (isNewDb && MessageBox.Show("Adapt the database for the current Universal Office CPR Enterprise release now ?", 
				"Db Updater", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
				return;

			new Process
			{
				StartInfo =
				{
					FileName = programPath,
					WorkingDirectory = Path.GetDirectoryName(programPath),
					Arguments = string.Format("\"{0}\" \"{1}\"", GetServerName(server), dbName),
					UseShellExecute = true,
					Verb = "runas"
				},
				EnableRaisingEvents = true
			}.Start();
		}

		private static bool ExtractFileFromArchive(string zipFileName, string fileName, string targetPath)
		{
			// Extracts the first non-directory entry that PathEquals matches to fileName under
			// targetPath, overwriting silently; returns false when no entry matches.
			using (Ionic.Zip.ZipFile zipFile = new Ionic.Zip.ZipFile(zipFileName))
			{
				var entry = zipFile.Entries
					.Where(en => !en.IsDirectory)
					.FirstOrDefault(en => BackupConstants.PathEquals(en.FileName, fileName));
				if (entry == null)
					return false;

				entry.Extract(targetPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
				return true;
			}
		}

		private static string ExtractBackupFileFromZip(string zipFileName)
		{
			// Accepts only an archive with exactly one entry that ends in .bak; anything else
			// throws.
			var files = BackupConstants.GetZipArchiveFiles(zipFileName);
			string backupFileName = files.Count == 1
				? files.FirstOrDefault(f => f.ToLower().EndsWith(".bak"))
				: null;
			if (backupFileName == null)
				throw new Exception("The file " + zipFileName + " does not contain a backup database!");
			if (ExtractFileFromArchive(zipFileName, backupFileName, @"C:\UOBackUp"))
				return Path.Combine(@"C:\UOBackUp", Path.GetFileName(backupFileName));
			throw new Exception("Error extracting database backup file!");
		}

		/// <summary>
		/// A network .bak is copied to C:\UOBackUp after any older copy of the same name is
		/// removed. Any other network file, and any local zip, has its single .bak extracted there.
		/// A local .bak is used in place. isTempBackFile is true exactly when the returned path is
		/// such a copy, so the caller can delete it.
		/// </summary>
		public static string WorkWithBackFile(string backupFile, Logger logger, out bool isTempBackFile)
		{
			isTempBackFile = false;
			if (BackupConstants.IsNetworkPath(backupFile))
			{
				if (Path.GetExtension(backupFile).ToLower() == ".bak")
				{
					string tempBackupFile = Path.Combine(@"C:\UOBackUp", Path.GetFileNameWithoutExtension(backupFile) + ".bak");
					FileService.DeleteFile(tempBackupFile, logger, "temp bak-file");
					Directory.CreateDirectory(@"C:\UOBackUp");
					File.Copy(backupFile, tempBackupFile);
					backupFile = tempBackupFile;
				}
				else
					backupFile = ExtractBackupFileFromZip(backupFile);

				isTempBackFile = true;
			}
			else if (Path.GetExtension(backupFile).ToLower() == ".zip")
			{
				backupFile = ExtractBackupFileFromZip(backupFile);
				isTempBackFile = true;
			}
			return backupFile;
		}
	}
}
