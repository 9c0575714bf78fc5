/*
 * Static application settings: server and database names, the logged-in user name, the business
 * center record and a FileStorage instance. GetServerList and GetServerName read local
 * configuration files and fall back to an empty list or "(local)" on any problem. Initialize must
 * run before Login, because Login opens the database with the names Initialize stored.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using FileStorageLib;
using Veldenia.Models;

namespace TextEditorPlus
{
    public class Settings
    {
        public static bool SvnEnabled { get; set; } = true;

        public static string ServerName { get; private set; }
        public static string DBName { get; private set; }

        public static FileStorage SVN = new FileStorage();

        /// <summary>
        /// Builds "server (database)" labels from columns 1 and 4 of each tab-separated line. Lines
        /// whose first column is TRUE in any case are inserted at the front, so the default comes
        /// first. A missing file gives an empty list, and a read error or short line stops reading
        /// and returns what was collected so far.
        /// </summary>
        public static ArrayList GetServerList()
        {
            var serverNameList = new ArrayList();
            var filePath = @"c:\Program Files\Pelterel\Universal CPR\SrvConn.txt";
            if (File.Exists(filePath))
            {
                try
                {
                    using (var sr = new StreamReader(filePath))
                    {
                        while (!sr.EndOfStream)
                        {
                            var rows = sr.ReadLine().Split('\t');
                            if (rows[0].ToUpper() == "TRUE")
                            {
                                serverNameList.Insert(0, rows[1] + " (" + rows[4] + ")");
                            }
                            else
                            {
                                serverNameList.Add(rows[1] + " (" + rows[4] + ")");
                            }
                        }
                    }
                }
                catch (Exception)
                { }
            }
            return serverNameList;
        }

        /// <summary>
        /// Reads the ServerName value from an ini file, so "ServerName = SRV1" yields "SRV1". When
        /// the key appears zero times or more than once, or the file is missing or unreadable,
        /// "(local)" is returned.
        /// </summary>
        public static string GetServerName()
        {
            var txtFilePath = @"c:\Program Files\Pelterel\Universal CPR\DB_Path.ini";
            var content = string.Empty;
            if (File.Exists(txtFilePath))
            {
                try
                {
                    using (var sr = new StreamReader(txtFilePath))
                    {
                        content = sr.ReadToEnd();
                    }

                    var regex = new Regex(@"ServerName\s*=\s*([^\r\n]+)", RegexOptions.IgnoreCase);
                    var matches = regex.Matches(content);
                    if (matches.Count == 1)
                    {
                        return matches[0].Groups[1].ToString();
                    }
                }
                catch (Exception)
                { }
            }

            return "(local)";
        }

        public static Business_Center Business_Center { get; private set; }

        /// <summary>
        /// The names are stored first, so they are kept even if the connection fails. On failure
        /// Business_Center keeps its previous value and the error is shown.
        /// </summary>
        public static void Initialize(string server, string dbName)
        {
            ServerName = server;
            DBName = dbName;
            try
            {
                using (var uoModel = UniversalCPR.Open(ServerName, DBName))
                {
                    Business_Center = uoModel.Business_Center.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Common.CreateErrorMessage(ex), "Database Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;

            }
            return;
        }
        public static string UserName { get; set; }
        /// <summary>
        /// UserName is recorded before the check, so it holds the attempted name even after a
        /// failed login. The user must match name, password and status 1; otherwise an exception is
        /// thrown, shown and turned into false. Connection errors take the same path.
        /// </summary>
        public static bool Login(string userName, string pass)
        {
            User user = null;
            UserName = userName;
            try
            {
                using (var uoModel = UniversalCPR.Open(ServerName, DBName))
                {
                    user = uoModel.Users.FirstOrDefault(item => item.UserName == userName && item.Password == pass && item.Status == 1);
                }
                if (user != null)
                {
                    return true;
                }
                else
                {
                    throw new Exception("Invalid user name or password!");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
    }
}
