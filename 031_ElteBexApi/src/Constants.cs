/*
 * Central table of fixed install, backup and temp locations and of file and folder names. Paths
 * are built with Path.Combine from two roots, PelterelPath and TempPath. Static readonly fields
 * are computed once when the class is first used. The expression-bodied properties rebuild their
 * path on each access. For example, SrvConnFile resolves to C:\Program Files\Pelterel\Universal
 * CPR\SrvConn.txt.
 */
namespace ElteBex.Api
{
    public static class Constants
    {
        public const string UniversalOffice = "Universal Office CPR Enterprise";
        public const int AppNeedSizeMb = 600;
        public const string PelterelPath = @"C:\Program Files\Pelterel";

        /// <summary>
        /// Static readonly initializers run in textual order, so this field must stay above
        /// SrvConnFile and any other field that combines it.
        /// </summary>
        public static readonly string UniversalCprPath = System.IO.Path.Combine(PelterelPath,
            "Universal CPR");
        public static readonly string SrvConnFile = System.IO.Path.Combine(UniversalCprPath, "SrvConn.txt");
        /// <summary>
        /// Bare file names with no folder part, so any match against them has to be on the file
        /// name alone.
        /// </summary>
        public static readonly string[] SkipFiles = new string[]
        {
            "UniversalService.manual.config",  // EDTService
            "BackupSchedule.xml", "BackupSchedules.xml", "SrvConn.txt", "BackupDailyReports.xml", "BackupNotifications.xml", // BackupManager
            "license.txt", "Universal Help File.chm", // UniversalCPR
            "datagrids.config"
        };
        /// <summary>
        /// Relative folder names; the second one carries a subfolder, so each entry must be
        /// combined with a base path before use.
        /// </summary>
        public static readonly string[] PathForDelete = new string[]
        {
            "UniversalService", @"UOServer\PMSToolkit"
        };
        /// <summary>
        /// Both roots end in a backslash; Path.Combine then adds no extra separator, so
        /// DownloadPath becomes C:\Temp\UoDownload.
        /// </summary>
        public const string BackupPath = @"C:\UOBackUp\";
        public const string TempPath = @"C:\Temp\";
        public static readonly string DownloadPath = System.IO.Path.Combine(TempPath, "UoDownload");
        public static readonly string UnzipInstallPath = System.IO.Path.Combine(TempPath, "UoInstall");
        /// <summary>
        /// A bare relative name; used alone, it would resolve against the process's current
        /// directory.
        /// </summary>
        public static string UoServerInfoFilePath => @"ServerInfo.xml";
        /// <summary>
        /// Combines the Windows system folder returned by the environment with ServerInfo.xml.
        /// </summary>
        public static string UoCompanyFilePath =>
            System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System), UoServerInfoFilePath);
        public static string DownloadInstallFilePath => System.IO.Path.Combine(TempPath, "Install.exe");
        public static string UoInstallLogFilePath => System.IO.Path.Combine(TempPath, "UO install.log");
        public static string UoUnInstallLogFilePath => System.IO.Path.Combine(TempPath, "UO uninstall.log");
        public static string NewVersionFilePath => System.IO.Path.Combine(TempPath, "TargetVersion.xml");
        public static string Exe4StartFilePath => System.IO.Path.Combine(TempPath, "Exe4Start.txt");
        public static string UoPostFilePath => System.IO.Path.Combine(TempPath, "PostRegister.txt");
        /// <summary>
        /// The Xml* constants are reused as folder names: this gives C:\Temp\UoInstall\app.
        /// </summary>
        public static string UnzipInstallSourcesPath => System.IO.Path.Combine(UnzipInstallPath, XmlApp);
        public const string XmlApp = "app";
        public const string XmlTmp = "tmp";
        private static string UnzipInstallTempsPath => System.IO.Path.Combine(UnzipInstallPath, XmlTmp);
        /// <summary>
        /// Nested under the private tmp folder: C:\Temp\UoInstall\tmp\sql.
        /// </summary>
        public static string UnzipInstallSqlPath => System.IO.Path.Combine(UnzipInstallTempsPath, XmlSql);
        public const string XmlSql = "sql";
        public static string UnzipInstallSysPath => System.IO.Path.Combine(UnzipInstallTempsPath, XmlSys);
        public const string XmlSys = "sys";
        public const string XmlTempsData = "Data";
        public const string IndexBin = "indexes.bin";
        public const string XmlSetupFile = "Install.xml";
        public const string InstallFile = "Install.zip";
        /// <summary>
        /// Resolves to C:\Program Files\Pelterel\Universal CPR\_Install.
        /// </summary>
        public static string UoInstallPath => System.IO.Path.Combine(UniversalCprPath, "_Install");
        public static string UoInstallServerFilePath => System.IO.Path.Combine(UoInstallPath, "Install.exe");
        public static string UoInstallNewServerFilePath => System.IO.Path.Combine(UoInstallPath, "InstallNew.exe");
        /// <summary>
        /// Unlike its neighbours, this file sits in TempPath rather than in the _Install folder.
        /// </summary>
        public static string UoInstallSaveServerFilePath => System.IO.Path.Combine(TempPath, "InstallSave.exe");
        public static string UoInstallXmlSetupFileFilePath => System.IO.Path.Combine(UoInstallPath, XmlSetupFile);
        public static string UoInstallXmlSetupFileOldFilePath => System.IO.Path.Combine(UoInstallPath, "setup.xml");
        public static string UoDataPath => System.IO.Path.Combine(UniversalCprPath, "_Data");
        public static string UoSqlPath => System.IO.Path.Combine(UniversalCprPath, "_Sql");
        public const string ElteBexServerPurePath = "ElteBexServer";
        public static string ElteBexServerPath => System.IO.Path.Combine(UniversalCprPath, ElteBexServerPurePath);
        public static string ElteBexServerFilePath => System.IO.Path.Combine(ElteBexServerPath, "ElteBex.Service.exe");
        /// <summary>
        /// The relative part carries its own separators, so this yields ...\Universal
        /// CPR\EDTService\UniversalService\Service.
        /// </summary>
        public static string UoServiceServerPath => System.IO.Path.Combine(UniversalCprPath, "EDTService\\UniversalService\\Service");
        public static string UoServiceServerFilePath => System.IO.Path.Combine(UoServiceServerPath, "UniversalService.exe");
        public static string UoServerPath => System.IO.Path.Combine(UniversalCprPath, "UOServer");
        public static string UoServerPathFilePath => System.IO.Path.Combine(UoServerPath, "UOServer.exe");
        public static string DllNotificationPath => System.IO.Path.Combine(UniversalCprPath, "EmailNotifications.dll");
        /// <summary>
        /// The three-argument Combine inserts a separator between each part: ...\Universal
        /// CPR\BackupManager\Universal Backup.exe.
        /// </summary>
        public static string UoBackupManagerFilePath => System.IO.Path.Combine(UniversalCprPath, "BackupManager", "Universal Backup.exe");
        // Set it True if you want only check version
        public const bool ClientCheckOnlyVersion = true;
    }
}
