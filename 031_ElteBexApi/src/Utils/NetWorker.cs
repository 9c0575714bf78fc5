using Microsoft.Win32;
using System;

namespace ElteBex.Api.Utils
{
    /// <summary>
    /// Detects installed .NET Framework versions from HKLM registry values and never modifies them.
    /// </summary>
    public static class NetWorker
    {
        #region Consts

        // .NET Framework 2.0 Registry Key
        const string GSzNetfx20RegKeyName = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v2.0.50727";

        // .NET Framework 3.5 Registry Key
        const string GSzNetfx35RegKeyName = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v3.5";

        // .NET Framework 4.0 Client Profile.
        const string GSzNetfx40ClientRegKeyName = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v4\Client";

        // .NET Framework 4.0 Full Framework.
        const string GSzNetfx40FullRegKeyName = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v4\Full";

        // SP Level Registry Value Name
        const string GSzNetfx40SPxRegValueName = "Servicing";

        // .NET Framework 4.5 Registry Key
        const string GSzNetfx45RegKeyName = @"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v4\Full";

        // .NET Framework 4.5 Registry Value Name
        const string GSzNetfx45RegValueName = "Release";

        // A standard value indicating installation for Fx2.0, 3.5, 4.0 Client, 4.0.
        const string GSzNetfxStandardRegValueName = "Install";
        // A standard value for verion name.
        const string GSzNetfxStandardVersionRegValueName = "Version";

        // .NET Framework 3.5 Version Constants
        // NOTE: .NET 3.5 is installed via FOD.  It depends on either .NET
        // Framework 2.0 being installed or .NET Framework 3.0 being
        // installed.  Since .NET 3.5 has the same build numbers as .NET
        // Framework version 2.0.50727.xxxx, .NET 3.5 detection is not
        // solely based on build number, but depends on whether the .NET 2.0
        // or .NET 3.0 installs exist on the machine using
        // CheckNetfx20Version() or CheckNetfx30Version().
        const int GiNetfx35VersionMajor = 3;
        /// <summary>
        /// Together these give the minimum accepted 3.5 version, 3.5.21022.8.
        /// </summary>
        const int GiNetfx35VersionMinor = 5;
        const int GiNetfx35VersionBuild = 21022;
        const int GiNetfx35VersionRevision = 8;

        // There are 4 flavors of the .NET Framework 4.5.
        // They are On-Prem, Azure, Azure Update 1, and Azure Update 2.
        // For the purpose of the RCL below we only need the 4.5 version
        // for Release value 378389.
        // https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed#minimum-version
        // Historical Note: .NET 4.5 RTM version ships on Windows 8 Release Preview
        const int GDwNetfx45ReleaseVersion = 378389;
        const int GDwNetfx451ReleaseVersion = 378675;
        const int GDwNetfx452ReleaseVersion = 379893;
        const int GDwNetfx46ReleaseVersion = 393295;
        const int GDwNetfx461ReleaseVersion = 394254;
        /// <summary>
        /// This is lower than the matching release value, so checking against it also accepts the
        /// server build as 4.6.2.
        /// </summary>
        const int GDwNetfx462ServerVersion = 394802;
        const int GDwNetfx462ReleaseVersion = 394806;
        /// <summary>
        /// The update values are lower than the matching release ones, and the thresholds use them
        /// so both builds map to the same version.
        /// </summary>
        const int GDwNetfx47UpdateVersion = 460798;
        const int GDwNetfx47ReleaseVersion = 460805;
        const int GDwNetfx471UpdateVersion = 461308;
        const int GDwNetfx471ReleaseVersion = 461310;
        const int GDwNetfx472UpdateVersion = 461808;
        const int GDwNetfx472ReleaseVersion = 461814;
        /// <summary>
        /// Thresholds must stay in ascending order, because CheckFor45PlusVersion tests them from
        /// highest to lowest.
        /// </summary>
        const int GDwNetfx48ReleaseVersion = 528040;

        #endregion

        #region .NET FW 2.0 & ...

        /// <summary>This method does a quick check to see if .NET Framework 2.0 is installed.</summary>
        /// <returns>true if .NET Framework 2.0 is installed, else false.</returns>
        public static bool IsNetfx20Installed()
        {
            bool fResult = false;

            try
            {
                // Is .NET Framework 2.0 installed?
                var oValue = Registry.GetValue(GSzNetfx20RegKeyName, GSzNetfxStandardRegValueName, "");
                // A missing key returns null. A missing value returns the "" default, whose int
                // cast throws and also ends in false.
                if (oValue != null)
                    if (1 == (int)oValue)
                        fResult = true;
            }
            catch (Exception)
            {
                return false;
            }

            return fResult;
        }

        /// <summary>This method does a quick check to see if .NET Framework 3.5 is installed.</summary>
        /// <returns>true if .NET Framework 3.5 is installed, else false.</returns>
        public static bool IsNetfx35Installed()
        {
            bool fResult = false;

            try
            {
                // Is .NET Framework 3.5 installed?
                var oValue = Registry.GetValue(GSzNetfx35RegKeyName, GSzNetfxStandardRegValueName, "");
                if (oValue != null)
                    if (1 == (int)oValue)
                        fResult = true;
            }
            catch (Exception)
            {
                return false;
            }

            // If everything is installed, check the build to make sure it meets
            // the Win7 RCL
            if (fResult) return CheckNetfxBuildNumber(
                GSzNetfx35RegKeyName,
                GSzNetfxStandardVersionRegValueName,
                GiNetfx35VersionMajor,
                GiNetfx35VersionMinor,
                GiNetfx35VersionBuild,
                GiNetfx35VersionRevision);
            return false;
        }

