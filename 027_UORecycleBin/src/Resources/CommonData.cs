// ReSharper disable once CheckNamespace

namespace UO_Recycle_Bin.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Validation;
    using System.IO;
    using System.Linq;
    using Client.Base;
    using DbContext;
    using Encrypter;
    using Veldenia.Models;
    using Environment = System.Environment;

    /// <summary>
    /// Process-wide store for configuration values, the list of database descriptions, the
    /// logged-in user and message-box helpers; its static constructor loads the database list.
    /// </summary>
    public static class CommonData
    {

        /// <summary>
        /// The two built-in accounts that SetUser admits only while no other active user exists.
        /// </summary>
        public const string SaUserName = "sa";
        public const string AdminUserName = "admin";

        public const string PatientManagerDirectoryName = "PatientManager";
        public const string PresetManagerDirectoryName = "PresetManager";

        /// <summary>
        /// These configuration values are read once, when the type initialises.
        /// </summary>
        public static readonly string RecycleBinTemporaryDirectory = BaseInfrastructure.Configuration.ConfigurationHelper.GetString("RecycleBinTemporaryDirectory");


        public static readonly string TXTextControlLauncher = BaseInfrastructure.Configuration.ConfigurationHelper.GetString("TXTextControlLauncher");

        /// <summary>
        /// The setting is split on spaces, commas and semicolons with empty entries dropped: "docx,
        /// pdf;txt" gives docx, pdf and txt, and a missing setting gives an empty array.
        /// </summary>
        public static readonly string[] InternalViewerFileTypes = (BaseInfrastructure.Configuration.ConfigurationHelper.GetString("InternalViewerFileTypes")
                                                                   ?? string.Empty).Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        /// <summary>
        /// Read from the entry assembly on every access.
        /// </summary>
        public static string AppId => System.Reflection.Assembly.GetEntryAssembly().GetName().Name;

        public static readonly string DefaultDataBaseName = ConfigurationHelper.DefaultDataBaseName;

        /// <summary>
        /// Runs before any static member is first used, so the database list is loaded before
        /// anything reads SelectedDbDescription; if loading fails the process exits.
        /// </summary>
        static CommonData()
        {
            GetDbDescriptions();
        }

        public static DbDescription SelectedDbDescription { get; set; }
        /// <summary>
        /// A deferred query over the file contents: each enumeration re-splits the text and creates
        /// new DbDescription objects.
        /// </summary>
        public static IEnumerable<DbDescription> DbDescriptions { get; private set; }

        private static void GetDbDescriptions()
        {
            try
            {
                string content;
                using (var dbDescriptionsStream = new FileStream(ConfigurationHelper.SrvDataBasesFile, FileMode.Open, FileAccess.Read))
                {
                    content = new StreamReader(dbDescriptionsStream).ReadToEnd();
                }

                // Each non-empty line holds tab-separated fields in this order: default flag,
                // server, IP address, version, database and display name. A line with fewer than
                // six fields throws when it is parsed.
                DbDescriptions = content.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(item =>
                    {
                        var fields = item.Split('\t');
                        // A flag that does not parse, such as "yes", counts as false; "True" and
                        // "true" both count as true.
                        bool.TryParse(fields[0], out var isDefault);
                        return new DbDescription
                        {
                            IsDefault = isDefault,
                            ServerName = fields[1],
                            IpAddress = fields[2],
                            ServerVersion = fields[3],
                            DatabaseName = fields[4],
                            DisplayName = fields[5]
                        };
                    });

                // The line flagged as default wins, otherwise the first line; an empty file makes
                // First throw and lands in the catch.
                SelectedDbDescription = DbDescriptions.FirstOrDefault(item => item.IsDefault);
                if (SelectedDbDescription == null)
                {
                    SelectedDbDescription = DbDescriptions.First();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage(ex, "Initialization Error", 5);
                // After the error is shown, the process ends with exit code -1.
                Environment.Exit(-1);
            }
        }

        public static User User { get; private set; }

        public static RecycleBinUserParameter UserParameter { get; private set; }

        public static RecycleBinUserRole UserRole { get; private set; }

        public static bool ShowSettingsOnStart { get; private set; }

        /// <summary>
        /// Returns an exception only when the lookup itself fails. A wrong name or password also
        /// returns null, but leaves UserParameter null and does not set User or UserRole.
        /// </summary>
        public static System.Exception SetUser(string usr, string pwd)
        {
            try
            {
                using (var dbContext = new UniversalCPRContext())
                {
                    var stringEncrypter = new StringEncrypter();
                    // Only parameters whose user has Status 1 are counted here.
                    var users = dbContext.RecycleBinUserParameters.Where(item => item.User.Status == 1).ToList();
                    // Cleared first, so any refused attempt leaves UserParameter null.
                    UserParameter = null;
                    // Allow user "admin" login if not more users exist
                    if (users.Count(item => item.UserName != SaUserName && item.UserName != AdminUserName) == 0)
                    {
                        // With no active account besides sa and admin, only those two names can
                        // log in; any other name falls through with UserParameter null.
                        if (usr == SaUserName)
                        {
                            // This lookup runs over all parameters, not just the active list
                            // loaded above.
                            UserParameter = dbContext.RecycleBinUserParameters.FirstOrDefault(item => item.User.UserName == SaUserName);

                            if (UserParameter is null 
                                || !stringEncrypter.ValidatePassword(pwd, UserParameter.User.Password)
                            )
                            {
                                return null;
                            }

                            ShowSettingsOnStart = true;
                        }
                        else if (usr == AdminUserName)
                        {
                            UserParameter = dbContext.RecycleBinUserParameters.FirstOrDefault(item => item.User.UserName == AdminUserName);
                            
                            if (UserParameter is null 
                                || !stringEncrypter.ValidatePassword(pwd, UserParameter.User.Password)
                            )
                            {
                                return null;
                            }

                            ShowSettingsOnStart = true;
                        }
                    }
                    else
                    {
                        // Otherwise the first active parameter that is available, matches the name
                        // and passes the password check is taken.
                        UserParameter = users.FirstOrDefault(item => item.IsAvailable
                            && item.User.UserName == usr
                            && stringEncrypter.ValidatePassword(pwd, item.User.Password)
                        );
                    }

                    if (UserParameter is null)
                    {
                        return null;
                    }

                    // Role and user are copied from the matched parameter only on success.
                    UserRole = UserParameter.RecycleBinUserRole;
                    User = UserParameter.User;
                }
            }
            catch (Exception exception)
            {
                return exception;
            }

            return null;
        }

        public static void ErrorMessage(string message, string caption = "Error")
        {
            System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

        public static void ErrorMessage(Exception ex, int deep = 0)
        {
            ErrorMessage(ex, "Error", deep);
        }

        /// <summary>
        /// Appends the messages of up to deep inner exceptions, one per line: with chain A→B→C and
        /// deep 5 the box shows A, B and C, while deep 0 shows A only.
        /// </summary>
        public static void ErrorMessage(Exception ex, string caption, int deep = 0)
        {
            var currentEx = ex;
            var message = currentEx.Message;
            for (var i = 0; i < deep; i++)
            {
                currentEx = currentEx.InnerException;
                if (currentEx == null)
                {
                    break;
                }

                message += Environment.NewLine + currentEx.Message;
            }

            System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

        /// <summary>
        /// For entity validation errors, appends every validation message to the top message; for
        /// anything else, returns only the innermost exception's message, e.g. A→B→C gives C and a
        /// lone A gives A.
        /// </summary>
        public static string InworkException(System.Exception ex)
        {
            var message = ex.Message;
            if (ex is DbEntityValidationException dbEx)
            {
                if (dbEx.EntityValidationErrors != null)
                {
                    foreach (var entityErrors in dbEx.EntityValidationErrors)
                    {
                        foreach (var validationError in entityErrors.ValidationErrors)
                        {
                            message += Environment.NewLine + validationError.ErrorMessage;
                        }
                    }
                }
            }
            else
            {
                for (var innerException = ex.InnerException; innerException != null; innerException = innerException.InnerException)
                {
                    message = innerException.Message;
                }
            }

            return message;
        }

        public static void WarningMessage(string message, string caption = "Warning")
        {
            System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }

        public static void WarningMessage(Exception ex, int deep = 0)
        {
            WarningMessage(ex, "Warning", deep);
        }

        /// <summary>
        /// Same inner-exception walk as ErrorMessage, shown with a warning icon.
        /// </summary>
        public static void WarningMessage(Exception ex, string caption, int deep = 0)
        {
            var currentEx = ex;
            var message = currentEx.Message;
            for (var i = 0; i < deep; i++)
            {
                currentEx = currentEx.InnerException;
                if (currentEx == null)
                {
                    break;
                }

                message += Environment.NewLine + currentEx.Message;
            }

            System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }

        /// <summary>
        /// No is the default button, and the result is true only when the user picks Yes.
        /// </summary>
        public static bool Confirm(string message, string caption = "")
        {
            return System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No)
                == System.Windows.MessageBoxResult.Yes;
        }

        /// <summary>
        /// Shown with an information icon and a single OK button.
        /// </summary>
        public static void PromptMessage(string message, string caption = "Prompt")
        {
            System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Information);
        }
    }
}
