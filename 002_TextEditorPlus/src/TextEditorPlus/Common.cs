/*
 * Shared static services for the editor. A static constructor reads a tab-separated server list
 * into DbDescriptions and picks SelectedDbDescription. Every helper here that opens UniversalCPR
 * then uses that selection's server and database names. Template categories are loaded lazily on
 * the first read of CategoryList. The query helpers build System.Data.SqlClient parameters from
 * two integrated names (current client id and case id) plus user-defined SqlParameter items, and
 * check custom query text by reading its column names and executing it once. Message box wrappers
 * and CreateErrorMessage report failures to the user.
 */
using SolnoVel;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.IO;
using Veldenia.Models.Extensions;
using System.Diagnostics;
using Veldenia.Models;
using TXTextControl;

namespace TextEditorPlus
{
    public static class Common
    {

        /// <summary>
        /// Backing store for CategoryList. It stays null until the first read and stays null if
        /// loading fails, so each later read of CategoryList retries the query.
        /// </summary>
        private static List<TemplateCategory> _categoryList;
        public const string TxDocumentExtension = ".tx";
        public const string CustomFilePrefix = "_custom";
        public const string CustomFileExtension = ".xml";
        public const string PdfDocumentExtension = ".pdf";

        /// <summary>
        /// Server list read once by the static constructor. Each line holds six tab-separated
        /// columns: default flag, server name, IP address, server version, database name and
        /// display name.
        /// </summary>
        public const string serversListFile = @"c:\Program Files\Pelterel\Universal CPR\SrvConn.txt";
        public static List<TemplateCategory> CategoryList
        {
            get
            {
                if (_categoryList == null)
                {
                    LoadTemplateCategories();
                }
                return _categoryList;
            }
            set { _categoryList = value; }
        }

        public static DbDescription SelectedDbDescription { get; set; }

        public static IEnumerable<DbDescription> DbDescriptions { get; private set; }

        /// <summary>
        /// Runs before the first use of any member, so DbDescriptions and SelectedDbDescription are
        /// set, or the process has exited, before any database helper below runs.
        /// </summary>
        static Common()
        {
            GetDbDescriptions();
        }

