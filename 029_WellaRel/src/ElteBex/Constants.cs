/*
 * Holds fixed install and temp locations, built from UniversalCprPath with Path.Combine; because
 * that base ends with a backslash, the combined paths get single separators.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data.SqlTypes;
using WellaRel;
using WellaRel.Model;
using ElteBex.Api.Utils;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using WellaRel.Utils;
using System.Web;
using static ElteBex.Constants;

namespace ElteBex
{
    public static class Constants
    {
        public const string UniversalOffice = "Universal Office CPR Enterprise";
        public const string UniversalCprPath = @"C:\Program Files\Pelterel\Universal CPR\";
        private const string TempPath = @"C:\Temp\";
        private const string XmlSetupFile = "Install.xml";

        /// <summary>
        /// Resolves to C:\Program Files\Pelterel\Universal CPR\_Install.
        /// </summary>
        private static string UoInstallPath
        {
            get
            {
                return Path.Combine(UniversalCprPath, "_Install");
            }
        }

        /// <summary>
        /// Combines to the Install.xml file inside the _Install folder under UniversalCprPath; the
        /// path is rebuilt on every read.
        /// </summary>
        public static string UoInstallXmlSetupFileFilePath
        {
            get
            {
                return Path.Combine(UoInstallPath, XmlSetupFile);
            }
        }

        public static string NewVersionFilePath
        {
            get
            {
                // Resolves to C:\Temp\TargetVersion.xml, outside the install folder.
                return Path.Combine(TempPath, "TargetVersion.xml");
            }
        }

        /// <summary>
        /// Unlike the properties above, these readonly fields are computed once, when the class is
        /// first used.
        /// </summary>
        public static readonly string UpdateCheckerFile = Path.Combine(UniversalCprPath, "ElteBexChecker.exe");

        public static readonly string SrvConnFile = Path.Combine(UniversalCprPath, "SrvConn.txt");

        public const bool ClientCheckOnlyVersion = true;
    }
}
