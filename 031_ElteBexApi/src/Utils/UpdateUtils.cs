/*
 * Static helpers for install and update work: they create and hide install folders, find running
 * copies of given executables, binary-serialize objects, and copy, clear and measure directories.
 * They also pack an install script's files into a zip and gather machine facts such as disks, OS,
 * CPU, memory, public IP, MAC address and SQL Server service state. The only shared state is the
 * read-only Urls list. Several methods catch their own exceptions and return an empty, zero, false
 * or placeholder value instead of throwing. ZipMakeFromScript relies on Serialize2File, and
 * GetSystemDiskInfo calls DiskMediaType and GetTotalFreeSpace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;

using Microsoft.VisualBasic.Devices;

using ElteBex.Api.Install;
using ElteBex.Api.Install.FileDesc;
using static ElteBex.Api.Visual.Delegates;

using FileInfo = System.IO.FileInfo;

namespace ElteBex.Api.Utils
{
    public static class UpdateUtils
    {
        // =====================================================================
        public static bool UniversalOfficeInstalled()
        {
            // True only when the folder and the executable inside it both exist; a folder without
            // the executable counts as not installed.
            return Directory.Exists(Constants.UniversalCprPath) &&
                   File.Exists(Path.Combine(Constants.UniversalCprPath, "Universal Scheduling.exe"));
        }

        // =====================================================================
        public static void CheckInstallPath(bool isServer)
        {
            // The install folder is hidden on every call, even when it already existed, so a
            // visible folder from earlier becomes hidden here.
            if (!Directory.Exists(Constants.UoInstallPath))
                Directory.CreateDirectory(Constants.UoInstallPath);

            HideDirectory(Constants.UoInstallPath);

            // если мы на сервере, то нужно создать папку Данные и SQL
            if (!isServer) return;

            // Both folders are created before either is hidden, because HideDirectory skips a path
            // that does not exist.
            if (!Directory.Exists(Constants.UoDataPath))
                Directory.CreateDirectory(Constants.UoDataPath);

            if (!Directory.Exists(Constants.UoSqlPath))
                Directory.CreateDirectory(Constants.UoSqlPath);

            HideDirectory(Constants.UoDataPath);
            HideDirectory(Constants.UoSqlPath);
        }

        // =====================================================================
        public static void HideFile(string fileName)
        {
            // Missing files are ignored. A file that is already hidden is left alone, so the
            // System flag is added only together with Hidden on a file that was visible.
            if (!File.Exists(fileName)) return;

            var at = File.GetAttributes(fileName);
            if (at.HasFlag(FileAttributes.Hidden)) return;

            File.SetAttributes(fileName, at | FileAttributes.System | FileAttributes.Hidden);
        }

        // =====================================================================
        private static void HideDirectory(string pathName)
        {
            // Unlike HideFile, this adds Hidden and System even when the folder is already hidden;
            // missing folders are ignored.
            if (!Directory.Exists(pathName))
            {
                return;
            }

            var dir = new DirectoryInfo(pathName);
            dir.Attributes |= FileAttributes.Hidden | FileAttributes.System;
        }

        // =====================================================================
        public static bool IsEmpty(this Version version)
        {
            return version == null || version is { Major: 0, Minor: 0 };
        }

        // =====================================================================
        public static string SqlVersion(this Version version)
        {
            // Maps a SQL Server major version to a release-year label, so 15.0.2000 gives "2019".
            // An unlisted major of 8 or above gives "20XX" and anything below 8 gives "SOLD". A
            // null version throws here, unlike IsEmpty.
            switch (version.Major)
            {
                case 8:
                    return "2000";
                case 9:
                    return "2005";
                case 10:
                    return "2008";
                case 11:
                    return "2012";
                case 12:
                    return "2014";
                case 13:
                    return "2016";
                case 14:
                    return "2017";
                case 15:
                    return "2019";
                case 16:
                    return "2022";
                case 17:
                    return "2025";
                case 18:
                    return "2025";
                default:
                    return version.Major >= 8 ? "20XX" : "SOLD";
            }
        }

        // =====================================================================
        // My Process methods
        // =====================================================================

        public static Process[] GetAllEnabledProcess()
        {
            // Keeps only processes whose main module path can be read. Reading MainModule throws
            // for processes this process may not inspect, and such processes are dropped instead
            // of failing the whole list. If enumeration itself fails, an empty array is returned.
            try
            {
                return Process.GetProcesses()
                    .Where(p =>
                    {
                        try
                        {
                            return !string.IsNullOrEmpty(p.MainModule?.FileName);
                        }
                        catch
                        {
                            // ignored
                            return false;
                        }
                    })
                    .ToArray();
            }
            catch (Exception)
            {
                return new Process[] { };
            }
        }

        // =====================================================================
        private static Process[] GetEnabledProcess(string[] names)
        {
            try
            {
                // Matches on the process name, which is the file name without extension, ignoring
                // case, so the name "Foo" picks up foo.exe running from any folder.
                return GetAllEnabledProcess()
                    .Where(p => names.Any(n => n.Equals(p.ProcessName, StringComparison.InvariantCultureIgnoreCase)))
                    .ToArray();
            }
            catch (Exception)
            {
                return new Process[] { };
            }
        }

        // =====================================================================
        public static Process[] GetMyProcesses(string[] myExeFiles)
        {
            // Two-stage match: a name filter built from each path first (C:\App\Foo.exe gives
            // "Foo"), then an exact, case-insensitive comparison of the full path against each
            // candidate's main module, so a Foo.exe running from another folder is left out.
            var procList = new List<Process>();

            try
            {
                var processes = GetEnabledProcess(myExeFiles.Select(f => Path.GetFileNameWithoutExtension(Path.GetFileName(f))).ToArray());

                // Processes are added once per matching path, so a path listed twice in myExeFiles
                // adds its processes twice.
                foreach (var exeFileName in myExeFiles)
                {
                    var process = processes.Where(p =>
                    {
                        try
                        {
                            return exeFileName.Equals(p.MainModule?.FileName, StringComparison.InvariantCultureIgnoreCase);
                        }
                        catch
                        {
                            // ignored
                            return false;
                        }
                    }).ToArray();

                    foreach (var p in process)
                        procList.Add(p);
                }

                return procList.ToArray();
            }
            catch (Exception)
            {
                // Gives null on failure, unlike the empty arrays of the helpers it calls, so
                // callers must check for null.
                return null;
            }
        }

        // =====================================================================
        // Serializer methods
        // =====================================================================

        public static void Serialize2File(object objTarget, string fileName)
        {
            // BinaryFormatter requires objTarget's type and every object it reaches to be
            // serializable. OpenOrCreate does not truncate, so ZipMakeFromScript deletes its
            // target file first and the stream starts on an empty file.
            IFormatter formatter = new BinaryFormatter();

            using (Stream stream = new FileStream(fileName, FileMode.OpenOrCreate))
            {
                formatter.Serialize(stream, objTarget);
            }
        }

        // =====================================================================
        public static object DeserializeFromFile(string fileName)
        {
            IFormatter formatter = new BinaryFormatter();

            // Opens the file read-only and returns the whole object graph as object; the caller
            // casts it to the serialized type.
            using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return formatter.Deserialize(stream);
            }
        }

        // =====================================================================
        public static object DeserializeFromStream(Stream stream)
        {
            IFormatter formatter = new BinaryFormatter();

            // Reads from the stream's current position and leaves the stream open, so its owner
            // must dispose it.
            return formatter.Deserialize(stream);
        }

        // =====================================================================
        // File methods
        // =====================================================================

        public static bool ClearDirectory(string path, bool recursive)
        {
            try
            {
                // Deletes the files in path but keeps path itself. With recursive, each subfolder
                // is emptied through this same method and then deleted. Any exception, including a
                // missing path, stops the work and returns false, and files already deleted stay
                // deleted.
                var dir = new DirectoryInfo(path);

                foreach (var file in dir.EnumerateFiles())
                {
                    FileServices.DeleteFile(file.FullName);
                }

                if (!recursive)
                    return true;

                foreach (var d in dir.EnumerateDirectories())
                {
                    ClearDirectory(d.FullName, true);
                    // The result of the recursive call is ignored here. Delete(true) then removes
                    // the folder and anything still inside it, and throws if it cannot.
                    d.Delete(true);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // =====================================================================
        public static void CopyDirectory(string srcPath, string dstPath, bool withSubdirs)
        {
            // A missing source does nothing. The destination tree is created as needed, and each
            // file goes through FileServices.FileCopy under the same name.
            if (!Directory.Exists(srcPath))
                return;

            if (!Directory.Exists(dstPath))
                Directory.CreateDirectory(dstPath);

            var srcFiles = Directory.GetFiles(srcPath);

            foreach (var f in srcFiles)
            {
                var fName = Path.GetFileName(f);

                var dFile = Path.Combine(dstPath, fName);
                FileServices.FileCopy(f, dFile);
            }

            if (!withSubdirs)
                return;

            var dirs = Directory.GetDirectories(srcPath);

            foreach (var d in dirs)
            {
                var dInfo = new DirectoryInfo(d);
                var dirName = dInfo.Name;

                // Subfolders recurse with withSubdirs true, so the whole tree is copied:
                // src\a\b\x.txt goes to dst\a\b\x.txt.
                CopyDirectory(d, Path.Combine(dstPath, dirName), true);
            }
        }

        // =====================================================================
        public static long GetDirectorySize(string path)
        {
            // Totals the bytes of all files at any depth under path, and gives 0 for a missing
            // folder. A subfolder that cannot be read makes GetFiles throw, and that is not caught
            // here.
            if (!Directory.Exists(path))
            {
                return 0;
            }

            var dir = new DirectoryInfo(path);

            return dir.GetFiles("*.*", SearchOption.AllDirectories).Sum(f => f.Length);
        }

        // =====================================================================
        public static void CheckAccessControl(string dir)
        {
            // Reads the folder's security descriptor, translates its current owner SID to an
            // account name and sets that same account back as owner before writing the descriptor.
            // Translate throws when the SID maps to no account, and writing needs the right to
            // change owner; neither failure is caught.
            var directorySecurity = Directory.GetAccessControl(dir, AccessControlSections.All);

            var ntAccount = directorySecurity.GetOwner(typeof(SecurityIdentifier)).Translate(typeof(NTAccount));
            directorySecurity.SetOwner(ntAccount);

            Directory.SetAccessControl(dir, directorySecurity);
        }

        // =====================================================================
        public static bool ZipMakeFromScript(string zipFileName, MainScript mainScript, string tempXmlFile, UpdateStepInfo cbStepInfo, IncreaseProgress cbIncreaseProgress, out string error)
        {
            try
            {
                // Each unique source file is stored under a numeric entry name, "1", "2" and so
                // on, and that name is kept on its description object, which is later serialized
                // into indexes.bin. The step callback gets the file count once and the progress
                // callback gets 1 per file, so progress reaches that count when every file is
                // stored.
                var sources = mainScript.MakeDescriptSources();
                var increment = 1;

                // ZipArchiveMode.Create will not open an existing file, so an archive already at
                // zipFileName makes the method return false with that error.
                using (var archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
                {
                    // First zipping - unique files
                    cbStepInfo?.Invoke("Zip prepare", sources.UniqueFiles.Count);

                    foreach (var uFile in sources.UniqueFiles)
                    {
                        uFile.EntryName = $"{increment++}";

                        archive.CreateEntryFromFile(uFile.SourcePath, uFile.EntryName);
                        cbIncreaseProgress?.Invoke(1);
                    }

                    // Second zipping - indexes
                    var indexFileName = Path.Combine(Path.GetTempPath(), "indexes.bin");
                    // Deleting first makes Serialize2File start on an empty file, since its
                    // OpenOrCreate mode would leave the tail of a longer old file in place.
                    FileServices.DeleteFile(indexFileName);

                    // Clear source file name list
                    sources.ClearSources();
                    Serialize2File(sources, indexFileName);
                    // The fixed names indexes.bin and Install.xml cannot collide with the numeric
                    // names used for file entries.
                    archive.CreateEntryFromFile(indexFileName, "indexes.bin");

                    // Third zipping - Xml file
                    if (File.Exists(tempXmlFile))
                        archive.CreateEntryFromFile(tempXmlFile, "Install.xml");
                }

                // Success is reported only after the using block has closed the archive. A failure
                // returns the innermost exception message and leaves zipFileName in place.
                error = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.InnerMessage();
                return false;
            }
        }

        // =====================================================================
        // Disk info methods
        // =====================================================================

        private static DriveInfo[] GetDisks()
        {
            // Only ready fixed or RAM drives count; removable, network and optical drives and
            // drives without media are left out.
            return DriveInfo.GetDrives().Where(d => d.IsReady && (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Ram)).ToArray();
        }

        // =====================================================================
        public static DriveInfo GetDiskWithMaxTotalFreeSpace()
        {
            // Returns the drive with the most space available to the current user, or null when no
            // drive qualifies.
            return GetDisks().OrderByDescending(d => d.AvailableFreeSpace).FirstOrDefault();
        }

        // =====================================================================
        public static long GetTotalFreeSpace(string driveName)
        {
            // driveName must match DriveInfo.Name in its root form, such as "C:\", ignoring case;
            // "C:" without the backslash finds nothing. The result is in whole megabytes,
            // truncated, so 5,368,709,120 bytes gives 5120. Returns -1 when no qualifying drive
            // matches.
            var drives = GetDisks();

            foreach (var drive in drives)
            {
                if (drive.IsReady && drive.Name.ToUpper() == driveName.ToUpper())
                {
                    return drive.AvailableFreeSpace / 1024 / 1024;
                }
            }

            return -1;
        }

        // =====================================================================
        public static string GetSystemDiskInfo()
        {
            try
            {
                // The root, such as "C:\", is kept for the free-space lookup, while the WMI query
                // needs "C:" without the separator.
                var sysDrive = Path.GetPathRoot(Environment.SystemDirectory);
                var drive = sysDrive.TrimEnd(Path.DirectorySeparatorChar);

                var diskInfo = string.Empty;
                // Follows WMI associations from the logical disk to its partition and from that
                // partition to the physical drive, using only the first result at each step; both
                // breaks stop after the first match.
                var query = "ASSOCIATORS OF {Win32_LogicalDisk.DeviceID='" + drive + "'} WHERE ResultClass=Win32_DiskPartition";

                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (var bObj in searcher.Get())
                    {
                        var id = bObj["DeviceID"]?.ToString();

                        // ==================================
                        query = "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + id + "'} WHERE ResultClass=Win32_DiskDrive";

                        using (var pSearcher = new ManagementObjectSearcher(query))
                        {
                            foreach (var pBase in pSearcher.Get())
                            {
                                // Win32_DiskDrive.Index is passed on to match
                                // MSFT_PhysicalDisk.DeviceId in DiskMediaType; a missing index
                                // falls back to "0".
                                var sysDeviceId = pBase["Index"]?.ToString() ?? "0";

                                // Builds one line such as "type=SSD, model=..., interface=SCSI,
                                // free=51200 MByte". diskInfo stays empty when no partition or
                                // drive is found, and any WMI error returns an empty string.
                                diskInfo = $"type={DiskMediaType(sysDeviceId, (string)pBase["MediaType"])}, " +
                                     $"model={pBase["Model"]}, " +
                                     $"interface={pBase["InterfaceType"]}," +
                                     $" free={GetTotalFreeSpace(sysDrive)} MByte";
                                break;
                            }
                        }

                        break;
                    }
                }

                return diskInfo;
            }
            catch
            {
                return "";
            }
        }

        // =====================================================================
        private static string DiskMediaType(string sysDeviceId, string mediaType)
        {
            try
            {
                // Windows 8 or later ********************
                var scope = new ManagementScope(@"\\.\root\microsoft\windows\storage");

                var query = new ObjectQuery("SELECT * FROM MSFT_PhysicalDisk");

                using (var searcher = new ManagementObjectSearcher(query))
                {
                    scope.Connect();
                    searcher.Scope = scope;

                    foreach (var drive in searcher.Get())
                    {
                        var devId = (string)drive["DeviceId"];
                        // Only the physical disk whose DeviceId equals the Index from
                        // Win32_DiskDrive is used. The first match returns, and "Unknown" comes
                        // back when none matches.
                        if (devId.ToUpper() != sysDeviceId) continue;

                        // MediaTypes description:
                        //     0: Unspecified;
                        //     3: HDD;
                        //     4: SSD;
                        //     5: SCM;
                        var code = Convert.ToInt16(drive["MediaType"]);
                        string type;

                        // Codes 3, 4 and 5 get their own names; every other code becomes
                        // "Unspecified".
                        switch (code)
                        {
                            case 1:
                                type = "Unspecified";
                                break;
                            case 3:
                                type = "HDD";
                                break;
                            case 4:
                                type = "SSD";
                                break;
                            case 5:
                                type = "SCM";
                                break;
                            default:
                                type = "Unspecified";
                                break;
                        }

                        return type;
                    }
                }

                return "Unknown";
            }
            catch
            {
                return mediaType;
            }
        }

        // =====================================================================
        // PC PARAMETERS
        // =====================================================================

        public static bool NetInstalled(Version version)
        {
            // Compares the value from NetWorker.Get45PlusFromRegistry against version with >=, so
            // under Version ordering 4.8 satisfies a request for 4.7.2.
            return NetWorker.Get45PlusFromRegistry() >= version;
        }

        // =====================================================================
        public static bool NetCoreInstalled(Version version)
        {
            // A major version of 0 means nothing is required, so this returns true without
            // touching the disk.
            if (version.Major == 0)
                return true;

            const string dir = @"c:\Program Files\dotnet\sdk";
            // Looks for an SDK folder whose name starts with "Major.Minor", so 6.0 matches a
            // folder named 6.0.100. Only the fixed default install path is searched, and the test
            // is a plain text prefix.
            var versionStart = $"{version.Major}.{version.Minor}";

            return Directory.Exists(dir) && Directory.GetDirectories(dir).Any(d => Path.GetFileName(d).StartsWith(versionStart));
        }

        // =====================================================================
        private static readonly string[] Urls =
                                     {
                                            "https://ipv4.icanhazip.com/",
                                             "http://icanhazip.com",
                                             "http://ipinfo.io/ip",
                                             "https://api.ipify.org",
                                             "https://checkip.amazonaws.com/",
                                             "https://wtfismyip.com/text",
                                             "http://bot.whatismyipaddress.com/"
                                     };

        // =====================================================================
        public static string GetIp()
        {
            // Tries each service in Urls in order and returns the first response line containing a
            // dot, taken as an IPv4 address. A line with a colon is kept only from the first
            // service that offers one and is returned if no service yields a dotted line; with
            // neither, "unknown IPv4" comes back. Failed requests are skipped, so with no network
            // the whole list is tried before giving up.
            var res = "";

            var wc = new WebClient();

            foreach (var url in Urls)
            {
                try
                {
                    // Responses are split on any line break with empty pieces dropped, so a
                    // trailing newline does not count as a line.
                    var respArr = wc.DownloadString(url).Split(new[] { "\n", "\r", "\r\n", "\n\r" }, StringSplitOptions.RemoveEmptyEntries);

                    var ip = respArr.FirstOrDefault(s => s.Contains("."));

                    if (!string.IsNullOrEmpty(ip))
                        return ip;

                    if (string.IsNullOrEmpty(res))
                        res = respArr.FirstOrDefault(s => s.Contains(":"));
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return string.IsNullOrEmpty(res) ? "unknown IPv4" : res;
        }

        // =====================================================================
        public static string GetMacAddress()
        {
            // Takes the physical address of the first interface reported as up, as twelve hex
            // digits with no separators, and stops there; with no interface up it returns an empty
            // string. Which adapter is used depends on the order from GetAllNetworkInterfaces.
            var macAddresses = string.Empty;

            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    macAddresses += nic.GetPhysicalAddress().ToString();
                    break;
                }
            }

            return macAddresses;
        }

        // =====================================================================
        public static bool CheckWinVersion()
        {
            // Requires the NT platform and OS version 6.1 or higher; anything else returns false.
            var os = Environment.OSVersion;

            if (os.Platform != PlatformID.Win32NT || os.Version < Version.Parse("6.1"))
                return false;           // Windows 7 Pro (64-битная) (версия 6.1, сборка 7601: Service Pack 1)
                                        // Windows 7 Ultimate (64-битная) (версия 6.1, сборка 7601: Service Pack 1)
                                        // Windows 10 Pro (64-битная) (версия 10.0, сборка 18363)

            return true;
        }

        // =====================================================================
        public static bool IsRunAsAdmin()
        {
            // Checks whether the current Windows identity is in the Administrators role; under UAC
            // a non-elevated process of an admin user gets false.
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        // =====================================================================
        public static double GetTotalMemoryInGBytes()
        {
            try
            {
                // Divides physical memory in bytes by 2^30 and rounds to a whole number, so
                // 17,179,869,184 bytes gives 16; any failure gives 0.
                var info = new ComputerInfo();
                return Math.Round(info.TotalPhysicalMemory / (double)(1 << 30), 0);
            }
            catch { return 0; }
        }

        // =====================================================================
        public static string CpuInfo()
        {
            try
            {
                // Reports only the first Win32_Processor object, so on a multi-socket machine the
                // core counts are those of one socket. No result or any error gives an empty
                // string.
                var cpuList = (new ManagementObjectSearcher("select * from Win32_Processor")).Get().Cast<ManagementObject>();
                var cpu = cpuList.FirstOrDefault();

                return cpu == null ? string.Empty : $"{cpu["Name"]}, Cores={(uint)cpu["NumberOfCores"]}, LogicalProcessors={(uint)cpu["NumberOfLogicalProcessors"]}";
            }
            catch { return ""; }
        }

        // =====================================================================
        public static string GetOs()
        {
            var os = "";

            try
            {
                // If several objects come back, the last one wins, as "Caption - OSArchitecture".
                // The two Replace calls shorten captions containing those NT build strings. On a
                // WMI failure the .NET OS version string is returned instead.
                using (var win32_os = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                {
                    foreach (var item in win32_os.Get())
                    {
                        os = item["Caption"] + " - " + item["OSArchitecture"];
                    }

                    os = os.Replace("NT 5.1.2600", "XP");
                    os = os.Replace("NT 5.2.3790", "Server 2003");

                    return os;
                }
            }
            catch (Exception)
            {
                return Environment.OSVersion.VersionString;
            }
        }

        // =====================================================================
        public static bool CheckIsVirtual()
        {
            try
            {
                // Reports a virtual machine when the manufacturer is Microsoft Corporation and the
                // model contains "VIRTUAL", when the manufacturer contains "vmware", or when the
                // model is exactly "VirtualBox". Any error, including a missing Manufacturer or
                // Model value, ends in false.
                using (var searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem"))
                using (var items = searcher.Get())
                {
                    foreach (var item in items)
                    {
                        var manufacturer = item["Manufacturer"].ToString().ToLower();
                        if ((manufacturer == "microsoft corporation" && item["Model"].ToString().ToUpperInvariant().Contains("VIRTUAL")) ||
                            manufacturer.Contains("vmware") || item["Model"].ToString() == "VirtualBox")
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }

            return false;
        }

        // =====================================================================
        private static long PelterelPathSize()
        {
            // Total bytes under Constants.UniversalCprPath, computed by PathSize.
            return PathSize(Constants.UniversalCprPath);
        }

        private static long PathSize(string path)
        {
            // Adds up the file lengths in path and, by recursion, in every subfolder. Unlike
            // GetDirectorySize, a missing folder throws here instead of giving 0.
            var dir = new DirectoryInfo(path);
            long size = 0;

            foreach (var info in dir.GetFiles()) size += info.Length;

            foreach (var d in dir.EnumerateDirectories())
                size += PathSize(d.FullName);

            return size;
        }

        // =====================================================================
        // SQL methods
        // =====================================================================

        public static string GetSqlServerInstanceName(string serverName)
        {
            // Takes the text after the last backslash: "PC\SQLEXPRESS" gives "SQLEXPRESS" and a
            // plain "PC" stays "PC". Empty pieces are dropped, so "PC\" also gives "PC", and a
            // string made only of backslashes is returned unchanged.
            var parts = serverName.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 0 ? serverName : parts[parts.Length - 1];
        }

        // =====================================================================
        public static bool IsStartedSqlServer(string sqlInstanceName, Add2Log cbAdd2Log)
        {
            try
            {
                // The machine name or "(local)" maps to the default-instance service MSSQLSERVER;
                // any other name maps to MSSQL$name, so SQLEXPRESS gives MSSQL$SQLEXPRESS.
                // ServiceController fails only when Status is read, so an unknown service reaches
                // the catch from there.
                var instance = sqlInstanceName == Environment.MachineName || sqlInstanceName == @"(local)" ? @"MSSQLSERVER" : "MSSQL$" + sqlInstanceName;
                var srv = new ServiceController(instance);

                var res = srv.Status == ServiceControllerStatus.Running;
                if (!res)
                    cbAdd2Log?.Invoke($"SqlInstance {sqlInstanceName} not running (Status={srv.Status})!", false);

                return res;
            }
            catch (Exception)
            {
                try
                {
                    // The second attempt uses the display-name form "SQL Server (name)", which
                    // ServiceController also accepts.
                    var instance = "SQL Server (" + sqlInstanceName + ")";
                    var srv = new ServiceController(instance);

                    var res = srv.Status == ServiceControllerStatus.Running;
                    if (!res)
                        cbAdd2Log?.Invoke($"SqlInstance {sqlInstanceName} not running (Status={srv.Status})!", false);

                    return res;
                }
                catch (Exception)
                {
                    // When neither service name is found, the method logs with true as the second
                    // argument and returns true, so only a service that exists and is not running
                    // gives false.
                    cbAdd2Log?.Invoke("SqlInstance " + sqlInstanceName + " not running (not founded ServiceController)!", true);
                    return true;
                }
            }
        }

        // =====================================================================
        // Extensions
        // =====================================================================

        public static string InnerMessage(this Exception ex)
        {
            // Walks to the deepest InnerException and returns only its message; with no inner
            // exception the result is ex.Message. An outer "Update failed" wrapping "Access
            // denied" gives "Access denied".
            var message = ex.Message;

            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                message = inner.Message;

            return message;
        }

        // =====================================================================
        public static string ExtendedMessage(this Exception ex)
        {
            // Joins the outer message and every inner message, outermost first, one per line.
            var message = ex.Message;

            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                message += Environment.NewLine + inner.Message;

            return message;
        }
    }
}
