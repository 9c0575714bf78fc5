/*
 * Provides file delete, move and copy helpers that first wait for other processes to release the
 * file. When an operation still fails with an IOException, they log which process holds the file
 * and rethrow. Lock detection uses the Windows Restart Manager: GetProcessesLockingFile opens a
 * session, registers the path and asks how many processes hold it, then EnumerateProcesses fetches
 * them with a second list call. CheckFileNotLocked polls that detector. The move, copy and delete
 * helpers ignore its timeout, so waiting is best effort and the actual file call decides success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using NLog;

namespace FileTransfer.Utils
{
    public static class FileService
    {
        /// <summary>
        /// Максимальное количество попыток опроса файла на открытие (блокировку)
        /// </summary>
        public const int MaxAttemptOnOpen = 20;
        /// <summary>
        /// Максимальное количество попыток опроса файла на возможность перезаписи (разблокировку)
        /// </summary>
        public const int MaxAttemptOnSave = 5;
        /// <summary>
        /// Минимум минут ожидания разблокировки (формата)
        /// </summary>
        public const int MinMinutes = 5;

        #region Умное удаление

        /// <summary>
        /// Ожидание удаления файла
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="logger"></param>
        /// <param name="message"></param>
        /// <param name="needInfo"></param>
        public static void DeleteFile(string fileName, Logger logger, string message = "", bool needInfo = false)
        {
            // A missing file is not an error; the method returns without logging.
            if (!File.Exists(fileName)) return;
            // With MaxAttemptOnSave of 5, this waits up to 5 × 500 ms = 2.5 s, then deletes
            // anyway.
            try { CheckFileNotLocked(fileName, MaxAttemptOnSave); } catch {/*не так важно, главное попытаться*/}
            var info = $"Deleting{(!string.IsNullOrEmpty(message) ? $" ({message})" : "")} file {fileName}";
            var errorInfo = info + " failed: ";
            try
            {
                File.Delete(fileName);
                if (needInfo) logger?.Trace(info + ".");
            }
            catch (IOException ioe)
            {
                // Logs the holder's name when one is found, then rethrows so callers see the
                // original exception.
                logger?.Error("[IO]" + errorInfo + GetProcessesLockingFileInfo(ioe, fileName));
                throw;
            }
            catch (Exception e)
            {
                logger?.Error($"{errorInfo}{e}");
                throw;
            }
        }

        /// <summary>
        /// Ожидание перемещения файла
        /// </summary>
        /// <param name="sourceFile">файл откуда мигрируем</param>
        /// <param name="targetFile">файл куда мигрируем</param>
        /// <param name="logger"> </param>
        /// <param name="needInfo"> </param>
        public static void FileMove(string sourceFile, string targetFile, Logger logger, bool needInfo = false)
        {
            // The target is removed first because File.Move fails when the destination exists. If
            // that delete throws, the move is not attempted.
            DeleteFile(targetFile, logger, "target before FileMove", needInfo);
            try { CheckFileNotLocked(sourceFile, MaxAttemptOnSave); } catch {/*не так важно, главное попытаться*/}
            var info = $"Move file {Path.GetFileName(sourceFile)} to {Path.GetFileName(targetFile)}";
            var errorInfo = info + " failed: ";
            try
            {
                File.Move(sourceFile, targetFile);
                if (needInfo) logger?.Trace(info + ".");
            }
            catch (IOException ioe)
            {
                // Lock information is looked up for the source file.
                logger?.Error("[IO]" + errorInfo + GetProcessesLockingFileInfo(ioe, sourceFile));
                throw;
            }
            catch (Exception e)
            {
                logger?.Error($"{errorInfo}{e}");
                throw;
            }
        }

        /// <summary>
        /// Ожидание копирования файла
        /// </summary>
        /// <param name="sourceFile">файл откуда мигрируем</param>
        /// <param name="targetFile">файл куда мигрируем</param>
        /// <param name="logger"> </param>
        /// <param name="needInfo"> </param>
        public static void FileCopy(string sourceFile, string targetFile, Logger logger, bool needInfo = false)
        {
            // Waits on the target rather than the source, because the target is the file being
            // overwritten (third argument true).
            try { CheckFileNotLocked(targetFile, MaxAttemptOnSave); } catch {/*не так важно, главное попытаться*/}
            var info = $"Copied file {Path.GetFileName(sourceFile)} to {Path.GetFileName(targetFile)}";
            var errorInfo = info + " failed: ";
            try
            {
                File.Copy(sourceFile, targetFile, true);
                if (needInfo) logger?.Trace(info + ".");
            }
            catch (IOException ioe)
            {
                logger?.Error("[IO]" + errorInfo + GetProcessesLockingFileInfo(ioe, sourceFile));
                throw;
            }
            catch (Exception e)
            {
                logger?.Error($"{errorInfo}{e}");
                throw;
            }
        }

        /// <summary>
        /// Проверка, не заблокирован ни кем файл
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="maxCount"> </param>
        public static void CheckFileNotLocked(string fileName, int maxCount)
        {
            // count runs from 0 to maxCount. Each of the first maxCount checks that finds a holder
            // sleeps 500 ms, and the check after the last sleep throws. E.g. maxCount 5 gives six
            // checks and about 2.5 s before the exception. The loop stops early when the file
            // disappears or no holder is reported, including when detection fails and returns
            // null.
            var count = 0;
            while (count <= maxCount)
            {
                if (!File.Exists(fileName)) break;
                var locker = GetProcessesLockingFile(fileName);
                if (locker == null) break;
                if (count < maxCount)
                {
                    count++;
                    Thread.Sleep(500);
                }
                else
                {
                    var current = Process.GetCurrentProcess();
                    // "Self" marks a lock held by this same process.
                    var lockerName = locker.Id == current.Id ? "Self" : locker.ProcessName + " (" + locker.MainModule?.FileName + ")";
                    throw new Exception($"{fileName} blocked by: {lockerName}");
                }
            }
        }

        /// <summary>
        /// Always returns the exception text, prefixed with the holder's name only when detection
        /// succeeds and finds one.
        /// </summary>
        public static string GetProcessesLockingFileInfo(Exception ex, string path)
        {
            Process locker;
            try { locker = GetProcessesLockingFile(path); }
            catch { return ex.ToString(); }
            if (locker == null) return ex.ToString();
            var current = Process.GetCurrentProcess();
            var lockerName = locker.Id == current.Id ? "Self" : locker.ProcessName + " (" + locker.MainModule?.FileName + ")";
            return $"Blocked by: {lockerName}.{Environment.NewLine}{ex}";
        }

        public static Process GetProcessesLockingFile(string path)
        {
            // A fresh GUID serves as the session key, so concurrent calls get separate Restart
            // Manager sessions.
            var handle = Guid.NewGuid().ToString();

            var res = RmStartSession(out var sessionHandle, 0, handle);

            // If no session can be started, the lock holder is reported as unknown (null).
            if (res != 0) return null;

            try
            {
                uint rebootReasons = RmRebootReasonNone;
                uint pnProcInfoNeeded = 0;
                uint pnProcInfo = 0;

                var resources = new[] { path };
                var nFiles = (uint)resources.Length;

                res = RmRegisterResources(sessionHandle, nFiles, resources, 0, null, 0, null);

                if (res != 0)
                    throw new Exception("Could not register resource.");

                // The first call passes an empty buffer. A zero result means no process holds the
                // file; errorMoreData means pnProcInfoNeeded holders exist and must be fetched.
                res = RmGetList(
                    sessionHandle,
                    out pnProcInfoNeeded,
                    ref pnProcInfo,
                    null,
                    ref rebootReasons);

                const int errorMoreData = 234;

                if (res == errorMoreData)
                    return EnumerateProcesses(pnProcInfoNeeded, sessionHandle, rebootReasons)?.FirstOrDefault();

                return null;
            }
            catch (Exception)
            {
                /*ignore */
            }
            finally
            {
                // The session is ended on every path, including after a swallowed exception, which
                // makes the method return null.
                RmEndSession(sessionHandle);
            }

            return null;
        }

        #endregion

        private static List<Process> EnumerateProcesses(uint pnProcInfoNeeded, uint handle, uint lpdwRebootReasons)
        {
            var processes = new List<Process>(10);

            // The buffer is sized from the first call's count. If more holders appear before this
            // call, RmGetList returns a non-zero code and this method throws.
            var processInfos = new RM_PROCESS_INFO[pnProcInfoNeeded];

            var pnProcInfo = pnProcInfoNeeded;

            // Get the list
            var res = RmGetList(
                handle,
                out pnProcInfoNeeded,
                ref pnProcInfo,
                processInfos,
                ref lpdwRebootReasons);

            if (res != 0)
                throw new Exception("Could not list processes locking resource.");

            // pnProcInfo now holds the number of entries actually filled, which can be below the
            // buffer size.
            for (var i = 0; i < pnProcInfo; i++)
            {
                try
                {
                    // Processes that exited since the list was taken make GetProcessById throw
                    // ArgumentException and are skipped.
                    processes.Add(Process.GetProcessById(processInfos[i].Process.dwProcessId));
                }
                catch (ArgumentException) { }
            }
            return processes;
        }

        #region WinAPI

        /// <summary>
        /// The sequential Unicode layout mirrors the native RM_PROCESS_INFO, so RmGetList can fill
        /// the array in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            /// <summary>
            /// Fixed-length inline strings; the extra character holds the terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;

            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        /// <summary>
        /// Maximum name lengths set by the Restart Manager API for application and service names.
        /// </summary>
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;

        /// <summary>
        /// Values match the native RM_APP_TYPE enumeration.
        /// </summary>
        public enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle,
            uint nFiles,
            string[] rgsFilenames,
            uint nApplications,
            [In] RM_UNIQUE_PROCESS[] rgApplications,
            uint nServices,
            string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle,
            out uint pnProcInfoNeeded,
            ref uint pnProcInfo,
            [In, Out] RM_PROCESS_INFO[] rgAffectedApps,
            ref uint lpdwRebootReasons);

        private const int RmRebootReasonNone = 0;

        /// <summary>
        /// Identifies a process by id plus start time, so a reused id can be told apart.
        /// </summary>
        public struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        #endregion
    }
}
