/*
 * Wraps file delete, move and copy so that a failure names the process holding the file open.
 * Before each operation CheckFileNotLocked asks the Windows Restart Manager, through
 * GetProcessesLockingFile, and waits for a lock to clear. Its own failures are ignored, so the
 * real operation reports the error. When that operation throws an IOException,
 * GetProcessesLockingFileInfo asks the Restart Manager again and appends the locking process to
 * the message. Each lookup opens its own session, registers one path, sizes and fetches the
 * process list, and ends the session in a finally block, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Data.SqlTypes;


namespace ElteBex.Api.Utils
{
    public static class FileServices
    {
        /// <summary>
        /// Number of extra checks CheckFileNotLocked makes after the first one; with 500 ms between
        /// checks, a held lock is waited on for about 2.5 seconds before it throws.
        /// </summary>
        public const int MaxAttempt = 5;
        private const int RmRebootReasonNone = 0;
        /// <summary>
        /// Name length limits of the Restart Manager record; one is added to each below for the
        /// terminating null, so the inline string buffers are 256 and 64 characters.
        /// </summary>
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;

        /// <summary>
        /// Restart Manager entry points, used in the order RmStartSession, RmRegisterResources,
        /// RmGetList, RmEndSession by GetProcessesLockingFile and EnumerateProcesses; each returns
        /// a Win32 error code, with 0 meaning success.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("rstrtmgr.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames, uint nApplications, [System.Runtime.InteropServices.In] RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

        [System.Runtime.InteropServices.DllImport("rstrtmgr.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [System.Runtime.InteropServices.DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [System.Runtime.InteropServices.DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        /// <summary>
        /// Mirrors the Restart Manager application type list; RmGetList writes these raw numeric
        /// values into ApplicationType, so the values must stay as they are.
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

        /// <summary>
        /// Laid out sequentially with Unicode strings so that one array element matches the native
        /// record RmGetList fills; this class reads only Process.dwProcessId from it.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;
            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            /// <summary>
            /// Marshalled as the 4-byte Win32 BOOL rather than a 1-byte bool, which keeps the
            /// record the size the native side expects.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
            public bool bRestartable;
        }

        /// <summary>
        /// A process ID paired with its start time, which together tell a process apart from a
        /// later one that reuses the same ID.
        /// </summary>
        public struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        /// <summary>
        /// Does nothing when the file is absent. Otherwise it waits up to about 2.5 seconds for any
        /// lock to clear, then deletes. A failure is rethrown as a plain Exception whose text holds
        /// the action, the optional message in parentheses and the cause, e.g. "Deleting (target
        /// before FileMove) file C:\a.txt failed: ...".
        /// </summary>
        public static void DeleteFile(string fileName, string message = "")
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            try
            {
                CheckFileNotLocked(fileName);
            }
            catch
            {
                // silent fail for CheckFileNotLocked, we'll get a full message later within the failed File.Delete function
            }

            var actionType = "Deleting" + (!string.IsNullOrEmpty(message) ? " (" + message + ")" : string.Empty) + " file " + fileName;
            var failMessage = actionType + " failed: ";

            try
            {
                File.Delete(fileName);
            }
            catch (IOException ex)
            {
                // The [IO] prefix marks IOException failures; a fresh Restart Manager lookup names
                // whatever holds the file at the moment of failure. The original exception
                // survives only as text, not as InnerException.
                throw new Exception("[IO]" + failMessage + GetProcessesLockingFileInfo(ex, fileName));
            }
            catch (Exception ex)
            {
                // Formatting the exception object uses its ToString, so the text carries the
                // exception type and stack trace, not just Message.
                throw new Exception(string.Format("{0}{1}", failMessage, ex));
            }
        }

        /// <summary>
        /// Deletes the target first because File.Move will not overwrite an existing file; if that
        /// delete throws, the exception propagates and no move is tried. The messages hold only
        /// file names, not directories.
        /// </summary>
        public static void FileMove(string sourceFile, string targetFile)
        {
            DeleteFile(targetFile, "target before FileMove");

            try
            {
                CheckFileNotLocked(sourceFile);
            }
            catch
            {
                // silent fail for CheckFileNotLocked, later File.Move will provide the correct error message
            }

            var actionType = "Moved file " + Path.GetFileName(sourceFile) + " to " + Path.GetFileName(targetFile);
            var failMessage = actionType + " failed: ";

            try
            {
                File.Move(sourceFile, targetFile);
            }
            catch (IOException ex)
            {
                throw new Exception("[IO]" + failMessage + GetProcessesLockingFileInfo(ex, sourceFile));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}{1}", failMessage, ex));
            }
        }

        /// <summary>
        /// Copies with overwrite enabled, after waiting for any lock on the target to clear.
        /// </summary>
        public static void FileCopy(string sourceFile, string targetFile)
        {
            try
            {
                CheckFileNotLocked(targetFile);
            }
            catch
            {
                // silent fail for CheckFileNotLocked, later File.Copy will provide the correct error message
            }

            var actionType = "Copied file " + Path.GetFileName(sourceFile) + " to " + Path.GetFileName(targetFile);
            var failMessage = actionType + " failed: ";

            try
            {
                File.Copy(sourceFile, targetFile, true);
            }
            catch (IOException ex)
            {
                throw new Exception("[IO]" + failMessage + GetProcessesLockingFileInfo(ex, sourceFile));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}{1}", failMessage, ex));
            }
        }

        /// <summary>
        /// Returns as soon as the file is missing or no process holds it. Otherwise it checks at i
        /// = 0 through 5, sleeping 500 ms after each of the first five checks. If the sixth check
        /// still finds a locker, it throws with that process's name and main module path, or "Self"
        /// when the locker is the current process. Lookup errors yield null, so they count as
        /// unlocked.
        /// </summary>
        public static void CheckFileNotLocked(string fileName)
        {
            var i = 0;

            while (i <= MaxAttempt)
            {
                // Checked on every pass, so a file that is removed during the wait ends the wait
                // without an error.
                if (!File.Exists(fileName))
                {
                    return;
                }

                var file = GetProcessesLockingFile(fileName);

                if (file == null)
                {
                    return;
                }
                else if (i < MaxAttempt)
                {
                    i++;
                    Thread.Sleep(500);
                }
                else
                {
                    var selfProcess = Process.GetCurrentProcess();
                    // Reading ProcessName or MainModule can throw, for example when the process
                    // has exited or access is denied. That exception reaches the caller, and the
                    // three file methods above catch and ignore it.
                    var locker = file.Id == selfProcess.Id ? "Self" : file.ProcessName + " (" + file.MainModule?.FileName + ")";
                    throw new Exception(fileName + " blocked by: " + locker);
                }
            }
        }

        // This method retrieves the process locking a file.
        // It wraps the functionality of several Win32 API methods.
        public static string GetProcessesLockingFileInfo(Exception ex, string path)
        {
            // Falls back to plain ex.Message when the lookup fails, finds no locker, or cannot
            // read the locker's details; on success the text reads like "<message>. Blocked by:
            // Self.".
            Process file;

            try
            {
                file = GetProcessesLockingFile(path);
            }
            catch { return ex.Message; }

            if (file == null)
            {
                return ex.Message;
            }

            var selfProcess = Process.GetCurrentProcess();
            string locker;
            try
            {
                locker = file.Id == selfProcess.Id ? "Self" : file.ProcessName + " (" + file.MainModule?.FileName + ")";
            }
            catch { return ex.Message; }

            return ex.Message + ". Blocked by: " + locker + ".";
        }

        // This method retrieves the process locking a file.
        // It wraps the functionality of several Win32 API methods.
        public static Process GetProcessesLockingFile(string path)
        {
            // A new GUID string serves as the session key, so concurrent calls each get their own
            // Restart Manager session. A failed start returns null, which callers treat as not
            // locked.
            var key = Guid.NewGuid().ToString();
            var returnCode = RmStartSession(out var handle, 0, key);

            if (returnCode != 0)
            {
                return null;
            }

            try
            {
                // Both counts start at zero and no array is passed, so the first RmGetList call
                // only reports how many entries are needed.
                uint resources = 0;
                uint info = 0;

                // Registers the single path as the only resource; no applications or services are
                // registered.
                var filesArray = new string[] { path };
                returnCode = RmRegisterResources(handle, (uint)filesArray.Length, filesArray, 0, null, 0, null);

                if (returnCode != 0)
                {
                    throw new Exception("Could not register resource.");
                }

                returnCode = RmGetList(handle, out var pnProcInfoNeeded, ref resources, null, ref info);

                // 234 is the Win32 ERROR_MORE_DATA code: at least one process holds the file, and
                // pnProcInfoNeeded gives the number of entries to allocate. Only the first process
                // found is returned.
                if (returnCode == 234)
                {// More processes available
                    return EnumerateProcesses(pnProcInfoNeeded, handle, info).FirstOrDefault();
                }

                // A result of 0 with an empty array means nothing holds the file, and it falls
                // through to the final null.
                if (returnCode != 0)
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // Every error, including the exceptions thrown for a failed registration or
                // listing, becomes null, so a failed lookup looks the same as an unlocked file.
                return null;
            }
            finally
            {
                // Runs on every path, including the returns inside try, so the session is always
                // closed; its return code is discarded.
                _ = RmEndSession(handle);
            }

            return null;
        }

        /// <summary>
        /// Makes the second RmGetList call, with an array of the size the first call reported. If
        /// more processes appeared between the two calls, this call fails and throws, which
        /// GetProcessesLockingFile turns into null.
        /// </summary>
        private static List<Process> EnumerateProcesses(uint pnProcInfoNeeded, uint handle, uint lpdwRebootReasons)
        {
            var processes = new List<Process>(10);
            var procInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
            var arraySize = pnProcInfoNeeded;
            // arraySize comes back as the number of entries actually filled, and it bounds the
            // loop below.
            var returnCode = RmGetList(handle, out pnProcInfoNeeded, ref arraySize, procInfo, ref lpdwRebootReasons);

            if (returnCode != 0)
            {
                throw new Exception("Could not list processes locking resource.");
            }

            for (var i = 0; i < arraySize; i++)
            {
                try
                {
                    // GetProcessById throws ArgumentException when the process has exited since
                    // the list was taken. Such entries are skipped, so the list can be empty, and
                    // FirstOrDefault then yields null.
                    processes.Add(Process.GetProcessById(procInfo[i].Process.dwProcessId));
                }
                catch (ArgumentException) { }
            }

            return processes;
        }
    }
}
