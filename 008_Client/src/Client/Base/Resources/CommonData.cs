using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Windows;
using Client.Base.ElteBex;
using Client.Base.Models;
using Encrypter;
using Veldenia.Models;
using Module = Client.Base.ConfigurationModel.Module;

namespace Client.Base.Resources
{
    /// <summary>
    /// Shared state of the signed-in session: the server list, the chosen server, the user, the
    /// modules the user may open, the licence state, plus the message boxes.
    /// </summary>
    public static class CommonData
    {
        public const string SaUserName = "sa";
        public const string AdminUserName = "admin";

        /// <summary>
        /// Module name -> whether the user holds an available parameter row of that module.
        /// Modules not listed here need no row.
        /// </summary>
        private static readonly Dictionary<string, Func<UniversalCPR, string, bool>> ModuleRights = new Dictionary<string, Func<UniversalCPR, string, bool>>
        {
            { "HCAI", (c, u) => c.HCAIUserParameters.Any(p => p.UserName == u && p.IsAvailable) },
            { "eClaims", (c, u) => c.eClaimsUserParameters.Any(p => p.UserName == u && p.IsAvailable) },
            { "WSIB (ON)", (c, u) => c.WSIBUserParameters.Any(p => p.UserName == u && p.IsAvailable) },
            { "OHIP", (c, u) => c.OHIPUserParameters.Any(p => p.UserName == u && p.IsAvailable) },
            { "eBroadcast", (c, u) => c.Users.Any(p => p.UserName == u && p.eBroadCastAccess != 0) },
        };

        /// <summary>
        /// A missing or unreadable server list is shown and ends the process.
        /// </summary>
        static CommonData()
        {
            try
            {
                DbDescriptions = DbDescription.Parse(File.ReadAllText(ConfigurationHelper.SrvDataBasesFile));
                SelectedDbDescription = DbDescriptions.FirstOrDefault(item => item.IsDefault) ?? DbDescriptions.First();
            }
            catch (Exception ex)
            {
                ErrorMessage(ex, "Initialization Error", 5);
                Environment.Exit(-1);
            }
        }

        public static string AppId => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name;

        public static string DefaultDataBaseName => ConfigurationHelper.DefaultDataBaseName;

        public static IEnumerable<DbDescription> DbDescriptions { get; private set; }

        public static DbDescription SelectedDbDescription { get; set; }

        public static User User { get; private set; }

        /// <summary>The name and password the user signed in with, handed on to the programs a module starts.</summary>
        public static string UserLogin { get; private set; }

        public static string UserPassword { get; private set; }

        public static IEnumerable<Module> AvailableModules { get; private set; } = Enumerable.Empty<Module>();

        public static IEnumerable<string> AdminUserNames { get; } = new[] { SaUserName, AdminUserName };

        public static bool IsSa => User?.UserName == SaUserName;

        public static bool IsAdminUser => AdminUserNames.Contains(User?.UserName);

        /// <summary>
        /// Set at login from the database's licence period (UniversalCPR.IsDatabaseActive); an
        /// expired licence disables the changing commands.
        /// </summary>
        public static bool IsExpired { get; private set; } = true;

        public static string BusinessName { get; private set; }

        public static IEnumerable<Province> Provinces { get; private set; } = Enumerable.Empty<Province>();

        public static IEnumerable<Tax> Taxes { get; private set; } = Enumerable.Empty<Tax>();

        public static IEnumerable<EClaimsConstant> DbConstants { get; private set; } = Enumerable.Empty<EClaimsConstant>();

        public static IEnumerable<StoredProcedureInfo> StoredProcedures { get; private set; } = Enumerable.Empty<StoredProcedureInfo>();

        public static string LoggedInInformation => $"[{User?.UserName} @ {SelectedDbDescription?.TotalName}]";

