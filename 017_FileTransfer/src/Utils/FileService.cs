/*
 * Wraps file delete, move and copy with a wait for locks and with logging that names the process
 * holding the file. Before each operation CheckFileNotLocked polls the Windows Restart Manager
 * through GetProcessesLockingFile, sleeping 500 ms between checks; a timeout there is swallowed
 * and the operation is still attempted. When the operation throws, the error is logged and
 * rethrown, and for an IOException GetProcessesLockingFileInfo queries the lock holder again to
 * enrich the message. Each Restart Manager query opens its own session and ends it in a finally
 * block.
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
        #region RestartManager Api

        /// <summary>
        /// CheckFileNotLocked checks maxCount+1 times, so MaxAttemptOnSave = 5 gives six checks and
        /// up to 2.5 s of sleeping.
        /// </summary>
        public const int MaxAttemptOnOpen = 20;
        public const int MaxAttemptOnSave = 5;
        public const int MinMinutes = 5;

        const int RmRebootReasonNone = 0;
        /// <summary>
        /// Fixed name lengths from the Restart Manager API; the struct fields add one for the
        /// terminating null.
        /// </summary>
        const int CCH_RM_MAX_APP_NAME = 255;
        const int CCH_RM_MAX_SVC_NAME = 63;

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

    
        /// <summary>
        /// Identifies a process by id plus start time, so a reused process id is not taken for the
        /// original.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        /// <summary>
        /// Must match the native record that RmGetList fills: names are inline fixed-size Unicode
        /// buffers, so field order and sizes cannot change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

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

        [DllImport("rstrtmgr.dll",  CharSet = CharSet.Unicode)]
        static extern int RmRegisterResources(uint pSessionHandle, [In] uint nFiles, [In]  string[] rgsFilenames, uint nApplications, [In] RM_UNIQUE_PROCESS[] rgApplications, uint nServices, [In]  string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo, [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        /// <summary>
        /// Returns silently when the file is absent. The lock wait is best effort: if it times out,
        /// File.Delete is still tried, and its failure is logged with the lock holder and rethrown.
        /// </summary>
        public static void DeleteFile(string fileName, Logger logger, string message = "", bool needInfo = false)
        {
            if (!File.Exists(fileName))
                return;

            try
            {
                CheckFileNotLocked(fileName, MaxAttemptOnSave);
            }
            catch
            {
                // ignored
            }

            // With message "temp" and file a.txt this builds "Deleting (temp) file a.txt"; an
            // empty message leaves out the parentheses.
            string operation = "Deleting"+(!string.IsNullOrEmpty(message) ? $" ({message})":"")+" file " + fileName;
            string partOp = operation + " failed: ";


            try
            {
                File.Delete(fileName);
                if (needInfo)
                    logger?.Trace(operation + ".");
            }
            catch (IOException ex)
            {
                // IOException is the usual sharing-violation case, so the lock holder is looked up
                // for the log; other exceptions are logged in full.
                logger?.Error("[IO]" + partOp + GetProcessesLockingFileInfo(ex, fileName));
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error($"{partOp}{ex}");
                throw;
            }

        }

        /// <summary>
        /// The target is deleted first because File.Move does not overwrite; if that delete throws,
        /// the exception propagates and no move is attempted.
        /// </summary>
        public static void FileMove(string sourceFile, string targetFile, Logger logger, bool needInfo = false)
        {
            DeleteFile(targetFile, logger, "target before FileMove", needInfo);

            try
            {
                CheckFileNotLocked(sourceFile, MaxAttemptOnSave);
            }
            catch
            {
                // ignored
            }

            string operation = "Move file " + Path.GetFileName(sourceFile) + " to " + Path.GetFileName(targetFile);
            string partOp = operation + " failed: ";
            try
            {
                File.Move(sourceFile, targetFile);
                if (needInfo)
                    logger?.Trace(operation + ".");
            }
            catch (IOException ex)
            {
                logger?.Error("[IO]" + partOp + GetProcessesLockingFileInfo(ex, sourceFile));
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error($"{partOp}{ex}");
                throw;
            }

        }

        /// <summary>
        /// Waits on the target because File.Copy with overwrite true replaces it.
        /// </summary>
        public static void FileCopy(string sourceFile, string targetFile, Logger logger, bool needInfo = false)
        {

            try
            {
                CheckFileNotLocked(targetFile, MaxAttemptOnSave);
            }
            catch
            {
                // ignored
            }

            string operation = "Copied file " + Path.GetFileName(sourceFile) + " to " + Path.GetFileName(targetFile);
            string partOp = operation + " failed: ";

            try
            {
                File.Copy(sourceFile, targetFile, true);
                if (needInfo)
                    logger?.Trace(operation + ".");
            }
            catch (IOException ex)
            {
                logger?.Error("[IO]" + partOp + GetProcessesLockingFileInfo(ex, sourceFile));
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error($"{partOp}{ex}");
                throw;
            }
        }

        /// <summary>
        /// Polls until the file is missing or unheld. Each check below maxCount sleeps 500 ms; the
        /// check at maxCount throws naming the holder, reported as "Self" when it is this process.
        /// </summary>
        public static void CheckFileNotLocked(string fileName, int maxCount)
        {
            // ожидание освобождения файла если он занят
            int curCount = 0;
            // if file is not exists, then static lock can't be
            while (curCount <= maxCount)
            {
                if (!File.Exists(fileName))
                    break;
                // получаем информацию о процессах закрывающих файл 
                Process curProc = GetProcessesLockingFile(fileName);
                // Null means both "not locked" and "query failed", so a Restart Manager failure
                // ends the wait early.
                if (curProc == null)
                    break;
                if (curCount < maxCount)
                {
                    curCount++;
                    Thread.Sleep(500);
                }
                else
                {
                    // отправляем сообщение об ошибке в вызванное приложение
                    Process current = Process.GetCurrentProcess();
                    string block =
                        curProc.Id == current.Id
                            ? "Self"
                            : $"{curProc.ProcessName} ({curProc.MainModule?.FileName})";
                    throw new Exception($"{fileName} blocked by: {block}");
                }
            }
        }


        /// <summary>
        /// Builds the log text for a failed operation: "Blocked by: &lt;holder&gt;." followed by
        /// the exception text when a holder is found, otherwise the exception text alone.
        /// </summary>
        public static string GetProcessesLockingFileInfo(Exception ex, string path)
        {
            Process curProc;
            try
            {
                curProc = GetProcessesLockingFile(path);
            }
            catch
            {
                // ignored
                return ex.ToString();
            }

            if (curProc == null)
                return ex.ToString();

            string block;
            try
            {
                Process current = Process.GetCurrentProcess();
                // Reading another process's MainModule can throw, for example when access is
                // denied, so any failure falls back to the plain exception text.
                block =
                    curProc.Id == current.Id
                        ? "Self"
                        : $"{curProc.ProcessName} ({curProc.MainModule?.FileName})";
            }
            catch
            {
                // ignored
                return ex.ToString();
            }

            return $"Blocked by: {block}.{Environment.NewLine}{ex}";
        }

        // получение информации о процессах блокирующих файл
        public static Process GetProcessesLockingFile(string path)
        {
            // A fresh GUID gives each call its own Restart Manager session key.
            string sessionKey = Guid.NewGuid().ToString();
            int res;
            uint handle;
            res = RmStartSession(out handle, 0, sessionKey);
            if (res != 0)
            {
                return null;
            }
            try
            {
                uint pnProcInfoNeeded = 0,
                    lnProcInfo = 0,
                    lpdwRebootReasons = RmRebootReasonNone;
                string[] resources = new string[] { path }; // Just checking on input resource

                res = RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null);

                // Caught below, so a registration failure also yields null.
                if (res != 0) throw new Exception("Could not register resource.");

                //Note: there's a race condition here -- the first call to RmGetList() returns
                //      the total number of process. However, when we call RmGetList() again to get
                //      the actual processes this number may have increased. 
                res = RmGetList(handle, out pnProcInfoNeeded, ref lnProcInfo, null,
                    ref lpdwRebootReasons);

                // The first RmGetList call passes a zero-sized buffer, so any holder produces this
                // code with the needed count in pnProcInfoNeeded, while 0 means nothing holds the
                // file.
                if (res == 0x000000EA) // More data is available.
                {
                    // Only the first holder is returned; the finally block still ends the session.
                    return EnumerateProcesses(pnProcInfoNeeded, handle, lpdwRebootReasons).FirstOrDefault();
                }

                if (res != 0) return null;
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                RmEndSession(handle);
            }
            return null;
        }

        /// <summary>
        /// Second RmGetList call with a buffer sized from the first; lpnProcInfo comes back as the
        /// count actually filled and bounds the loop. If holders increased in between, the call
        /// fails and the exception reaches GetProcessesLockingFile, which returns null.
        /// </summary>
        private static List<Process> EnumerateProcesses(uint pnProcInfoNeeded, uint handle, uint lpdwRebootReasons)
        {
            List<Process> processes = new List<Process>(10);
            RM_PROCESS_INFO[] processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
            uint lpnProcInfo = pnProcInfoNeeded;

            if (RmGetList(handle, out pnProcInfoNeeded, ref lpnProcInfo, processInfo,
                    ref lpdwRebootReasons) != 0)
                throw new Exception("Could not list processes locking resource.");

            for (int i = 0; i < lpnProcInfo; i++)
            {
                try
                {
                    // A process that has exited since the list was taken makes GetProcessById
                    // throw ArgumentException, and that entry is skipped.
                    Process tp = Process.GetProcessById(processInfo[i].Process.dwProcessId);
                    processes.Add(tp);
                }
                catch (ArgumentException) { }
            }
            return processes;
        }
        #endregion
    }
}
