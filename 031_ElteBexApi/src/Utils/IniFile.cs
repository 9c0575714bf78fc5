//Create a simple INI file and class to use when you need quick settings

using System.Runtime.InteropServices;
using System.Text;

namespace ElteBex.Api.Utils
{
    /// <summary>
    /// Wraps the Win32 profile functions. Every read and write goes to the file directly, with
    /// nothing cached.
    /// </summary>
    public class IniFile
    {
        private readonly string _path;

        public IniFile(string iniPath)
        {
            _path = iniPath;
        }

        /// <summary>
        /// Without a CharSet the ANSI variants are used, so non-ANSI text may not round-trip.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal,
            int size, string filePath);

        //Write Data to the INI File
        public void IniWriteValue(string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, _path);
        }

        //Read Data Value From the Ini File
        public string IniReadValue(string section, string key)
        {
            // Values longer than 254 characters are cut off. A missing key or file yields an empty
            // string.
            var sb = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", sb, 255, _path);
            return sb.ToString();
        }
    }
}
