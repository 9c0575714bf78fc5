/*
 * Loads and saves AbstractContainer objects as BinaryFormatter files, protecting each write with
 * .back and .safe files that share the target's name. SaveSafe moves the current file to .back
 * before writing and deletes .back only after a successful write, so a leftover .back or .safe
 * marks an interrupted save. LoadUnitFromFile polls while such a copy exists, promotes a lone
 * stale copy to the main name, and then deserializes through FromByteArray. Unreadable .recycler
 * files, and unreadable .unit files whose path contains ebroadcast, are deleted and replaced by an
 * empty container.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using NLog;


namespace FileTransfer {
	using FileTransfer.Utils;

	public static class ContainerHelper {
		private const string ContainerBackExtension = ".back";
		private const string ContainerSafeExtension = ".safe";

		/// <summary>
		/// Every SaveSafe call in the process shares this lock, so saves of different files also
		/// run one at a time.
		/// </summary>
		private static readonly object StaticLocker = new object();

		/// <summary>
		/// Returns a new empty T, built by its parameterless constructor, when neither the file nor
		/// its .back or .safe copy exists. Throws when only recovery copies remain and none could
		/// be promoted. For other extensions, a failed deserialization returns null rather than
		/// throwing.
		/// </summary>
		public static T LoadUnitFromFile<T>(string fileName, Logger logger) where T : AbstractLayer.AbstractContainer {
			var backFileName = Path.ChangeExtension(fileName, ContainerBackExtension);
			var safeFileName = Path.ChangeExtension(fileName, ContainerSafeExtension);
			// Polls every 500 ms while a .back or .safe copy exists, for at most
			// FileService.MaxAttemptOnOpen rounds; a limit of 4 means a wait of about 2 seconds.
			if (!File.Exists(fileName)) {
				int retryCount = 0;
				while (!File.Exists(fileName) && (File.Exists(safeFileName) || File.Exists(backFileName)) && retryCount < FileService.MaxAttemptOnOpen) {
					retryCount++;
					if (File.Exists(safeFileName) || File.Exists(backFileName)) {
						Thread.Sleep(500);
					}
				}

				// A copy is promoted only when it is the only one and was last written more than
				// FileService.MinMinutes ago. If both copies exist, or the copy is recent, nothing
				// is moved and the throw below runs.
				if (File.Exists(safeFileName) || File.Exists(backFileName)) {
					if (File.Exists(safeFileName) && !File.Exists(backFileName)) {
						var safeModified = new FileInfo(safeFileName).LastWriteTime;
						if ((DateTime.Now - safeModified).TotalMinutes > FileService.MinMinutes) {
							FileService.FileMove(safeFileName, fileName, logger, false);
						}
					} else if (!File.Exists(safeFileName) && File.Exists(backFileName)) {
						var backModified = new FileInfo(backFileName).LastWriteTime;
						if ((DateTime.Now - backModified).TotalMinutes > FileService.MinMinutes) {
							FileService.FileMove(backFileName, fileName, logger, false);
						}
					}

					if (!File.Exists(fileName)) {
						throw new Exception("No file " + fileName + ", but exists back/safe files. Contact the administrator!");
					}
				} else if (!File.Exists(fileName)) {
					return (T)Activator.CreateInstance(typeof(T));
				}
			}

			// Only these two kinds of file may be discarded and rebuilt. The test is
			// case-insensitive, so DATA.RECYCLER also matches.
			var ext = Path.GetExtension(fileName).ToLower();
			var isRcl = ext == ".recycler";
			var isUnitEb = ext == ".unit" && fileName.ToLower().Contains("ebroadcast");
			try {
				FileService.CheckFileNotLocked(fileName, FileService.MaxAttemptOnOpen);

				logger?.Trace("LoadUnitFromFile " + fileName);
				var data = File.ReadAllBytes(fileName);
				var ret = FromByteArray<T>(fileName, logger, data);
				if (ret == null && (isUnitEb || isRcl)) {
					return ReCreate<T>(fileName, logger);
				}

				return ret;
			} catch (IOException e) {
				logger?.Error("[IO]" + nameof(LoadUnitFromFile) + " " + fileName + ": " + FileService.GetProcessesLockingFileInfo(e, fileName));
				if ((isRcl || isUnitEb) && e.Message.Contains("file is too long")) {
					return ReCreate<T>(fileName, logger);
				}
				throw;
			} catch (Exception e) {
				logger?.Error($"{nameof(LoadUnitFromFile)} {fileName}: {e.InnerException}");
				if (!isRcl && !isUnitEb) {
					throw;
				}
				return ReCreate<T>(fileName, logger);
			}
		}

		/// <summary>
		/// Reports failure by returning the exception, and returns null on success, instead of
		/// throwing. Always writes directly, without a .safe file.
		/// </summary>
		public static Exception Save<T>(T container, string fileName, Logger logger) where T : AbstractLayer.AbstractContainer {
			return SaveSafe(container, fileName, false, logger);
		}

		/// <summary>
		/// Clears Modified first and sets it back to true on any failure, so the container still
		/// counts as unsaved. The free-space check asks for AllSize plus 512 bytes; an AllSize of
		/// 10,000 needs 10,512.
		/// </summary>
		private static Exception SaveSafe<T>(T container, string fileName, bool useSafeFile, Logger logger) where T : AbstractLayer.AbstractContainer {
			string backFileName = Path.ChangeExtension(fileName, ContainerBackExtension);
			string safeFileName = Path.ChangeExtension(fileName, ContainerSafeExtension);
			lock (StaticLocker) {
				try {
					container.Modified = false;
					logger?.Trace($"Save {fileName}, useSafeFile={useSafeFile}");

					long unitSize = container.AllSize;
					Host.CheckFreeSpace(fileName, unitSize + 512);

					if (File.Exists(fileName)) {
						FileService.CheckFileNotLocked(fileName, FileService.MaxAttemptOnSave);
					}

					var binaryFormatter = new BinaryFormatter();
					// Safe path: serialize into .safe first, then rotate the current file to .back
					// and move .safe into place. Serialization never writes into the main file on
					// this path.
					if (useSafeFile) {
						logger?.Trace("  CheckFileNotLocked(" + fileName + ")");
						FileService.CheckFileNotLocked(safeFileName, FileService.MaxAttemptOnSave);
						try {
							logger?.Trace("  Serialize to " + safeFileName);
							using (var safeFile = new FileStream(safeFileName, FileMode.Create)) {
								binaryFormatter.Serialize(safeFile, container);
							}
						} catch (IOException e) {
							var errorMessage = "Error while creating file " + Path.GetFileName(safeFileName) + ": " +
											   FileService.GetProcessesLockingFileInfo(e,
													safeFileName);
							logger?.Error(errorMessage);
							throw new Exception(errorMessage);
						}	catch (Exception e) {
							var errorMessage = $"Error while creating file {Path.GetFileName(safeFileName)}: {e.InnerException}";
							logger?.Error(errorMessage);
							throw new Exception(errorMessage);
						}
						

						if (File.Exists(fileName)) {
							try {
								logger?.Trace("  backup " + fileName + " to " + backFileName);
								FileService.FileMove(fileName, backFileName, logger, false);
							} catch {
								FileService.DeleteFile(safeFileName, logger, "SAFE-file (move UNIT to BACK failed)", true);
								throw;
							}
						}

						try {
							logger?.Trace("  move " + safeFileName + " to " + fileName);
							FileService.FileMove(safeFileName, fileName, logger, false);
						} catch (Exception) {
							FileService.DeleteFile(safeFileName, logger, "SAFE-file (move SAFE to UNIT failed)", true);
							if (File.Exists(backFileName)) {
								logger?.Info("File " + fileName + " restoring from BACK on failed.");
								FileService.CheckFileNotLocked(fileName, FileService.MaxAttemptOnSave);
								FileService.FileMove(backFileName, fileName, logger, false);
							}
							throw;
						}
					} else {
						if (File.Exists(fileName)) {
							logger?.Trace("  backup " + fileName + " to " + backFileName);
							FileService.FileMove(fileName, backFileName, logger, false);
						}

						try {
							try {
								logger?.Trace("  Serialize to " + fileName);
								using (var file = new FileStream(fileName, FileMode.Create)) {
									binaryFormatter.Serialize(file, container);
								}
							} catch (IOException e) {
								var errorMessage =     "Error while creating file " + Path.GetFileName(fileName) + ": " +
								                   FileService.GetProcessesLockingFileInfo(e,
									                   fileName);
								logger?.Error(errorMessage);
								throw new Exception(errorMessage);

							} catch (Exception e) {
								var errorMessage = $"Error while creating file {Path.GetFileName(fileName)}: {e.InnerException}";
								logger?.Error(errorMessage);
								throw new Exception(errorMessage);
							}
						} catch {
							if (File.Exists(backFileName)) {
								try {
									logger?.Info("!!! File '" + Path.GetFileName(fileName) + "' restoring from BACK !!!");
									FileService.CheckFileNotLocked(fileName, FileService.MaxAttemptOnSave);
									FileService.FileMove(backFileName, fileName, logger, false);
								} catch (Exception e2) {
									// A failed restore replaces the original error with one that
									// describes the restore.
									throw new Exception("Error on restoring " + Path.GetFileName(fileName) + " (from BACK): " +
										e2.Message + ".");
								}
							}

							throw;
						}
					}

					// Reached only after a successful write. Deleting .back here is what allows
					// LoadUnitFromFile to treat any leftover .back as an interrupted save.
					FileService.DeleteFile(backFileName, logger, "", false);

					return null;
				} catch (Exception e) {
					container.Modified = true;
					return e;
				}
			}
		}

		/// <summary>
		/// Deletes the unreadable file, ignoring any error from the delete, and returns a new empty
		/// T.
		/// </summary>
		private static T ReCreate<T>(string fileName, Logger logger) where T: AbstractLayer.AbstractContainer {
			try {
				FileService.DeleteFile(fileName, logger, "Unit on open error", true);
			} catch {
			}

			return (T)Activator.CreateInstance(typeof(T));
		}

		/// <summary>
		/// Null or empty data gives a new empty T. Any deserialization error, including a stream
		/// that holds a type other than T, is logged and returns null, so callers must handle null.
		/// A successful result has Modified cleared.
		/// </summary>
		public static T FromByteArray<T>(string fileName, Logger logger, byte[] data) where T : AbstractLayer.AbstractContainer {
			if (data == null || data.Length == 0) {
				return (T)Activator.CreateInstance(typeof(T));
			}

			var binaryFormatter = new BinaryFormatter();
			try {
				using (var ms = new MemoryStream(data)) {
					var container = (T)binaryFormatter.Deserialize(ms);
					container.Modified = false;
					return container;
				}
			} catch(Exception e) {
				logger?.Error("[IO]" + nameof(FromByteArray) + " " + fileName + ": " + e.Message);
				return null;
			}
		}
	}
}
