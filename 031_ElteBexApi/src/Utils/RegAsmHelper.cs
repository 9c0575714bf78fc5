/*
 * Registers and unregisters a managed assembly for COM use. AssemblyRegistration first records the
 * assembly's classes through RegistrationServices. It then exports a .tlb file next to the
 * assembly with TypeLibConverter and registers that file through the Oleaut32 RegisterTypeLib
 * import. AssemblyUnRegistration undoes both steps in the same order. Each step catches its own
 * exceptions and reports failure as false plus an error string, and the && chain stops at the
 * first step that fails. The exporter flags and SYSKIND follow the operating system's bitness from
 * Is32Bits.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;

namespace ElteBex.Api.Utils {
    public static class RegAsmHelper {
        /// <summary>
        /// Modes passed to LoadTypeLibEx; RegisterTypeLib(string, out string) uses REGKIND_REGISTER
        /// so that loading the library also registers it.
        /// </summary>
        public enum REGKIND {
            REGKIND_DEFAULT = 0,
            REGKIND_REGISTER = 1,
            REGKIND_NONE = 2
        }

        /// <summary>
        /// Notification sink handed to ConvertAssemblyToTypeLib; it is built once in the static
        /// constructor and shared by every export.
        /// </summary>
        private static readonly ITypeLibExporterNotifySink MpiTypeLibExporterNotifySink;

        /// <summary>
        /// Activator passes false as the single constructor argument, so ConversionEventHandler
        /// needs a constructor that accepts it.
        /// </summary>
        static RegAsmHelper() {
            MpiTypeLibExporterNotifySink = (ITypeLibExporterNotifySink)Activator.CreateInstance(
                typeof(ConversionEventHandler), new object[] { false });
        }

        /// <summary>
        /// Returns the HRESULT as a uint instead of throwing; zero means success, as
        /// PerformTypeLibCreationAndRegistration checks.
        /// </summary>
        [DllImport("Oleaut32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "RegisterTypeLib")]
        public static extern uint RegisterTypeLib(ITypeLib tlib, string szFullPath, string szHelpDir);

        [DllImport("Oleaut32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "UnRegisterTypeLib")]
        public static extern uint UnRegisterTypeLib(ref Guid libID, ushort wVerMajor, ushort wVerMinor, int lcid, System.Runtime.InteropServices.ComTypes.SYSKIND syskind);

        [DllImport("Oleaut32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "LoadTypeLibEx")]
        public static extern uint LoadTypeLibEx(string szFullPath, REGKIND regkind, out ITypeLib tlib);

        /// <summary>
        /// With PreserveSig = false a failing HRESULT is raised as an exception, which the public
        /// LoadTypeLib overload catches as COMException.
        /// </summary>
        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false, EntryPoint = "LoadTypeLib")]
        private static extern void LoadTypeLib([MarshalAs(UnmanagedType.LPWStr)] string fileName, [MarshalAs(UnmanagedType.Interface)] out ITypeLib typeLib);


        /// <summary>
        /// A file counts as a .NET assembly only when GetAssemblyName can read its manifest; any
        /// exception, such as for a native DLL or a missing file, gives false.
        /// </summary>
        public static bool IsNetLibrary(string fileName) {
            try {
                AssemblyName.GetAssemblyName(fileName);
                return true;
            } catch (BadImageFormatException) {
            } catch (FileLoadException) {
            } catch (Exception) { }

            return false;
        }

        /// <summary>
        /// If loading throws a COMException, the method returns null and error holds the inner
        /// message; other exception types reach the caller.
        /// </summary>
        public static ITypeLib LoadTypeLib(string tlbFileName, out string error) {
            error = string.Empty;
            ITypeLib tlb = null;
            try {
                LoadTypeLib(tlbFileName, out tlb);
                return tlb;
            } catch (COMException ex) {
                error = UpdateUtils.InnerMessage(ex);
            }

            return tlb;
        }

        /// <summary>
        /// Success needs both a zero HRESULT and a non-null library; otherwise error carries the
        /// HRESULT formatted in decimal.
        /// </summary>
        public static bool RegisterTypeLib(string tlbFileName, out string error) {
            error = string.Empty;
            try {
                var hr = LoadTypeLibEx(tlbFileName, REGKIND.REGKIND_REGISTER, out ITypeLib tlb);
                if (hr == 0 && tlb != null)
                    return true;
                error = String.Format("{0} error: {1}", "RegisterTypeLib", hr);
            } catch (Exception ex) {
                error = "RegisterTypeLib error: " + UpdateUtils.InnerMessage(ex);
            }

            return false;
        }

        /// <summary>
        /// Only the operating system's bitness is checked, not the bitness of the current process.
        /// </summary>
        public static bool Is32Bits() {
            return !Environment.Is64BitOperatingSystem;
        }
        /// <summary>
        /// The type library is exported only after assembly registration succeeds; error holds the
        /// message from whichever step ran last.
        /// </summary>
        public static bool AssemblyRegistration(string strTargetAssemblyFilePath, bool bCodeBase, out string error) {
            return PerformAssemblyRegistration(strTargetAssemblyFilePath, bCodeBase, out error) &&
                   PerformTypeLibCreationAndRegistration(strTargetAssemblyFilePath, out error);
        }

        public static bool AssemblyUnRegistration(string strTargetAssemblyFilePath, bool bCodeBase, out string error) {
            return PerformAssemblyUnregistration(strTargetAssemblyFilePath, out error) &&
                PerformTypeLibUnRegistration(strTargetAssemblyFilePath, out error);
        }

        /// <summary>
        /// ComImport view of the COM ICreateTypeLib interface, so its methods must keep the native
        /// vtable order. The export result is cast to it so SaveAllChanges can write the .tlb to
        /// disk.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00020406-0000-0000-C000-000000000046")
        ]
        public interface ICreateTypeLib {
            [return: MarshalAs(UnmanagedType.Interface)]
            IntPtr CreateTypeInfo([MarshalAs(UnmanagedType.LPWStr)] string szName, [MarshalAs(UnmanagedType.I4)] System.Runtime.InteropServices.ComTypes.TYPEKIND tkind);

            void SetName([MarshalAs(UnmanagedType.LPWStr)] string szName);

            void SetVersion(short wMajorVerNum, short wMinorVerNum);

            void SetGuid(ref Guid guid);

            void SetDocString([MarshalAs(UnmanagedType.LPWStr)] string szDoc);

            void SetHelpFileName([MarshalAs(UnmanagedType.LPWStr)] string szHelpFileName);

            void SetHelpContext(int dwHelpContext);

            void SetLcid(int lcid);

            void SetLibFlags(uint uLibFlags);

            void SaveAllChanges();
        }

        /// <summary>
        /// With bCodeBase set, SetCodeBase also records the assembly's file location in the
        /// registration; a false result from RegisterAssembly becomes a formatted error.
        /// </summary>
        private static bool PerformAssemblyRegistration(string strTargetAssemblyFilePath, bool bCodeBase, out string error) {
            error = string.Empty;
            try {
                var regSrv = new RegistrationServices();
                var fileAssembly = Assembly.LoadFrom(strTargetAssemblyFilePath);
                var dwFlags = bCodeBase ? AssemblyRegistrationFlags.SetCodeBase : AssemblyRegistrationFlags.None;
                var ok= regSrv.RegisterAssembly(fileAssembly, dwFlags);
                if (!ok)
                    error= string.Format("Failed to register assembly [{0:S}].", strTargetAssemblyFilePath);
                return ok;
            } catch (Exception e) {
                error = "PerformAssemblyRegistration exception: [" + UpdateUtils.InnerMessage(e) + "].";
                return false;
            }

        }

        private static bool PerformTypeLibCreationAndRegistration(string strTargetAssemblyFilePath, out string error) {
            error = string.Empty;
            try {
                var directory = Path.GetDirectoryName(strTargetAssemblyFilePath);
                var fileName = Path.GetFileNameWithoutExtension(strTargetAssemblyFilePath);

                // The .tlb path sits beside the assembly with the extension swapped, so
                // C:\App\Foo.dll gives C:\App\Foo.tlb.
                var typeLibFilePath = String.Format(@"{0}\{1}.tlb", directory, fileName);

                var tlConverter = new TypeLibConverter();
                var fileAssembly = Assembly.LoadFrom(strTargetAssemblyFilePath);
                // Exporter flags request 32-bit type info on a 32-bit operating system and 64-bit
                // otherwise.
                var eventHandler = Is32Bits() ? TypeLibExporterFlags.ExportAs32Bit :
                                                TypeLibExporterFlags.ExportAs64Bit;

                var ctl = (ICreateTypeLib)tlConverter.ConvertAssemblyToTypeLib(fileAssembly, typeLibFilePath,
                                                                               eventHandler, MpiTypeLibExporterNotifySink);
                // The conversion builds the library in memory; SaveAllChanges writes it to
                // typeLibFilePath before the library is registered.
                ctl.SaveAllChanges();

                // The saved library is registered through the Oleaut32 import; a nonzero HRESULT
                // goes into error and the method returns false.
                var rtl = RegisterTypeLib(ctl as ITypeLib, typeLibFilePath, null);
                if (rtl != 0) {
                    error = string.Format("Failed to register TypeLib File [{0:S}]. Error code : [{1:D}]",
                                                          typeLibFilePath, rtl);
                    return false;
                }
                return true;
            } catch (Exception e) {
                error = "PerformTypeLibCreationAndRegistration exception: [" + UpdateUtils.InnerMessage(e) + "].";
                return false;
            }

        }

        /// <summary>
        /// Removes the class registration that RegisterAssembly wrote; a false result becomes a
        /// formatted error.
        /// </summary>
        private static bool PerformAssemblyUnregistration(string strTargetAssemblyFilePath, out string error) {
            error = string.Empty;
            try {
                var regSrv = new RegistrationServices();
                var fileAssembly = Assembly.LoadFrom(strTargetAssemblyFilePath);
                var ok=regSrv.UnregisterAssembly(fileAssembly);
                if (!ok)
                    error= string.Format("Failed to unregister assembly [{0:S}].", strTargetAssemblyFilePath);
                return ok;
            } catch (Exception e) {
                error = "PerformAssemblyUnregistration exception: [" + UpdateUtils.InnerMessage(e) + "].";
                return false;
            }
        }

        private static bool PerformTypeLibUnRegistration(string strTargetAssemblyFilePath, out string error) {
            try {
                var fileAssembly = Assembly.LoadFrom(strTargetAssemblyFilePath);
                var version = fileAssembly.GetName().Version;
                var guidAttribute = (GuidAttribute)fileAssembly.GetCustomAttributes(typeof(GuidAttribute), false)[0];

                var guid = new Guid(guidAttribute.Value);
                var sys = Is32Bits() ? System.Runtime.InteropServices.ComTypes.SYSKIND.SYS_WIN32 :
                                       System.Runtime.InteropServices.ComTypes.SYSKIND.SYS_WIN64;
                var rtl = UnRegisterTypeLib(ref guid, (UInt16)version.Major, (UInt16)version.Minor, 0, sys);
                if (rtl != 0) {
                    error = string.Format("Failed to unregister TypeLib File for assembly [{0:S}]. Error code : [{1:D}]",
                                          strTargetAssemblyFilePath, rtl);
                    return false;
                }
                error = string.Empty;
                return true;
            } catch (Exception e) {
                error = "PerformTypeLibUnRegistration exception: [" + UpdateUtils.InnerMessage(e) + "].";
                return false;
            }
        }
    }
}
