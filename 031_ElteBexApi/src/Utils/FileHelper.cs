/*
 * Copies one file into place and, when asked, registers it as a type library or COM component,
 * reporting through a log callback and an error list. CopyFile compares sizes and then contents,
 * so identical targets are skipped. A differing target is deleted and copied afresh through
 * FileServices, which first waits for locks to clear. The class also declares kernel32 imports for
 * moving files, for WOW64 file-system redirection and for turning error codes into system message
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ElteBex.Api.Visual;

namespace ElteBex.Api.Utils
{
    public static class FileHelper
    {
        #region With locked files

        /// <summary>
        /// GetSystemMessage passes only the ALLOCATE_BUFFER, IGNORE_INSERTS and FROM_SYSTEM flags.
        /// </summary>
        [Flags]
        private enum FormatMessageFlags : uint
        {
            FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100,
            FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200,
            FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000,
            FORMAT_MESSAGE_ARGUMENT_ARRAY = 0x00002000,
            FORMAT_MESSAGE_FROM_HMODULE = 0x00000800,
            FORMAT_MESSAGE_FROM_STRING = 0x00000400
        }

        [DllImport("kernel32.dll")]
        private static extern uint GetLastError();

        /// <summary>
        /// Values are single bits, so flags can be OR-ed together, e.g. ReplaceExisting |
        /// WriteThrough = 9.
        /// </summary>
        [Flags]
        public enum MoveFileFlags
        {
            None = 0,
            ReplaceExisting = 1,
            CopyAllowed = 2,
            DelayUntilReboot = 4,
            WriteThrough = 8,
            CreateHardlink = 16,
            FailIfNotTrackable = 32
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        /// <summary>
        /// The ref argument receives the value that must later be passed to
        /// Wow64RevertWow64FsRedirection to restore redirection on the same thread.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError=true)]
        public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);


        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int FormatMessage(FormatMessageFlags dwFlags, IntPtr lpSource, uint dwMessageId,
            uint dwLanguageId, ref IntPtr lpBuffer, uint nSize, IntPtr Arguments);

        /// <summary>
        /// FormatMessage allocates the text buffer itself because of ALLOCATE_BUFFER, so the
        /// pointer is freed with LocalFree after the string is copied out. The import has no
        /// CharSet, so C# binds the ANSI variant, which matches PtrToStringAnsi.
        /// </summary>
        private static string GetSystemMessage(uint errorCode)
        {
            try
            {
                IntPtr msgLP = IntPtr.Zero;
                int count = FormatMessage(
                    FormatMessageFlags.FORMAT_MESSAGE_ALLOCATE_BUFFER | FormatMessageFlags.FORMAT_MESSAGE_IGNORE_INSERTS |
                    FormatMessageFlags.FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, errorCode, 0x0, ref msgLP, 0, IntPtr.Zero);

                if (count == 0)
                {
                    // This only gives a meaningful code because the FormatMessage import sets
                    // SetLastError = true.
                    int err = Marshal.GetLastWin32Error();
                    return "Unable to get error code string from System - Error " + err;
                }

                string returnVal = Marshal.PtrToStringAnsi(msgLP);
                msgLP = LocalFree(msgLP);
                return returnVal;
            }
            catch (Exception ex)
            {
                return "Unable to get error code string from System -> " + UpdateUtils.InnerMessage(ex);
            }
        }


        /// <summary>
        /// Any exception, such as a missing or unreadable file, yields false, so callers treat the
        /// files as different rather than failing.
        /// </summary>
        public static bool IsFilesEqual(string file1, string file2)
        {
            try
            {
                FileInfo fileInfo1 = new FileInfo(file1);
                FileInfo fileInfo2 = new FileInfo(file2);
                return FilesContentsAreEqual(fileInfo1, fileInfo2);
            }
            catch
            {
                return false;
            }
        }
        private static bool FilesContentsAreEqual(FileInfo fileInfo1, FileInfo fileInfo2)
        {
            bool result;
            // Differing lengths settle the answer without opening either file.
            if (fileInfo1.Length != fileInfo2.Length)
            {
                result = false;
            }
            else
            {
                using (var file1 = fileInfo1.OpenRead())
                {
                    using (var file2 = fileInfo2.OpenRead())
                    {
                        result = StreamsContentsAreEqual(file1, file2);
                    }
                }
            }
            return result;
        }

        private static bool StreamsContentsAreEqual(Stream stream1, Stream stream2)
        {
            // 8192-byte buffers, compared as 1024 eight-byte words.
            const int bufferSize = 1024 * sizeof(Int64);
            var buffer1 = new byte[bufferSize];
            var buffer2 = new byte[bufferSize];
            while (true)
            {
                int count1 = stream1.Read(buffer1, 0, bufferSize);
                int count2 = stream2.Read(buffer2, 0, bufferSize);
                // Both reads are expected to return equal counts; a zero count on both means both
                // streams ended together with no mismatch.
                if (count1 != count2)
                {
                    return false;
                }
                if (count1 == 0)
                {
                    return true;
                }
                // Partial words round up: count1 = 10 gives 2 words, and the second word takes in
                // buffer bytes 10–15, which lie past what this read returned.
                int iterations = (int)Math.Ceiling((double)count1 / sizeof(Int64));
                for (int i = 0; i < iterations; i++)
                {
                    if (BitConverter.ToInt64(buffer1, i * sizeof(Int64)) != BitConverter.ToInt64(buffer2, i * sizeof(Int64)))
                    {
                        return false;
                    }
                }
            }
        }
        /// <summary>
        /// Outcomes: a missing source gives false with an error; a missing target is copied
        /// directly; identical contents give true with skipped set. Otherwise the target is deleted
        /// and the source copied again. If the delete fails, it returns false with error left
        /// empty.
        /// </summary>
        private static bool CopyFile(string flSource, string flTarget, out string error, out bool skipped)
        {
            error = string.Empty;
            skipped = false;

            if (!File.Exists(flSource))
            {
                error = "No file '" + flSource + "'";
                return false;
            }

            if (!File.Exists(flTarget)) // No copy
            {
                try
                {
                    // FileCopy waits up to five 500 ms retries for the target to be unlocked, then
                    // copies with overwrite and wraps any failure in an Exception.
                    FileServices.FileCopy(flSource, flTarget);
                    return true;
                }
                catch (Exception ex)
                {
                    error = UpdateUtils.InnerMessage(ex);
                    return false;
                }
            }

            if (IsFilesEqual(flSource, flTarget)) // Equal files
            {
                skipped = true;
                return true;
            }

            var deleted = false;
            try
            {
                FileServices.DeleteFile(flTarget);
                // The delete counts as done only if the target is actually gone, whatever
                // DeleteFile reports.
                deleted = !File.Exists(flTarget);
            }
            catch (Exception)
            {
                // ignored
            }

            if (deleted)
            {
                try
                {
                    FileServices.FileCopy(flSource, flTarget);
                    // A copy that returns without error but leaves no target is still reported as
                    // a failure.
                    if (File.Exists(flTarget))
                        return true;
                    error = "busy with the system";
                }
                catch (Exception ex)
                {
                    error = UpdateUtils.InnerMessage(ex);
                }
            }
            return false;
        }

        public static void ProcessingSysFile(string file, string dstFileName, bool isRegistered, List<string> errors, 
            Delegates.Add2Log cbAdd2Log)
        {
            // Copy errors are only logged, not added to errors; an empty error, such as a failed
            // delete, is logged nowhere.
            if (CopyFile(file, dstFileName, out var error, out var skipped))
            {
                if (skipped) return;
                cbAdd2Log?.Invoke(Path.GetFileName(file), true);
                if (!isRegistered) return;
                // Lowercasing lets ".TLB" match; any extension that ends in "tlb" takes the
                // type-library branch.
                var ext = Path.GetExtension(file).ToLower();
                if (ext.EndsWith("tlb"))
                {
                    // type library
                    if (!RegAsmHelper.RegisterTypeLib(dstFileName, out error))
                    {
                        // The List<string> extension from Delegates both stores the message and
                        // echoes it to the log.
                        errors.Add($"  register '{dstFileName}' error: {error}", cbAdd2Log);
                    }
                    else
                    {
                        cbAdd2Log?.Invoke($"  registered '{dstFileName}'", true);
                    }
                }
                else
                {
                    // component of assembly
                    if (!ComRegister.RegisterCom(dstFileName, out error))
                    {
                        errors.Add($"  register '{dstFileName}' error: {error}", cbAdd2Log);
                    }
                    else
                    {
                        cbAdd2Log?.Invoke($"  registered '{dstFileName}'", true);
                    }

                }
            }
            else if (!string.IsNullOrEmpty(error))
                cbAdd2Log?.Invoke($"  copy '{dstFileName}' error: {error}", true);
        }


        #endregion
    }
}
