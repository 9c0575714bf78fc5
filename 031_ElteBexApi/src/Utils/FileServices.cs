using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace ElteBex.Api.Utils
{
    /// <summary>
    /// File operations that wait briefly for locks and name the locking process through the Windows
    /// Restart Manager.
    /// </summary>
    public static class FileServices
    {
        /// <summary>
        ///  Max attempt number for deleting file
        /// </summary>
        public const int MaxAttempt = 5;

        /// <summary>
        /// Layout must match the native structure. The start time tells apart processes that reuse
        /// the same id.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        // <quote>
        // The RM_APP_TYPE enumeration defines the types of applications that can be shut 
        // down and restarted by the Restart Manager. An application can be a service, a process 
        // that has a top-level window, or a process that does not have a 
        // top-level window. Previously, applications were classified as RmMainWindow 
        // or RmOtherWindow before they could be shut down. Now, applications 
        // that have a top-level window are classified as RmMainWindow. If an 
        // application does not have a top-level window, the application registers 
        // itself as an RmOtherWindow. For more information, see Registering an Application to Restart.
        // </quote>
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

        // <quote>
        // This topic lists the constants that are defined in the Restart Manager.
        // CCH_RM_MAX_APP_NAME
        // The maximum number of characters in an application name, or 255 (CCH_RM_MAX_SVC_NAME).
        // CCH_RM_MAX_SVC_NAME
        // The maximum number of characters in the short name of a service, or 63.
        // RM_INVALID_PROCESS
        // Can be passed to the RmRestart but the app won't be restarted
        // RstrtMgr.dll
        // Name of the DLL that implements the Restart Manager
        // RM_INVALID_TS_SESSION
        // No session is open
        // </quote>
        private const int RmRebootReasonNone = 0;
        /// <summary>
        /// The +1 in the string sizes below leaves room for the terminating null. Both sizes fix
        /// the native record size RmGetList fills.
        /// </summary>
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;

        /// <summary>
        /// Unicode makes the inline strings UTF-16, which sets their byte size inside each array
        /// element.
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

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames,
            uint nApplications, [In] RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo,
            [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        /// <summary>
        /// A missing file is a no-op. A lock that outlasts the wait does not stop the delete
        /// attempt. Failures are rethrown as Exception, with IOException cases prefixed "[IO]" and
        /// naming the locker.
        /// </summary>
        public static void DeleteFile(string fileName, string message = "")
        {
            if (!File.Exists(fileName)) return;
            try
            {
                CheckFileNotLocked(fileName);
            }
            catch
            {
                // ignored
            }

            string s = "Deleting" + (!string.IsNullOrEmpty(message) ? " (" + message + ")" : "") + " file " + fileName + " failed: ";
            try
            {
                File.Delete(fileName);
            }
            catch (IOException ex)
            {
                throw new Exception("[IO]" + s + GetProcessesLockingFileInfo(ex, fileName));
            }
            catch (Exception ex)
            {
                throw new Exception($"{s}{ex}");
            }
        }

        /// <summary>
        /// The target is deleted first because File.Move on .NET Framework fails when the target
        /// exists.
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
                // ignored
            }

            string s = "Moved file " + Path.GetFileName(sourceFile) + " to " + Path.GetFileName(targetFile) + " failed: ";
            try
            {
                File.Move(sourceFile, targetFile);
            }
            catch (IOException ex)
            {
                throw new Exception("[IO]" + s + GetProcessesLockingFileInfo(ex, sourceFile));
            }
            catch (Exception ex)
            {
                throw new Exception($"{s}{ex}");
            }
        }

        /// <summary>
        /// Overwrites an existing target. The wait applies to the target file.
        /// </summary>
        public static void FileCopy(string sourceFile, string targetFile)
        {
            try
            {
                CheckFileNotLocked(targetFile);
            }
            catch
            {
                // ignored
            }

            string s = "Copied file " + Path.GetFileName(sourceFile) + " to " + Path.GetFileName(targetFile) + " failed: ";
            try
            {
                File.Copy(sourceFile, targetFile, true);
            }
            catch (IOException ex)
            {
                throw new Exception("[IO]" + s + GetProcessesLockingFileInfo(ex, sourceFile));
            }
            catch (Exception ex)
            {
                throw new Exception($"{s}{ex}");
            }
        }

        /// <summary>
        /// Checks up to MaxAttempt + 1 times with 500 ms between them, about 2.5 s at most. It
        /// returns as soon as the file is missing or unlocked, and otherwise throws naming the
        /// blocker.
        /// </summary>
        public static void CheckFileNotLocked(string fileName)
        {
            int count = 0;
            while (count <= MaxAttempt)
            {
                if (!File.Exists(fileName)) break;
                Process process = GetProcessesLockingFile(fileName);
                if (process == null) break;
                if (count < MaxAttempt)
                {
                    count++;
                    Thread.Sleep(500);
                    // check again
                    continue;
                }

                // blocked by the current process or by another process
                Process curProcess = Process.GetCurrentProcess();
                // "Self" means this process still holds a handle. MainModule can throw for
                // processes this one may not inspect.
                string blocking = process.Id == curProcess.Id
                    ? "Self"
                    : $"{process.ProcessName} ({process.MainModule?.FileName})";
                throw new Exception($"{fileName} blocked by: {blocking}");
            }
        }

        /// <summary>
        /// Returns the exception message, extended with the locking process when one is found. A
        /// failed lookup falls back to the plain message.
        /// </summary>
        public static string GetProcessesLockingFileInfo(Exception ex, string path)
        {
            Process process;
            try
            {
                process = GetProcessesLockingFile(path);
            }
            catch
            {
                return ex.Message;
            }
            if (process == null) return ex.Message;
            Process curProcess = Process.GetCurrentProcess();
            string blocking;
            try
            {
                blocking = process.Id == curProcess.Id
                    ? "Self"
                    : $"{process.ProcessName} ({process.MainModule?.FileName})";
            }
            catch
            {
                return ex.Message;
            }
            return $"{ex.Message}. Blocked by: {blocking}.";
        }

        /// <summary>
        /// Returns the first process holding the file, or null when none is found or any Restart
        /// Manager step fails. The session is always ended.
        /// </summary>
        public static Process GetProcessesLockingFile(string path)
        {
            // Each call uses a fresh key so concurrent sessions never collide.
            var sessionKey = Guid.NewGuid().ToString();
            int resultStartSession = RmStartSession(out var sessionHandle, 0, sessionKey);
            // No session was opened, so there is nothing to end.
            if (resultStartSession != 0) return null;

            try
            {
                const int noOfFiles = 1;
                const uint noOfResources = 0;
                uint lpdwRebootReasons = RmRebootReasonNone;

                string[] resources = {path};
                
                var resultRmRegisterResources =
                    RmRegisterResources(sessionHandle, noOfFiles, resources, noOfResources, null, 0, null);
                if (resultRmRegisterResources != 0) throw new Exception("Could not register resource.");

                const int errorMoreData = 234;
                uint pnProcInfo = 0;

                // The first call passes no buffer. 234 (ERROR_MORE_DATA) means at least one holder
                // exists, and pnProcInfoNeeded gives their count.
                resultStartSession = RmGetList(sessionHandle, out var pnProcInfoNeeded, ref pnProcInfo, null,
                    ref lpdwRebootReasons);
                switch (resultStartSession)
                {
                    case errorMoreData:
                        // Create an array to store the process results
                        return EnumerateProcesses(pnProcInfoNeeded, sessionHandle, lpdwRebootReasons).FirstOrDefault();
                    // Zero means no process holds the file, so null is returned after the session
                    // ends.
                    case 0:
                        break;
                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                RmEndSession(sessionHandle);
            }

            return null;
        }

        /// <summary>
        /// Second RmGetList call with an array sized from the first. If more holders appeared in
        /// between, it fails and the caller's catch returns null.
        /// </summary>
        private static System.Collections.Generic.List<Process> EnumerateProcesses(uint pnProcInfoNeeded, uint handle,
            uint lpdwRebootReasons)
        {
            var processes = new System.Collections.Generic.List<Process>(10);

            var processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];

            var pnProcInfo = pnProcInfoNeeded;
            if (RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons) != 0)
                throw new Exception("Could not list processes locking resource.");

            for (var i = 0U; i < pnProcInfo; i++)
            {
                try
                {
                    // A process that exited after being listed is skipped.
                    processes.Add(Process.GetProcessById(processInfo[i].Process.dwProcessId));
                }
                // catch the error -- in case the process is no longer running
                catch (ArgumentException)
                {
                }
            }

            return processes;
        }
    }
}
