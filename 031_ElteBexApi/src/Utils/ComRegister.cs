/*
 * Both public methods go through CallServer, which loads the library, finds the named export and
 * calls it through a StdCall delegate. It returns true only when that call returns zero. Each
 * failure becomes a false return with text in error, and once loaded the library is freed on every
 * path.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ElteBex.Api.Utils
{
    /// <summary>
    /// Does what regsvr32 does for a native COM server: loads the library and calls its
    /// DllRegisterServer or DllUnregisterServer. Needs Windows.
    /// </summary>
    public static class ComRegister
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int DllServerProc();

        /// <summary>
        /// SetLastError keeps the failure code so that Marshal.GetLastWin32Error below can read it.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        /// <summary>
        /// Ansi, because kernel32 exports GetProcAddress only with an ANSI name argument.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr module, string procName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr module);

        public static bool RegisterCom(string path, out string error)
        {
            return CallServer(path, "DllRegisterServer", out error);
        }

        public static bool UnregisterCom(string path, out string error)
        {
            return CallServer(path, "DllUnregisterServer", out error);
        }

        private static bool CallServer(string path, string procName, out string error)
        {
            error = string.Empty;
            IntPtr module = IntPtr.Zero;
            try
            {
                module = LoadLibrary(path);
                if (module == IntPtr.Zero)
                {
                    error = "LoadLibrary: " + new Win32Exception(Marshal.GetLastWin32Error()).Message;
                    return false;
                }

                IntPtr proc = GetProcAddress(module, procName);
                if (proc == IntPtr.Zero)
                {
                    error = procName + " not found";
                    return false;
                }

                int hr = ((DllServerProc)Marshal.GetDelegateForFunctionPointer(proc, typeof(DllServerProc)))();
                // Only 0 counts as success, so any other HRESULT, including 1, fails. For example,
                // -2147467259 prints as 0x80004005.
                if (hr != 0)
                {
                    error = string.Format("{0} error: 0x{1:X8}", procName, hr);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // This also catches failures thrown while marshaling the delegate or running the
                // export.
                error = procName + " error: " + UpdateUtils.InnerMessage(ex);
                return false;
            }
            finally
            {
                // Runs after each return above, so a loaded library is released even when the call
                // fails.
                if (module != IntPtr.Zero)
                {
                    FreeLibrary(module);
                }
            }
        }
    }
}
