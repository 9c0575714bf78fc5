/*
 * Holds constant English error texts for installation checks: admin rights, disk space, computer
 * name length, .NET and SQL Server versions, closing applications, database backups and Windows
 * version.
 */
namespace ElteBex.Api
{
    public static class Messages
    {
        public const string ErrorAdminRights = "Administration rights required!";
        public const string ErrorDiskSpace = "There is not enough disk space";
        public const string ErrorComputerName = "Computer name exceeds 14 chars";

        public const string ErrorNet20Framework = ".NET Framework 2.0 is not installed";
        public const string ErrorNet35Framework = ".NET Framework 3.5 is not installed";
        /// <summary>
        /// The {0} placeholder takes the required version, for example through string.Format;
        /// ErrorNetCore works the same way.
        /// </summary>
        public const string ErrorNetFramework = ".NET Framework {0} is not installed";
        public const string ErrorNetCore = ".NET Core {0} is not installed";
        public const string ErrorMsSql = "MS SQL older than 2014";
        public const string ErrorUoVersion = "The newer version UO is installed";
        public const string ErrorEdtVersion = "The newer version EDT is installed";

        /// <summary>
        /// These texts report failures of steps taken while preparing the machine rather than
        /// failed prerequisites.
        /// </summary>
        public const string ErrorUoAppClose = "UO applications failed to close";
        public const string ErrorSqlDisconnect = "SQL users failed to disconnect";
        public const string ErrorBackups = "Databases back up is failed";
        public const string ErrorWinVersion = "Windows version must be Windows 7 or leter";
    }
}
