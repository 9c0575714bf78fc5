/*
 * Serves as the application's static entry point for shared data and user feedback. Most members
 * forward to Client.Base.Resources.CommonData: the database choice, the logged-in user, stored
 * procedures, document ids and message boxes. The rest turn the logged-in user's privilege
 * dictionary into one flag per feature. SetPrivileges fills that dictionary, which UserIsEnabled
 * reads, so it has to run after login and before any flag is used. Most flags also require
 * Client.Base's IsExpired to be false. ShowSettingsOnStart combines the settings permissions, the
 * two start flags set by the start routines and a live mail-server check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Windows;
using DaltaVel.Dialogs;
using System.Windows.Controls;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Windows.Ink;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Xps.Packaging;
using System.Windows.Markup;
using System.Windows.Xps.Serialization;
using System.Xaml;
using Client.Base.Models;
using System.Data.Entity;

namespace DaltaVel.Resources
{
    public static class CommonData
    {
        public static bool MustShowEMailSettingsOnStart { get; set; }
        public static bool MustShowSmsSettingsOnStart { get; set; }
        /// <summary>
        /// A new database context is opened on every read. Evaluation short-circuits. If
        /// ConfigureSettingsEnabled is false, the result is false. Otherwise, either start flag
        /// being true gives true before the database is queried. Only when both start flags are
        /// false does the mail-server check run, and any result other than 1 then gives true.
        /// </summary>
        public static bool ShowSettingsOnStart
        {
            get
            {
                using (var dbContext = new UniversalCPRContext())
                {
                    return ConfigureSettingsEnabled
                        && (MustShowEMailSettingsOnStart
                        || MustShowSmsSettingsOnStart
                        || BroadcastServiceLib.EmailQueueHelper.CheckMailServerSettings(dbContext) != 1);
                }
            }
        }

        #region CommonData

        public static string AppId
        {
            get { return "eBroadcast"; }
        }

        public static string DefaultDataBaseName
        {
            get
            {
                return Client.Base.Resources.CommonData.DefaultDataBaseName;
            }
        }

        public static Client.Base.Resources.DbDescription SelectedDbDescription
        {
            get
            {
                return Client.Base.Resources.CommonData.SelectedDbDescription;
            }
            set
            {
                Client.Base.Resources.CommonData.SelectedDbDescription = value;
            }
        }

        public static IEnumerable<Client.Base.Resources.DbDescription> DbDescriptions
        {
            get
            {
                return Client.Base.Resources.CommonData.DbDescriptions;
            }
        }

        public static string BusinessName
        {
            get
            {
                return Client.Base.Resources.CommonData.BusinessName;
            }
        }

        public static string LoggedInInformation
        {
            get
            {
                return Client.Base.Resources.CommonData.LoggedInInformation;
            }
        }

        /// <summary>
        /// Returns its own name as a plain key string.
        /// </summary>
        public static string GetServiceCodesPage
        {
            get
            {
                return "GetServiceCodesPage";
            }
        }

        public static IEnumerable<Veldenia.Models.StoredProcedureInfo> StoredProcedures
        {
            get
            {
                return Client.Base.Resources.CommonData.StoredProcedures;
            }
        }

        public static Boolean StoredProcedureExists(string procedureName)
        {
            return Client.Base.Resources.CommonData.StoredProcedureExists(procedureName);
        }

        public static Veldenia.Models.User User
        {
            get
            {
                return Client.Base.Resources.CommonData.User;
            }
        }

        /// <summary>
        /// Gives the logged-in user the eBroadcast permissions of his role (EM_UserRole); the
        /// admin users get them all.
        /// </summary>
        public static void SetPrivileges()
        {
            // The role is looked up by the current user's UserName with FirstOrDefault, so an
            // unknown user gets the role id type's default value and matches no role relation. The
            // granted privilege ids are then read into a list.
            using (var dbContext = new UniversalCPRContext())
            {
                var isAdmin = Client.Base.Resources.CommonData.IsAdminUser;
                var roleId = dbContext.Users.Where(u => u.UserName == User.UserName).Select(u => u.EMUserRoleId).FirstOrDefault();
                var granted = dbContext.EM_PrivilegeToUserRoleRelation.Where(r => r.UserRoleId == roleId).Select(r => r.PrivilegeId).ToList();
                // Every EM_Privilege row becomes one dictionary entry keyed by PermissionType. A
                // duplicate PermissionType makes ToDictionary throw ArgumentException. Example:
                // privileges 1 'Only view broadcasts' and 2 'Create and manage Templates', with
                // granted list [2], give {view: false, templates: true} for a non-admin and both
                // true for an admin.
                User.SetPrivileges(dbContext.EM_Privilege.ToList().ToDictionary(p => p.PermissionType, p => isAdmin || granted.Contains(p.Id)));
            }
        }

        /// <summary>
        /// A permission missing from the dictionary gives false instead of a KeyNotFoundException.
        /// Keys are compared exactly, so the strings used by the flags below must match the
        /// PermissionType text character for character, or the flag silently stays false.
        /// </summary>
        public static bool UserIsEnabled(string permissionType)
        {
            return User.EmPrivileges.ContainsKey(permissionType) && User.EmPrivileges[permissionType];
        }

        public static bool ConfigureSmsServerSettingsEnabled
        {
            get
            {
                return !Client.Base.Resources.CommonData.IsExpired && UserIsEnabled("Configure SMS server settings");
            }
        }

        public static bool ConfigureMailServerSettingsEnabled
        {
            get
            {
                return !Client.Base.Resources.CommonData.IsExpired && UserIsEnabled("Configure mail server settings");
            }
        }

        public static bool ManageeBroadcastUsersEnabled
        {
            get
            {
                return !Client.Base.Resources.CommonData.IsExpired && UserIsEnabled("Manage eBroadcast users");
            }
        }

        public static bool ConfigureNotificationsEnabled
        {
            get
            {
                return !Client.Base.Resources.CommonData.IsExpired && UserIsEnabled("Configure notifications");
            }
        }

        /// <summary>
        /// This flag does not check IsExpired, so browsing the queue log stays allowed after
        /// expiry. OnlyViewBroadcastsEnabled behaves the same way.
        /// </summary>
        public static bool BrowseAndSearchQueueLogEnabled
        {
            get
            {
                return UserIsEnabled("Browse and search queue log");
            }
        }

        public static bool CreateAndManageSmsBroadcastsEnabled
        {
            get
            {
                return !Client.Base.Resources.CommonData.IsExpired && UserIsEnabled("Create and manage SMS broadcasts");
            }
        }

        public static bool CreateAndManageEmailBroadcastsEnabled
        {
            get
            {
                return !Client.Base.Resources.CommonData.IsExpired && UserIsEnabled("Create and manage Email broadcasts");
            }
        }

        public static bool CreateAndManageTemplatesEnabled
        {
            get
            {
                return !Client.Base.Resources.CommonData.IsExpired && UserIsEnabled("Create and manage Templates");
            }
        }

        public static bool OnlyViewBroadcastsEnabled
        {
            get
            {
                return UserIsEnabled("Only view broadcasts");
            }
        }

        /// <summary>
        /// Any one of the three settings permissions is enough. ConfigureNotificationsEnabled is
        /// not part of it. This flag gates both ShowSettingsOnStart and
        /// StartMethods.ShowMailSettings.
        /// </summary>
        public static bool ConfigureSettingsEnabled
        {
            get
            {
                return ConfigureSmsServerSettingsEnabled || ConfigureMailServerSettingsEnabled || ManageeBroadcastUsersEnabled;
            }
        }

        /// <summary>
        /// The merge tags a notification subject may use (display name, merge field).
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> SubjectTemplatesList { get; } = new Dictionary<string, string>
        {
            { "Patient first name", "PatientFirstName" },
            { "Patient last name", "PatientLastName" },
            { "Facility name", "BusinessName" },
            { "Facility phone", "BusinessPhone" },
            { "Facility email", "BusinessEmail" }
        };

        /// <summary>
        /// Forwards both parts unchanged; the id format comes from Client.Base.
        /// </summary>
        public static string CreateDocumentId(string type, string id)
        {
            return Client.Base.Resources.CommonData.CreateDocumentId(type, id);
        }

        // Message box.
        public static void ErrorMessage(this string message, string caption = "Error")
        {
            // Written as an extension method so a call site can write "text".ErrorMessage().
            Client.Base.Resources.CommonData.ErrorMessage(message, caption);
        }

        /// <summary>
        /// Extension on Exception so a catch block can call ex.ErrorMessage(). The deep value is
        /// passed through unchanged.
        /// </summary>
        public static void ErrorMessage(this Exception ex, int deep = 0)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, deep);
        }

        public static void ErrorMessage(this Exception ex, string caption, int deep = 0)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, caption, deep);
        }

        public static void WarningMessage(string message, string caption = "Warning")
        {
            Client.Base.Resources.CommonData.WarningMessage(message, caption);
        }

        public static void WarningMessage(Exception ex, int deep = 0)
        {
            Client.Base.Resources.CommonData.WarningMessage(ex, deep);
        }

        public static void WarningMessage(Exception ex, string caption, int deep = 0)
        {
            Client.Base.Resources.CommonData.WarningMessage(ex, caption, deep);
        }

        /// <summary>
        /// Returns the user's yes/no answer. StartMethods relies on it to decide whether to open
        /// the settings window. The caption defaults to empty.
        /// </summary>
        public static bool Confirm(string message, string caption = "")
        {
            return Client.Base.Resources.CommonData.Confirm(message, caption);
        }

        public static void PromptMessage(string message, string caption = "Prompt")
        {
            Client.Base.Resources.CommonData.PromptMessage(message, caption);
        }
        #endregion
    }
}