        #endregion
        #region .NET FW 4.5 & 4.6

        // https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed#minimum-version

        /// <summary>
        /// Based on the MSDN Example,
        /// https://msdn.microsoft.com/en-us/library/ms228152(v=vs.110).aspx. See also:
        /// https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed#minimum-version
        /// </summary>
        /// <returns>The Version object information. See: https://docs.microsoft.com/en-us/dotnet/api/system.version</returns>
        public static Version Get45PlusFromRegistry()
        {
            try
            {
                var oValue = Registry.GetValue(
                    GSzNetfx45RegKeyName,
                    GSzNetfx45RegValueName,
                    "");
                if (oValue != null)
                    return CheckFor45PlusVersion((int)oValue);
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Checking the version using >= enables forward compatibility.
        private static Version CheckFor45PlusVersion(int releaseKey)
        {
            if (releaseKey >= GDwNetfx48ReleaseVersion)
                return Version.Parse("4.8");
            if (releaseKey >= GDwNetfx472UpdateVersion)
                return Version.Parse("4.7.2");
            if (releaseKey >= GDwNetfx471UpdateVersion)
                return Version.Parse("4.7.1");
            if (releaseKey >= GDwNetfx47UpdateVersion)
                return Version.Parse("4.7");
            if (releaseKey >= GDwNetfx462ServerVersion)
                return Version.Parse("4.6.2");
            if (releaseKey >= GDwNetfx461ReleaseVersion)
                return Version.Parse("4.6.1");
            if (releaseKey >= GDwNetfx46ReleaseVersion)
                return Version.Parse("4.6");
            if (releaseKey >= GDwNetfx452ReleaseVersion)
                return Version.Parse("4.5.2");
            if (releaseKey >= GDwNetfx451ReleaseVersion)
                return Version.Parse("4.5.1");
            if (releaseKey >= GDwNetfx45ReleaseVersion)
                return Version.Parse("4.5");
            // A Release value below 378389 is reported as 4.0.
            return Version.Parse("4.0");
        }

        #endregion

        /// <summary>This function validates the installed .NET Framework's build number against
        /// the requested version of the .NET Framework.</summary>
        /// <param name="pszNetfxRegKeyName">the Registry key name</param>
        /// <param name="pszNetfxRegKeyValue">the .NET Framework version</param>
        /// <param name="iRequestedVersionMajor">the .NET Framework major version</param>
        /// <param name="iRequestedVersionMinor">the .NET Framework minor version</param>
        /// <param name="iRequestedVersionBuild">the .NET Framework build version</param>
        /// <param name="iRequestedVersionRevision">the .NET Framework revision version</param>
        /// <returns>true if the installed version is greater than or equal to the requested one, else false.</returns>
        private static bool CheckNetfxBuildNumber(
            String pszNetfxRegKeyName,
            String pszNetfxRegKeyValue,
            int iRequestedVersionMajor,
            int iRequestedVersionMinor,
            int iRequestedVersionBuild,
            int iRequestedVersionRevision)
        {
            int iInstalledVersionMajor = 0;
            int iInstalledVersionMinor = 0;
            int iInstalledVersionBuild = 0;
            int iInstalledVersionRevision = 0;

            // Get the installed version's build number.
            var oValue = Registry.GetValue(pszNetfxRegKeyName, pszNetfxRegKeyValue, "");
            if (oValue != null)
            {
                // An empty or non-numeric part makes Convert.ToInt32 throw, and this method does
                // not catch it.
                var szInstalledBuildVersions = ((string)oValue).Split('.');

                if (szInstalledBuildVersions.Length > 0)
                {
                    iInstalledVersionMajor = Convert.ToInt32(szInstalledBuildVersions[0]);

                    if (szInstalledBuildVersions.Length > 1)
                        iInstalledVersionMinor = Convert.ToInt32(szInstalledBuildVersions[1]);

                    if (szInstalledBuildVersions.Length > 2)
                        iInstalledVersionBuild = Convert.ToInt32(szInstalledBuildVersions[2]);

                    if (szInstalledBuildVersions.Length > 3)
                        iInstalledVersionRevision = Convert.ToInt32(szInstalledBuildVersions[3]);
                }
            }

            // Check the version
            if (iInstalledVersionMajor > iRequestedVersionMajor) // a.x.x.x
                return true;
            if (iInstalledVersionMajor != iRequestedVersionMajor) return false;
            // x.a.x.x
            if (iInstalledVersionMinor > iRequestedVersionMinor)
                return true;
            if (iInstalledVersionMinor != iRequestedVersionMinor)
                return false;
            // x.x.a.x
            if (iInstalledVersionBuild > iRequestedVersionBuild)
                return true;
            if (iInstalledVersionBuild != iRequestedVersionBuild)
                return false;
            // x.x.x.a
            return iInstalledVersionRevision >= iRequestedVersionRevision;
        }
    }
}
