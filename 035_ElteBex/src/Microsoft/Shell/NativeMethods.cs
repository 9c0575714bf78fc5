/*
 * Wraps the shell's CommandLineToArgvW to split a command line into arguments the way Windows
 * does. The native call returns one block that holds an array of string pointers. Each pointer is
 * read at index times pointer size and copied into a managed string. The block is freed in
 * finally, and a null result throws Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Shell
{
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        /// <summary>
        /// Shape of a window-message hook: it returns the message result and uses handled to say
        /// whether it consumed the message.
        /// </summary>
        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);

        #region WinApi

        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        private static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr _LocalFree(IntPtr hMem);

        #endregion

        public static string[] CommandLineToArgvW(string cmdLine)
        {
            var argvPtr = IntPtr.Zero;
            try
            {
                argvPtr = _CommandLineToArgvW(cmdLine, out var count);
                if (argvPtr == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                var args = new string[count];
                for (var index = 0; index < count; index++)
                {
                    // On a 64-bit process, for example, the third argument's pointer is read at
                    // offset 2 × 8 = 16 bytes.
                    var argPtr = Marshal.ReadIntPtr(argvPtr, index * Marshal.SizeOf(typeof(IntPtr)));
                    args[index] = Marshal.PtrToStringUni(argPtr);
                }

                return args;
            }
            finally
            {
                // Runs on every path, including after the throw, when argvPtr is still zero.
                _LocalFree(argvPtr);
            }
        }
    }
}
