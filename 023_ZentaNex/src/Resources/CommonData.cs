/*
 * Gives this application one static entry point to shared settings, the signed-in user, database
 * metadata and message boxes. Most members forward to the same-named members of
 * Client.Base.Resources.CommonData, so state such as SelectedDbDescription lives there and is
 * shared with every caller of that class. A few members do their own work. IsEnabledUserManagement
 * and IsUserManagementRequired check per-module roles and user records, and ShowSettingsOnStart
 * queries the database. Each query opens its own UniversalCPRContext and disposes it before
 * returning, so every read sees the current tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data.Entity;

using WPFCustomMessageBox;

using Veldenia.Models;
using Client.Base.Models;
using Client.Base.Resources;
using static Client.Base.Resources.CommonData;

namespace ZentaNex.Resources
{
  public static class CommonData
  {
        #region Get data for configuration

        public static bool IsSa => Client.Base.Resources.CommonData.IsSa;

        private static bool IsAdminUser => Client.Base.Resources.CommonData.IsAdminUser;

        private static IEnumerable<string> AdminUserNames => Client.Base.Resources.CommonData.AdminUserNames;

        /// <summary>
        /// A fixed literal identifier for the application; it is not read from configuration.
        /// </summary>
        public static string AppId => "Universal EDT";

        #endregion

        #region BD storage

        /// <summary>
        /// Получить имя базы по умолчанию
        /// </summary>
        public static string DefaultDataBaseName => Client.Base.Resources.CommonData.DefaultDataBaseName;

        /// <summary>
        /// Both accessors forward to the base class, so a value set here is what any code reading
        /// the base property gets, and the reverse.
        /// </summary>
        public static DbDescription SelectedDbDescription
        {
            get => Client.Base.Resources.CommonData.SelectedDbDescription;
            set => Client.Base.Resources.CommonData.SelectedDbDescription = value;
        }

        public static IEnumerable<DbDescription> DbDescriptions => Client.Base.Resources.CommonData.DbDescriptions;

        public static string LoggedInInformation => Client.Base.Resources.CommonData.LoggedInInformation;

        /// <summary>
        /// Evaluates to the text "GetServiceCodesPage" through nameof, so the key follows a rename
        /// of the property.
        /// </summary>
        public static string GetServiceCodesPage => nameof(GetServiceCodesPage);

        public static IEnumerable<StoredProcedureInfo> StoredProcedures => Client.Base.Resources.CommonData.StoredProcedures;
        
        #endregion

        #region BD constants
        public static IEnumerable<EClaimsConstant> DbConstants => Client.Base.Resources.CommonData.DbConstants;

        public static bool StoredProcedureExists(string procedureName)
        {
            return Client.Base.Resources.CommonData.StoredProcedureExists(procedureName);
        }
        #endregion

        public static User User => Client.Base.Resources.CommonData.User;

        public static IEnumerable<Client.Base.ConfigurationModel.Module> AvailableModules => Client.Base.Resources.CommonData.AvailableModules;

        /// <summary>
        /// Check is user have any role that can manage users
        /// </summary>
        public static bool IsEnabledUserManagement
        {
            get
            {
                // IsExpired comes through the static import of the base class; when it is set,
                // user management is off before any module or role is looked at.
                if (IsExpired)
                {
                    return false;
                }
                // Results are OR-ed across modules, so one module whose role allows managing users
                // is enough; e.g. an eClaims role without ManageUsers plus an HCAI role with it
                // gives true.
                var result = false;
                foreach (var module in AvailableModules)
                {
                    switch (module.Name)
                    {
                        case "eClaims":
                            // Only the user's first parameter record for each module counts; a
                            // user with no record for that module adds false through the
                            // null-conditional and ?? false.
                            var eClaimsParameters = User.eClaimsUserParameters.FirstOrDefault();
                            result |= eClaimsParameters?.eClaimsUserRole.ManageUsers ?? false;
                            break;
                        case "WSIB (ON)":
                            var wsibParameters = User.WSIBUserParameters.FirstOrDefault();
                            result |= wsibParameters?.WSIBUserRole.ManageUsers ?? false;
                            break;
                        case "HCAI":
                            var hcaiParameters = User.HCAIUserParameters.FirstOrDefault();
                            result |= hcaiParameters?.HCAIUserRole.ManageUsers ?? false;
                            break;
                        case "OHIP":
                            var ohipParameters = User.OHIPUserParameters.FirstOrDefault();
                            result |= ohipParameters?.OHIPUserRole.ManageUsers ?? false;
                            break;
                        default:
                            // Modules with any other name are skipped and leave the result
                            // unchanged.
                            continue;
                    }
                }
                return result; 
            }
        }

        /// <summary>
        /// Get provinces list
        /// </summary>
        public static IEnumerable<Province> Provinces => Client.Base.Resources.CommonData.Provinces;

        /// <summary>
        /// Show settings window on start?
        /// It must be true when sa or admin has been 
        /// logged in, but doesn't set up business, e-claims parameters 
        /// or service codes
        /// </summary>
        public static bool ShowSettingsOnStart
        {
            get
            {
                // A new context on every read, so the answer reflects the current tables each time
                // the property is evaluated.
                using (var context = new UniversalCPRContext())
                {
                    // True only for the user names sa or admin, and only while at least one of
                    // business centers, eClaims provider registrations or service codes has no
                    // rows; once all three hold data it is false for every user.
                    return (User.UserName == "sa" || User.UserName == "admin")
                        && (!context.Business_Center.Any()
                        || !context.eClaimsProviderRegistrations.Any()
                        || !context.ServiceCodes.Any());
                }
            }
        }

        /// <summary>
        /// Get business name (used on the main window caption)
        /// </summary>
        public static string BusinessName => Client.Base.Resources.CommonData.BusinessName;

        /// <summary>
        /// Get taxes list
        /// </summary>
        public static IEnumerable<Tax> Taxes => Client.Base.Resources.CommonData.Taxes;

        /// <summary>
        /// Check is current user have administrative role
        /// </summary>
        /// <param name="moduleName">Avalilable module table name</param>
        /// <returns></returns>
        public static bool IsUserManagementRequired(string moduleName)
        {
            // A null or empty module name counts as requiring user management, and this is decided
            // before the admin check.
            if (string.IsNullOrEmpty(moduleName))
            {
                return true;
            }
            // For a named module, non-admin users always get false.
            if (!IsAdminUser)
            {
                return false;
            }

            try
            {
                using (var context = new UniversalCPRContext())
                {
                    switch (moduleName)
                    {
                        case "eClaims":
                            // Loads the module's user records, leaving out those whose name is in
                            // AdminUserNames.
                            var eClaimsUsers = context.eClaimsUserParameters
                                .Where(item => AdminUserNames.All(adminUser => adminUser != item.UserName))
                                .ToArray();
                            // True only when at least one non-admin user exists and none is
                            // available; e.g. two users both unavailable gives true, one available
                            // gives false, zero users gives false. The other module cases follow
                            // the same rule.
                            return eClaimsUsers.Any()
                                && eClaimsUsers.All(userItem => !userItem.IsAvailable);
                        case "WSIB (ON)":
                            var wsibUsers = context.WSIBUserParameters
                               .Where(item => AdminUserNames.All(adminUser => adminUser != item.UserName))
                               .ToArray();
                            return wsibUsers.Any()
                                && wsibUsers.All(userItem => !userItem.IsAvailable);
                        case "HCAI":
                            var hcaiUsers = context.HCAIUserParameters
                               .Where(item => AdminUserNames.All(adminUser => adminUser != item.UserName))
                               .ToArray();
                            return hcaiUsers.Any()
                                && hcaiUsers.All(userItem => !userItem.IsAvailable);
                        case "OHIP":
                            var ohipUsers = context.OHIPUserParameters
                               .Where(item => AdminUserNames.All(adminUser => adminUser != item.UserName))
                               .ToArray();
                            return ohipUsers.Any()
                                && ohipUsers.All(userItem => !userItem.IsAvailable);
                    }
                }
            }
            catch(Exception ex)
            {
                // A failure is shown with depth 5 and then falls through to false, as does a
                // module name that matches no case.
                ErrorMessage(ex, 5);
            }
            return false;
        }
        #region Exceptions handler

        public static string CreateDocumentId(string type, string id) => Client.Base.Resources.CommonData.CreateDocumentId(type, id);

        /// <summary>
        /// Show error message box
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        public static void ErrorMessage(string message, string caption = "Error")
        {
            Client.Base.Resources.CommonData.ErrorMessage(message, caption);
        }

        /// <summary>
        /// Show error message box
        /// </summary>
        /// <param name="ex"></param>
        public static void ErrorMessage(Exception ex, int deep = 0)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, deep);
        }

        /// <summary>
        /// Show error message box
        /// </summary>
        /// <param name="ex"></param>
        public static void ErrorMessage(Exception ex, string caption, int deep = 0)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, caption, deep);
        }

        public static bool Confirm(string message, string caption = "") => Client.Base.Resources.CommonData.Confirm(message, caption);

        /// <summary>
        /// Unlike Confirm, this uses the custom message box so the button captions can be replaced;
        /// it returns true only for Yes and false for any other result.
        /// </summary>
        public static bool ConfirmCustom(string message, string caption, string yesText = "Yes", string noText = "No") => CustomMessageBox.ShowYesNo(
            message, caption, yesText, noText, MessageBoxImage.Question) == MessageBoxResult.Yes;

        /// <summary>
        /// Show prompt message
        /// </summary>
        /// <param name="message"></param>
        public static void PromptMessage(string message, string caption = "Prompt")
        {
            Client.Base.Resources.CommonData.PromptMessage(message, caption);
        }


        #endregion

  }
}
