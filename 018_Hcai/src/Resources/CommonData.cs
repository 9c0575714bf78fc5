/*
 * Gives the HCAI module its view of shared client state and dialogs, mostly by forwarding to
 * Client.Base.Resources.CommonData, and derives per-feature permission flags from that state. Most
 * flags combine three inputs: the base IsExpired flag, which turns them off; IsSa, which turns
 * them on; and a boolean on the current HCAIUserRole. HCAIUserRole is resolved on each read and
 * cached in a static field. When expired, it comes from the database; otherwise it comes from the
 * user's first HCAIUserParameter. Credential checks read the first Business_Center row, and the
 * message helpers show modal boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Pelterel.HcaiPms.Client.Enums;
using Client.Base.Models;
using Client.Base.Resources;
using Veldenia.Models;
using WPFCustomMessageBox;

namespace Hcai.Resources
{
    /// <summary>
    /// Общие данные
    /// </summary>
    public static class CommonData
    {
        /// <summary>
        /// Written by every read of HCAIUserRole. Once it holds a role whose UserRole is "Viewer",
        /// later reads return it without touching the database or the user parameters, so Viewer
        /// lasts for the rest of the process.
        /// </summary>
        private static HCAIUserRole _hcaiUserRole;

        #region Resources

        /// <summary>
        /// Уникальный идентификатор приложения
        /// </summary>
        public static string AppId => Client.Base.Resources.CommonData.AppId;

        /// <summary>
        /// Имя БД приложения
        /// </summary>
        public static string DefaultDataBaseName => Client.Base.Resources.CommonData.DefaultDataBaseName;

        /// <summary>
        /// Описание подключения к БД
        /// </summary>
        public static DbDescription SelectedDbDescription
        {
            // The value is kept in the base CommonData, not here, so both classes always see the
            // same selection.
            get => Client.Base.Resources.CommonData.SelectedDbDescription;
            set => Client.Base.Resources.CommonData.SelectedDbDescription = value;
        }

        /// <summary>
        /// Список описаний подключения к БД
        /// </summary>
        public static IEnumerable<DbDescription> DbDescriptions => Client.Base.Resources.CommonData.DbDescriptions;

        /// <summary>
        /// Допольнительная информация о пользователе
        /// </summary>
        public static string LoggedInInformation => Client.Base.Resources.CommonData.LoggedInInformation;

        /// <summary>
        /// Read live from the base class on every access, like IsSa; nothing is cached in this
        /// class.
        /// </summary>
        public static bool IsAdminUser => Client.Base.Resources.CommonData.IsAdminUser;

        public static bool IsSa => Client.Base.Resources.CommonData.IsSa;

        /// <summary>
        /// Пользователь в системе
        /// </summary>
        public static User User => Client.Base.Resources.CommonData.User;

        /// <summary>
        /// Параметры пользователя
        /// </summary>
        public static HCAIUserParameter UserParameter => User.HCAIUserParameters.FirstOrDefault();

        /// <summary>
        /// Доступы пользователё
        /// </summary>
        public static HCAIUserRole HCAIUserRole
        {
            // Order of checks: a cached Viewer role wins. Otherwise an expired installation loads
            // the role row named "Viewer", and a live one takes the role linked to UserParameter.
            // Either lookup can yield null, for example with no Viewer row or no user parameters,
            // and that null is cached and returned.
            get
            {
                // Если пользователь является просмотрщиком то не обращаемся к серверу
                if (_hcaiUserRole is { UserRole: "Viewer" }) return _hcaiUserRole;

                // Если период тестирования 
                if (Client.Base.Resources.CommonData.IsExpired)
                {
                    // A fresh context is opened and disposed for this query. If a Viewer row is
                    // found, the cache check above stops later reads from querying again.
                    using var context = new UniversalCPRContext();
                    _hcaiUserRole = context.HCAIUserRoles.FirstOrDefault(item => item.UserRole == "Viewer");
                }
                else
                {
                    // UserParameter is the first entry of User.HCAIUserParameters; with none, the
                    // role becomes null.
                    _hcaiUserRole = UserParameter?.HCAIUserRole;
                }

                return _hcaiUserRole;
            }
        }

        public static bool ShowSettingsOnStart
        {
            get
            {
                // The database is queried only for users who pass ManageUsersEnabled; everyone
                // else never gets the startup settings prompt.
                if (!ManageUsersEnabled)
                    return false;

                using var context = new UniversalCPRContext();
                // First() throws InvalidOperationException if Business_Center has no rows.
                var settings = context.Business_Center.First();
                // True when any of the ID, login or password is null or empty, the exact inverse
                // of IsHcaiSettings.
                return string.IsNullOrEmpty(settings.HCAIID) || string.IsNullOrEmpty(settings.HCAILogin) || string.IsNullOrEmpty(settings.HCAIPassword);
            }
        }

        /// <summary>
        /// Pattern shared by the flags below: expired gives false whatever the role; otherwise sa
        /// gives true without reading HCAIUserRole. Anyone else gets the role's flag. Example: not
        /// expired, IsSa false, ManageUsers true gives true.
        /// </summary>
        public static bool ManageUsersEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || HCAIUserRole.ManageUsers);

        public static bool ConfigureHcaiAccountEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || HCAIUserRole.ConfigureHCAIAccount);

        public static bool SyncOcfsInBulkEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || HCAIUserRole.SyncOCFsInBulk);

        public static bool PreviewModuleAuditLogEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || HCAIUserRole.PreviewModuleAuditLog);

        public static bool PreviewDocumentAuditLogEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || HCAIUserRole.PreviewDocumentAuditLog);

        public static bool SyncSingleOcfsEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || HCAIUserRole.SyncSingleOCFs);

        /// <summary>
        /// Gated by the role's SyncSingleOCFs flag, the same one SyncSingleOcfsEnabled uses.
        /// </summary>
        public static bool AdjustResponseOcfsEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || HCAIUserRole.SyncSingleOCFs);

        /// <summary>
        /// Reads a numeric field on the user instead of the role: only the value 1 enables it, any
        /// other number disables it.
        /// </summary>
        public static bool SubmitDocumentEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || User.HCAIFeatures == 1);

        /// <summary>
        /// This flag and PreviewDocumentSummaryEnabled skip the IsExpired check, so after expiry
        /// they still follow IsSa and the role.
        /// </summary>
        public static bool PrintDocumentListEnabled => IsSa || HCAIUserRole.PrintDocumentList;

        public static bool PreviewDocumentSummaryEnabled => IsSa || HCAIUserRole.PreviewDocumentSummary;

        public static bool StatusDocumentChangeEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || User.ChangeDocumentStatus == 1);

        public static bool StatusInvoiceChangeEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || User.ChangeInvoiceStatus == 1);

        public static bool ConfigureSettingsEnabled => ConfigureHcaiAccountEnabled;

        public static bool IsHcaiSettings(UniversalCPR context)
        {
            var settings = context.Business_Center.First();
            // True only when all three HCAI credentials on the first Business_Center row are
            // non-empty.
            return !string.IsNullOrEmpty(settings.HCAIID) && !string.IsNullOrEmpty(settings.HCAILogin) && !string.IsNullOrEmpty(settings.HCAIPassword);
        }

        public static bool IsHcaiSettingsCheckWithShow(UniversalCPR context)
        {
            // When a credential is missing, shows an error box asking to configure the account.
            // Returns the same result as IsHcaiSettings.
            var isHcaiSettings = IsHcaiSettings(context);
            if (!isHcaiSettings)
                ErrorMessage("Configure HCAI account!", @"Error");

            return isHcaiSettings;
        }

        public static HCAIStatusLog LastHcaiStatus(UniversalCPR context, long ocfId, DocumentType ocfType)
        {
            // The two invoice types are matched by InvoiceID and every other type by ReportID. The
            // row with the highest StatusOrder is taken as the latest, and null comes back when
            // none exist.
            if (ocfType == DocumentType.HCAIElectronicInvoice || ocfType == DocumentType.HSPIInvoice)
                return context.HCAIStatusLogs.Where(sl => sl.InvoiceID == ocfId).OrderByDescending(sl => sl.StatusOrder).FirstOrDefault();
            return context.HCAIStatusLogs.Where(sl => sl.ReportID == ocfId).OrderByDescending(sl => sl.StatusOrder).FirstOrDefault();
        }

        #endregion

        #region Messages

        /// <summary>
        /// Вывести сообщение об ошибке
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="caption">Заголовок</param>
        public static void ErrorMessage(string message, string caption = @"Error")
        {
            // The message helpers forward their arguments and defaults unchanged to the base
            // class, where the dialogs are built.
            Client.Base.Resources.CommonData.ErrorMessage(message, caption);
        }

        /// <summary>
        /// Вывести сообщение об ошибке
        /// </summary>
        /// <param name="ex">Исключение</param>
        /// <param name="deep">Глубина рекурсии</param>
        public static void ErrorMessage(Exception ex, int deep = 0)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, deep);
        }

        /// <summary>
        /// Вывести сообщение об ошибке
        /// </summary>
        /// <param name="ex">Исключение</param>
        /// <param name="caption">Заголовок</param>
        /// <param name="deep">Глубина рекурсии</param>
        public static void ErrorMessage(Exception ex, string caption, int deep = 0)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, caption, deep);
        }

        /// <summary>
        /// Вывести предупреждающее сообщение
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="caption">Заголовок</param>
        public static void WarningMessage(string message, string caption = @"Warning")
        {
            Client.Base.Resources.CommonData.WarningMessage(message, caption);
        }

        /// <summary>
        /// Вывести предупреждающее сообщение
        /// </summary>
        /// <param name="ex">Исключение</param>
        /// <param name="deep">Глубина рекурсии</param>
        public static void WarningMessage(Exception ex, int deep = 0)
        {
            Client.Base.Resources.CommonData.WarningMessage(ex, deep);
        }

        /// <summary>
        /// Вывести предупреждающее сообщение
        /// </summary>
        /// <param name="ex">Исключение</param>
        /// <param name="caption">Заголовок</param>
        /// <param name="deep">Глубина рекурсии</param>
        public static void WarningMessage(Exception ex, string caption, int deep = 0)
        {
            Client.Base.Resources.CommonData.WarningMessage(ex, caption, deep);
        }

        /// <summary>
        /// Вывести сообщение с подтверждением
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="caption">Заголовок</param>
        /// <returns>Результат</returns>
        public static bool Confirm(string message, string caption = @"")
        {
            return Client.Base.Resources.CommonData.Confirm(message, caption);
        }

        public static bool ConfirmWarningMessage(string message, string caption = @"")
        {
            return Client.Base.Resources.CommonData.ConfirmWarningMessage(message, caption);
        }

        public static bool ConfirmCustom(string message, string caption, string yesText = "Yes", string noText = "No")
        {
            // True only for an explicit Yes; No or any other result gives false. The button
            // captions come from yesText and noText.
            return CustomMessageBox.ShowYesNo(message, caption, yesText, noText,
                MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Вывести информационное сообщение
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="caption">Заголовок</param>
        public static void PromptMessage(string message, string caption = @"Prompt")
        {
            Client.Base.Resources.CommonData.PromptMessage(message, caption);
        }
        #endregion
    }
}