        private static void GetDbDescriptions()
        {
            try
            {
                var lines = string.Empty;
                using (FileStream stream = new FileStream(serversListFile, FileMode.Open, FileAccess.Read))
                {
                    lines = new StreamReader(stream).ReadToEnd();
                }
                // Lines are split on Environment.NewLine with empty entries dropped. Each line
                // needs at least six tab-separated values; otherwise the indexing throws and the
                // catch below ends the process. A first column that does not parse as a boolean,
                // such as "yes", counts as false.
                DbDescriptions = lines
                    .Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(item =>
                    {
                        var values =item.Split('\t');
                        return new DbDescription
                        {
                            IsDefault = bool.TryParse(values[0], out bool isDefault) && isDefault,
                            ServerName = values[1],
                            IpAddress = values[2],
                            ServerVersion = values[3],
                            DatabaseName = values[4],
                            DisplayName = values[5]
                        };
                    })
                    .ToArray();

                // Prefers the first line flagged true and otherwise takes the first line. An empty
                // file makes First() throw, which the catch turns into an exit.
                SelectedDbDescription = DbDescriptions.FirstOrDefault(item => item.IsDefault) ?? DbDescriptions.First();
            }
            catch (Exception ex)
            {
                ShowError(ex.Message, "Initialization Error");
                // Exits with code -1 after the user dismisses the dialog, because the helpers
                // below dereference SelectedDbDescription to open a database.
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Fills _categoryList from PresetList rows whose category is 'Text Editor', casting the id
        /// column to int. On any error the message is shown and the list stays unassigned.
        /// </summary>
        private static void LoadTemplateCategories()
        {
            try
            {
                using (var db = Veldenia.Models.UniversalCPR.Open(SelectedDbDescription.ServerName, SelectedDbDescription.DatabaseName))
                {
                    _categoryList = db.Database.SqlQuery<TemplateCategory>("SELECT Cast(PresetListID as int) as CategoryID, PresetListName as CategoryName FROM PresetList WHERE PresetListCategory = 'Text Editor'").ToList();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex.Message, "Error");
            }
        }

        public static void ShowError(string message, string header)
        {
            MessageBox.Show(message, header, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowError(string message)
        {
            MessageBox.Show(message, "Universal Text Editor", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, "Universal Text Editor", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        public static bool ShowConfirmation(string message)
        {
            return MessageBox.Show(message, "Universal Text Editor", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Appends messages down the InnerException chain recursively. For example, an outer "A"
        /// with an inner "B" gives "A", a newline, "Inner Exception:", a newline, then "B".
        /// </summary>
        public static string CreateErrorMessage(Exception ex)
        {
            var mainMessage = ex.Message;
            if (ex.InnerException != null)
            {
                mainMessage += Environment.NewLine + "Inner Exception:" + Environment.NewLine + CreateErrorMessage(ex.InnerException);
            }
            return mainMessage;
        }

        /// <summary>
        /// Find receives the id converted to double. The null-conditional access returns null when
        /// no client matches.
        /// </summary>
        public static string LoadPatientName(long clientId)
        {
            using (var uoModel = Veldenia.Models.UniversalCPR.Open(SelectedDbDescription.ServerName, SelectedDbDescription.DatabaseName))
            {
                return uoModel.Clients.Find((double)clientId)?.ClientName;
            }
        }

        /// <summary>
        /// The name lookup ignores case, so "city" and "City" both select
        /// IntegratedDropdownTables.City. A name matching no enum member returns null rather than
        /// throwing.
        /// </summary>
        public static List<string> LoadListFromDataBase(string dataSourceName)
        {
            if (Enum.TryParse<IntegratedDropdownTables>(dataSourceName, true, out IntegratedDropdownTables integratedDropdownTable))
            {
                return LoadListFromDataBase(integratedDropdownTable);
            }
            return null;
        }

        /// <summary>
        /// Builds one projection per table and drops null or empty names for activities, products,
        /// injury codes and resources; resources also need status 1. Values come back sorted
        /// ascending. An enum value with no case leaves query null, so null is returned.
        /// </summary>
        public static List<string> LoadListFromDataBase(IntegratedDropdownTables integratedDropdownTable)
        {
            using (var uoModel = Veldenia.Models.UniversalCPR.Open(SelectedDbDescription.ServerName, SelectedDbDescription.DatabaseName))
            {
                IQueryable<string> query = null;
                switch (integratedDropdownTable)
                {
                    case IntegratedDropdownTables.Province:
                        query = uoModel.Provinces.Select(item => item.ProvCode);
                        break;
                    case IntegratedDropdownTables.City:
                        query = uoModel.Cities.Select(item => item.CityName);
                        break;
                    case IntegratedDropdownTables.Activity:
                        query = uoModel.Activities.Where(item => !string.IsNullOrEmpty(item.activity_name)).Select(item => item.activity_name);
                        break;
                    case IntegratedDropdownTables.Product:
                        query = uoModel.Products.Where(item => !string.IsNullOrEmpty(item.product_name)).Select(item => item.product_name);
                        break;
                    case IntegratedDropdownTables.InjuryCodes:
                        query = uoModel.InjuryCodes.Where(item => !string.IsNullOrEmpty(item.CodeDescription)).Select(item => item.CodeDescription);
                        break;
                    case IntegratedDropdownTables.Resources:
                        query = uoModel.Resources.Where(item => !string.IsNullOrEmpty(item.resource_name) && item.status == 1).Select(item => item.resource_name);
                        break;
                }
                 return query?.OrderBy(item => item)?.ToList();
            }
        }

        /// <summary>
        /// Checks a user query by reading its result column names and then running it once, so
        /// syntax or parameter errors surface as an exception. The exception is shown to the user
        /// and the method returns null. The integrated parameters carry the selected client id (0
        /// when none) and case id (empty when none).
        /// </summary>
        public static IEnumerable<string> LoadColumnListFromCustomQuery(ITextControlManager textControlManager, string queryText, IEnumerable<SqlParameter> sqlParameters, bool includeIntergatedParameters = true)
        {
            try
            {
                using (var db = Veldenia.Models.UniversalCPR.Open(SelectedDbDescription.ServerName, SelectedDbDescription.DatabaseName))
                {
                    var parameters = new List<System.Data.SqlClient.SqlParameter>();
                    if (includeIntergatedParameters)
                    {
                        // Name index 0 is bound to the client id and index 1 to the case id.
                        var integratedParameters = SqlParameter.IntegratedParameterNames.ToArray();
                        parameters.AddRange(new System.Data.SqlClient.SqlParameter[] {
                            new System.Data.SqlClient.SqlParameter(integratedParameters[0], textControlManager.SelectedClient?.client_id ?? 0),
                            new System.Data.SqlClient.SqlParameter(integratedParameters[1], textControlManager.SelectedCase?.CaseID ?? string.Empty)
                        });
                    }
                    // This branch runs only when integrated parameters are off and no user
                    // parameters were given, so the query runs without a parameter array.
                    if (sqlParameters == null && !parameters.Any())
                    {
                        var columnNames = db.Database.ColumnNamesListSqlQuery(queryText);
                        // Count() forces the query to execute. The rows are discarded; only a
                        // thrown error matters.
                        db.Database.SqlQuery<object>(queryText).Count();
                        return columnNames;
                    }

                    if (sqlParameters != null)
                    {
                        parameters.AddRange(sqlParameters.Select(item => item.DbSqlParameter));
                    }
                    var columnList = db.Database.ColumnNamesListSqlQuery(queryText, parameters.ToArray());
                    // Fresh copies are made because ADO.NET lets a SqlParameter belong to only one
                    // parameter collection at a time, and the originals were already passed to
                    // ColumnNamesListSqlQuery.
                    var testParams = parameters.Select(item => ((ICloneable)item).Clone() as System.Data.SqlClient.SqlParameter).ToArray();
                    db.Database.SqlQuery<object>(queryText, testParams).Count();
                    return columnList;
                }
            }
            catch (Exception ex)
            {
                ShowError(CreateErrorMessage(ex), "Custom query error");
                return null;
            }

        }

        public static IEnumerable<string> LoadParameterNamesFromQueryText(string queryText)
        {
            if(!string.IsNullOrEmpty(queryText))
            {
                return queryText.Split(ParameterSeparators.Concat(new char[] { ',', '(', ')', '\t', '\r', '\n' }).ToArray(), StringSplitOptions.RemoveEmptyEntries).Where(item => item.StartsWith("@")).ToList();
            }
            return null;
        }

        /// <summary>
        /// Public and mutable, so changing it alters how LoadParameterNamesFromQueryText splits
        /// text.
        /// </summary>
        public static char[] ParameterSeparators = new char[] { ' ', '=', '<', '>', '\'', '"' };

        public static IEnumerable<SqlParameter> LoadSqlParametersFromQueryText(ITextControlManager textControlManager, string queryText)
        {
            var parameterNames = LoadParameterNamesFromQueryText(queryText);
            if(parameterNames != null)
            {
                return textControlManager.SqlParameters.Where(item => parameterNames.Any(nameItem => item.Name == nameItem.TrimStart('@'))).ToList();
            }
            return null;
        }

        /// <summary>
        /// Applies the attribute recursively to every file in the directory tree. Directories keep
        /// their own attributes, and each file's existing attributes are replaced rather than
        /// combined.
        /// </summary>
        public static void SetFileAttributes(string directory, FileAttributes attribute)
        {
            string[] allFiles = Directory.GetFiles(directory);
            foreach (string file in allFiles)
            {
                File.SetAttributes(file, attribute);
            }

            string[] allDirs = Directory.GetDirectories(directory);
            foreach (string dir in allDirs)
            {
                SetFileAttributes(dir, attribute);
            }
        }

        /// <summary>
        /// Appends one line per call to a log file in the current working directory. Each line is
        /// prefixed with the long date pattern "D", which carries the date but no time.
        /// </summary>
        public static void WriteLog(string message)
        {
            using (StreamWriter sw = new StreamWriter("TxEditorPluslog.txt", true))
            {
                sw.WriteLine($"{DateTime.Now:D}:{message}");
            }
        }

        public static DateTime GetBookDate(int txBookId)
        {
            return DateTime.Today;
        }

        /// <summary>
        /// Builds the same list as LoadColumnListFromCustomQuery, with integrated client and case
        /// first and then the user parameters. It returns them as object[] for calls that take a
        /// params object array, such as SqlQuery.
        /// </summary>
        public static object[] GetSqlParameters(ITextControlManager textControlManager, IEnumerable<SqlParameter> sqlParameters, bool includeIntergatedParameters)
        {
            var parameters = new List<System.Data.SqlClient.SqlParameter>();
            if (includeIntergatedParameters)
            {
                var integratedParameters = SqlParameter.IntegratedParameterNames.ToArray();
                parameters.AddRange(new System.Data.SqlClient.SqlParameter[] {
                        new System.Data.SqlClient.SqlParameter(integratedParameters[0], textControlManager.SelectedClient?.client_id ?? 0),
                        new System.Data.SqlClient.SqlParameter(integratedParameters[1], textControlManager.SelectedCase?.CaseID ?? string.Empty)
                    });
            }
            if (sqlParameters != null)
            {
                parameters.AddRange(sqlParameters.Select(item => item.DbSqlParameter));
            }
            return parameters.ToArray();
        }
    }
}
