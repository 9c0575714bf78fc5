/*
 * Manages entries under HKEY_LOCAL_MACHINE: product entries in the Uninstall list, RunOnce startup
 * values and key existence checks. CheckRegKeyUninstall scans the Uninstall list to compare
 * installed versions. FindRegKeyUninstall finds an Uninstall subkey by name prefix and can create
 * it; SetUninstall fills that subkey and DelUninstall deletes it. Each method closes the keys it
 * opens, and most report failure as false, some with an error string.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.IO;

namespace ElteBex.Api.Utils {
    public static class RegisterHelper {
        /// <summary>
        /// Path of Uninstall.exe inside Constants.UniversalCprPath; SetUninstall writes it as the
        /// uninstall commands and derives the install location from it.
        /// </summary>
        public static readonly string MyUninstaller = Path.Combine(Constants.UniversalCprPath, "Uninstall.exe");

        private const string UninstallsRoot32 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string UninstallsRoot64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// On a 64-bit OS this selects the Wow6432Node view of the Uninstall list, otherwise the
        /// native path; CheckRegKeyUninstall's as32 always forces the native path.
        /// </summary>
        private static string UninstallsRoot => Environment.Is64BitOperatingSystem ?
                                                                UninstallsRoot64 : UninstallsRoot32;

        /// <summary>
        /// A subkey matches when its DisplayName starts with displayName, ignoring case, and its
        /// DisplayVersion fits the request. With equalOrNewer, an installed 2.1 satisfies a
        /// requested 2.0; without it, the versions must be equal. Subkeys lacking either value are
        /// skipped. A version that Version.Parse cannot read throws, and the catch returns false
        /// for the whole scan.
        /// </summary>
        public static bool CheckRegKeyUninstall(string displayName, string displayVersion, bool equalOrNewer, bool as32 = false) {
            var hklm = Registry.LocalMachine;
            var uninstalls = hklm.OpenSubKey(as32 ? UninstallsRoot32 : UninstallsRoot);
            if (uninstalls == null) {
                return false;
            }
            try {
                var names = uninstalls.GetSubKeyNames();
                foreach (var name in names) {
                    var subKey = uninstalls.OpenSubKey(name);
                    if (subKey != null) {
                        var dname = subKey.GetValue("DisplayName") as string;
                        var dver = subKey.GetValue("DisplayVersion") as string;
                        // Each subkey is closed right after its two values are read, so only one
                        // subkey handle is open at a time.
                        subKey.Close();

                        if (dname != null && dver != null && dname.ToLower().StartsWith(displayName.ToLower())) {
                            var v0 = Version.Parse(displayVersion);
                            var v1 = Version.Parse(dver);
                            if ((equalOrNewer && v1 >= v0) || (!equalOrNewer && v1 == v0)) {
                                return true;
                            }
                        }
                    }
                }
                return false;
            } catch (Exception) {
                return false;
            } finally {
                uninstalls.Close();
                hklm.Close();
            }
        }

        /// <summary>
        /// Opens for writing the first Uninstall subkey whose name starts with productDisplayName.
        /// If none exists and create is true, it creates a subkey named exactly productDisplayName
        /// and sets created. The caller must close the returned key; null means there was no match,
        /// the key could not be opened, or an exception occurred.
        /// </summary>
        private static RegistryKey FindRegKeyUninstall(string productDisplayName, bool create, out bool created) {
            created = false;
            var hklm = Registry.LocalMachine;
            var uninstalls = hklm.OpenSubKey(UninstallsRoot, true);
            if (uninstalls == null) {
                return null;
            }
            try {
                var name = uninstalls.GetSubKeyNames().FirstOrDefault(p => p.StartsWith(productDisplayName));
                if (string.IsNullOrEmpty(name)) {
                    if (!create)
                        return null;
                    // There's no, create a new one.
                    var ret = uninstalls.CreateSubKey(productDisplayName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    created = ret != null;
                    return ret;
                } else {
                    var ret = uninstalls.OpenSubKey(name, true);
                    return ret;
                }
            } catch (Exception) {
                return null;
            } finally {
                uninstalls.Close();
                hklm.Close();
            }
        }

        public static bool SetUninstall(string productDisplayName, Version version, out string error) {
            // Values from DisplayIcon to Publisher are written only on a newly created key, so an
            // existing entry keeps them. The uninstall commands, install location and install date
            // are rewritten on every call.
            var key = FindRegKeyUninstall(productDisplayName, true, out bool _created);

            if (key == null) {
                error = "No " + productDisplayName + "!";
                return false;
            }

            try {
                if (_created) {
                    key.SetValue("DisplayIcon", "msiexec.exe", RegistryValueKind.String);
                    key.SetValue("DisplayName", "Universal Office CPR Enterprise", RegistryValueKind.String);
                    key.SetValue("DisplayVersion", version.ToString(), RegistryValueKind.String);
                    key.SetValue("EstimatedSize", 350000, RegistryValueKind.DWord);
                    key.SetValue("NoModify", 1, RegistryValueKind.DWord);
                    key.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                    key.SetValue("Publisher", "Pelterel", RegistryValueKind.String);
                }
                // The uninstaller path is quoted so spaces in it survive; the quiet variant adds
                // /SILENT.
                key.SetValue("QuietUninstallString", "\"" + MyUninstaller + "\" /SILENT", RegistryValueKind.String);
                key.SetValue("UninstallString", "\"" + MyUninstaller + "\"", RegistryValueKind.String);
                // For C:\P\Uninstall.exe the value becomes "C:\P"\, the quoted directory followed
                // by a backslash.
                key.SetValue("InstallLocation", "\"" + Path.GetDirectoryName(MyUninstaller) + "\"\\", RegistryValueKind.String); // ends with \ 
                // Local date as eight digits: year, then month, then day.
                key.SetValue("InstallDate", string.Format("{0:yyyyMMdd}", DateTime.Now), RegistryValueKind.String);
                error = string.Empty;
                return true;
            } catch (Exception ex) {
                error = "SetUninstall error: " + UpdateUtils.InnerMessage(ex);
                return false;
            } finally {
                key.Close();

            }


        }

        /// <summary>
        /// The subkey is found only to learn its name, which is the last segment of key.Name. That
        /// subkey and its whole tree are then deleted through a new writable handle on the
        /// Uninstall root.
        /// </summary>
        public static bool DelUninstall(string productDisplayName, out string error) {
            var key = FindRegKeyUninstall(productDisplayName, false, out bool created);

            if (key == null) {
                error = "No " + productDisplayName + "!";
                return false;
            }

            try {
                var keyName = key.Name.Split(new[] { "\\" }, StringSplitOptions.None).Last();
                // The found key is closed before deletion so that no handle stays open on the tree
                // being removed.
                key.Close();
                var hklm = Registry.LocalMachine;
                var uninstalls = hklm.OpenSubKey(UninstallsRoot, true);
                try {
                    uninstalls?.DeleteSubKeyTree(keyName, true);
                } finally {
                    uninstalls?.Close();
                    hklm.Close();
                }

                error = string.Empty;
                return true;
            } catch (Exception ex) {
                error = "DelUninstall error: " + UpdateUtils.InnerMessage(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes the value when isSet is true and removes it otherwise; a missing value is ignored
        /// on removal. A RunOnce key that cannot be opened for writing returns false.
        /// </summary>
        public static bool RegisterInStartup(string applicationName, string fileName, bool isSet) {
            var key =
                Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
            if (key == null)
                return false;
            try {
                if (isSet)
                    key.SetValue(applicationName, fileName);
                else
                    key.DeleteValue(applicationName, false);
                return true;
            } catch (Exception) {
                return false;
            } finally {
                key.Close();
            }
        }

        /// <summary>
        /// Treats keyName as a path under HKEY_LOCAL_MACHINE; an exception while opening it counts
        /// as absent.
        /// </summary>
        public static bool RegKeyExists(string keyName) {
            RegistryKey hkcu = Registry.LocalMachine;
            try {
                var key = hkcu.OpenSubKey(keyName);
                key?.Close();

                return key != null;
            } catch (Exception) {
                return false;
            } finally {
                hkcu.Close();
            }
        }
    }
}