        /// <summary>
        /// Checks the user (Status 1, password) in the selected database and keeps the configured
        /// modules the user may open. Returns only an exception; a null User afterwards means the
        /// login was refused: badUserPassword tells a wrong name/password from missing rights.
        /// </summary>
        public static Exception SetUser(string userName, string password, IEnumerable<Module> modules, out bool badUserPassword)
        {
            badUserPassword = false;
            User = null;
            try
            {
                using (var context = new UniversalCPRContext())
                {
                    // The module rows and roles are loaded with the user, since the context is closed afterwards.
                    var user = context.Users
                        .Include(u => u.HCAIUserParameters.Select(p => p.HCAIUserRole))
                        .Include(u => u.eClaimsUserParameters.Select(p => p.eClaimsUserRole))
                        .Include(u => u.WSIBUserParameters.Select(p => p.WSIBUserRole))
                        .Include(u => u.OHIPUserParameters.Select(p => p.OHIPUserRole))
                        .FirstOrDefault(item => item.UserName == userName && item.Status == (int)UserStatus.Valid);
                    if (user == null || !new StringEncrypter().ValidatePassword(password, user.Password))
                    {
                        badUserPassword = true;
                        return null;
                    }

                    var isAdmin = AdminUserNames.Contains(user.UserName);
                    var available = modules.Where(m => isAdmin || !ModuleRights.TryGetValue(m.Name, out var hasRight) || hasRight(context, user.UserName)).ToList();
                    if (!available.Any())
                        return null;

                    IsExpired = !context.IsDatabaseActive();
                    BusinessName = context.Business_Center.Select(b => b.BusinessName).FirstOrDefault();
                    Provinces = context.Provinces.ToList();
                    Taxes = context.Taxes.ToList();
                    DbConstants = context.EClaimsConstants.ToList();
                    StoredProcedures = context.Database.SqlQuery<StoredProcedureInfo>("SELECT name FROM sys.procedures").ToList();
                    AvailableModules = available;
                    User = user;
                    UserLogin = userName;
                    UserPassword = password;
                }
            }
            catch (Exception exception)
            {
                return exception;
            }

            if (IsExpired)
                Application.Current?.Dispatcher.BeginInvoke(new Action(Dialogs.ExpiryDialog.ShowExpiry));
            return null;
        }

        /// <summary>
        /// Asks the service of the selected server for its version; a newer one is written for the
        /// updater and announced. A forced update (5 revisions or more behind) ends the program.
        /// </summary>
        public static bool CheckNewVersion() => CheckNewVersion(SelectedDbDescription?.ServerName);

        /// <summary>
        /// As above for the given SQL server; an empty name lets the checker take the only known one.
        /// </summary>
        public static bool CheckNewVersion(string sqlServer)
        {
            if (!UpdateChecker.CheckNewVersion(ref sqlServer, out var targetReleaseInfo, out var forcibly))
                return false;
            targetReleaseInfo.Write();
            if (forcibly)
            {
                WarningMessage($"Version {targetReleaseInfo.AppVersion} must be installed before the program can be used.", "Update required");
                Application.Current?.Shutdown();
            }
            else
            {
                PromptMessage($"Version {targetReleaseInfo.AppVersion} is available on {targetReleaseInfo.ServerMachineName}.", "Update");
            }
            return true;
        }

        public static bool StoredProcedureExists(string procedureName) => StoredProcedures.Any(item => string.Equals(item.name, procedureName, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Object id used for locks and notifications, such as "Template-12".
        /// </summary>
        public static string CreateDocumentId(string type, string id) => $"{type}-{id}";

        public static void ErrorMessage(string message, string caption = "Error") => Show(message, caption, MessageBoxImage.Error);

        public static void ErrorMessage(Exception ex, int deep = 0) => ErrorMessage(ex, "Error", deep);

        public static void ErrorMessage(Exception ex, string caption, int deep = 0) => Show(Join(ex, deep), caption, MessageBoxImage.Error);

        public static void WarningMessage(string message, string caption = "Warning") => Show(message, caption, MessageBoxImage.Warning);

        public static void WarningMessage(Exception ex, int deep = 0) => WarningMessage(ex, "Warning", deep);

        public static void WarningMessage(Exception ex, string caption, int deep = 0) => Show(Join(ex, deep), caption, MessageBoxImage.Warning);

        public static void PromptMessage(string message, string caption = "Prompt") => Show(message, caption, MessageBoxImage.Information);

        /// <summary>
        /// No is the default button, so pressing Enter does not confirm.
        /// </summary>
        public static bool Confirm(string message, string caption = "") =>
            MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;

        public static bool ConfirmWarningMessage(string message, string caption = "") =>
            MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;

        private static void Show(string message, string caption, MessageBoxImage image) => MessageBox.Show(message, caption, MessageBoxButton.OK, image);

        /// <summary>
        /// The message followed by up to deep inner messages, one a line.
        /// </summary>
        private static string Join(Exception ex, int deep)
        {
            var message = ex.Message;
            for (var current = ex.InnerException; current != null && deep-- > 0; current = current.InnerException)
                message += Environment.NewLine + current.Message;
            return message;
        }
    }
}
