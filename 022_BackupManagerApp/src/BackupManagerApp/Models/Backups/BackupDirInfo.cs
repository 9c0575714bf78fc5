/*
 * Works out, from one chosen backup file, which backup and archive files a restore should use in
 * that file's directory. The constructor accepts the given file as the full database backup if it
 * is a .bak, or a zip holding exactly one .bak entry. Otherwise it scans the directory's top-level
 * files for one. If nothing is found, it sets ErrorInfo and leaves every archive path null.
 * Otherwise it records the zip named after the folder, a file ending in _part.zip and the diff
 * file named by BackupConstants.
 */
using System;
using System.IO;
using System.Linq;
using BackupInfrastructure;
using BackupInfrastructure.Models.Archive;
using BackupManagerApp.Archivers;

namespace BackupManagerApp.Models.Backups
{
	public class BackupDirInfo
	{
		public string SelectedDirectory { get; }
		public string ErrorInfo { get; }
		public string FileOfBackupFull { get; }
		public string FullFileArchivePathName { get; }
		public string BaseFileArchivePathName { get; }
		public string PartFileArchivePathName { get; }
		public string DiffFileArchivePathName { get; }

		/// <summary>
		/// True only when GetArchiveFilePath found a zip named after the directory beside the
		/// backup.
		/// </summary>
		public bool IsExistsRepository => !string.IsNullOrEmpty(FullFileArchivePathName);

		public BackupDirInfo(string backupFile)
		{
			SelectedDirectory = Path.GetDirectoryName(backupFile);
			var files = BackupConstants.DirectoryFiles(SelectedDirectory, SearchOption.TopDirectoryOnly);
			// First of all look for bak-file
			if (Path.GetExtension(backupFile).ToLower() == ".bak")
				FileOfBackupFull = backupFile;
			else
			{
				var backupZipFileArchive = BackupConstants.GetZipArchiveFiles(backupFile);
				// If zip contains only backup file
				if (backupZipFileArchive.Count == 1 && 
				    backupZipFileArchive.FirstOrDefault(f => f.ToLower().EndsWith(".bak")) != null)
					FileOfBackupFull = backupFile;
				else
				{
				// Try to find backup bak-file in directory
					foreach (var file in files)
					{
						var ext = Path.GetExtension(file.FullName).ToLower();
						if (ext == ".bak")
						{
							FileOfBackupFull = file.FullName;
							break;
						}
						if (ext == ".zip")
						{
							backupZipFileArchive = BackupConstants.GetZipArchiveFiles(file.FullName);
							if (backupZipFileArchive.Count == 1 &&
							    backupZipFileArchive.FirstOrDefault(f => f.ToLower().EndsWith(".bak")) != null)
								FileOfBackupFull = file.FullName;
						}
					}
				}
			}

			// ErrorInfo is set only on this path; the early return leaves every archive path null.
			if (string.IsNullOrEmpty(FileOfBackupFull))
			{
				ErrorInfo = "No backup file in the directory!";
				return;
			}
			FullFileArchivePathName = GetArchiveFilePath(SelectedDirectory);
			// FirstOrDefault gives null when no such file exists; that null then flows into
			// DiffFiles.LoadFromFile and Zip.Extract in the restore.
			PartFileArchivePathName = files.Where(f => f.FullName.EndsWith("_part.zip")).Select(f => f.FullName).FirstOrDefault();
			DiffFileArchivePathName = files.Where(f => Path.GetFileName(f.FullName) == BackupConstants.DiffFileName).Select(f => f.FullName).FirstOrDefault();
		}

		/// <summary>
		/// For C:\Backups\Net1 this builds C:\Backups\Net1\Net1.zip and returns it only if that
		/// file exists, else null.
		/// </summary>
		static string GetArchiveFilePath(string backupPath)
		{
			string subNetsDirectoryName = backupPath.Split(Path.DirectorySeparatorChar).Last();
			string archiveFilePath = Path.Combine(backupPath, subNetsDirectoryName + ".zip");
			return File.Exists(archiveFilePath) ? archiveFilePath : null;
		}
	}
}
