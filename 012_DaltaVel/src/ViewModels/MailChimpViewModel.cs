/*
 * Manages the MailChimp settings page. It loads the single EM_SettingsMailChimp row and shows
 * either a key entry template or a connected view with the mailing list. OnRefresh creates the row
 * with an empty key if there is none, and picks MailChimpViewTemplate only when a key is stored
 * and ErrorInfo is empty. OnSave checks a non-empty key with SendClient.CheckMailChimpKey before
 * storing it; an empty key instead clears the MailChimp queue and the list, sync and status
 * fields. The Connect and Edit commands reopen key entry in the adding state, and Reset clears the
 * key and runs the save path.
 */
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements;
using CustomElements.Commands;
using BroadcastServiceLib;
using System;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Veldenia.Models;
using DaltaVel.Resources;
using DaltaVel.Models;
using UniversalCommunications.Email;
using UniversalCommunications.Notifications;

namespace DaltaVel.ViewModels
{
    public class MailChimpViewModel : TableOfContentsViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// Created once per application domain on first use of the type; the constructor passes it
        /// with NotificationObjectId to StartModificationListener.
        /// </summary>
        private static string ModifierId { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Built from CommonData.AppId, so every instance of this view model listens under the same
        /// object name.
        /// </summary>
        public static string NotificationObjectId { get; } = $"{CommonData.AppId}-MailChimpSettings";

        public static readonly DependencyProperty ErrorInfoProperty =
            DependencyProperty.Register(nameof(ErrorInfo), typeof(string), typeof(MailChimpViewModel));

        /// <summary>
        /// The error of the last key check; the key entry template stays while it is set.
        /// </summary>
        public string ErrorInfo
        {
            get { return (string)GetValue(ErrorInfoProperty); }
            set { SetValue(ErrorInfoProperty, value); }
        }

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(MailChimpViewModel));

        /// <summary>
        /// Access to the MailChimp service or not.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public static readonly DependencyProperty ApiKeyProperty =
            DependencyProperty.Register("ApiKey", typeof(string), typeof(MailChimpViewModel));

        /// <summary>
        /// MailChimp access key value.
        /// </summary>
        public string ApiKey
        {
            get { return (string)GetValue(ApiKeyProperty); }
            set { SetValue(ApiKeyProperty, value); }
        }

        public static readonly DependencyProperty DisableSSLProperty =
            DependencyProperty.Register("DisableSSL", typeof(bool), typeof(MailChimpViewModel));

        /// <summary>
        /// Whether SSL is disabled.
        /// </summary>
        public bool DisableSSL
        {
            get { return (bool)GetValue(DisableSSLProperty); }
            set { SetValue(DisableSSLProperty, value); }
        }

        public static readonly DependencyProperty MailingListProperty =
            DependencyProperty.Register("MailingList", typeof(MailChimpMailingListViewModel), typeof(MailChimpViewModel));

        /// <summary>
        /// MailChimp mailing list view model.
        /// </summary>
        public MailChimpMailingListViewModel MailingList
        {
            get { return (MailChimpMailingListViewModel)GetValue(MailingListProperty); }
            set { SetValue(MailingListProperty, value); }
        }

        public static readonly DependencyProperty LastInfoProperty =
            DependencyProperty.Register("LastInfo", typeof(string), typeof(MailChimpViewModel));

        /// <summary>
        /// Last push info.
        /// </summary>
        public string LastInfo
        {
            get { return (string)GetValue(LastInfoProperty); }
            set { SetValue(LastInfoProperty, value); }
        }

        private const string MailChimpApiSettingsViewTemplate = nameof(MailChimpApiSettingsViewTemplate);
        private const string MailChimpViewTemplate = nameof(MailChimpViewTemplate);

        /// <summary>
        /// Resource dictionaly address.
        /// </summary>
        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        /// <summary>
        /// Command to edit a record.
        /// </summary>
        public NamedModelCommand EditServiceCommand { get; } = new NamedModelCommand { Name = "Edit" };

        /// <summary>
        /// Command to manage API Key.
        /// </summary>
        public NamedModelCommand ConnectCommand { get; } = new NamedModelCommand { Name = "Connect to Mailchimp" };

        /// <summary>
        /// Command to reset MailChimp settings.
        /// </summary>
        public NamedModelCommand ResetCommand { get; } = new NamedModelCommand { Name = "Reset Mailchimp settings" };

        /// <summary>
        /// The commands are wired before the listener starts. The loading template is set before
        /// Refresh so the page shows something while OnRefresh runs.
        /// </summary>
        public MailChimpViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow,
            tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "Settings/MailChimpView.xaml";
            ((NamedModelCommand)DiscardCommand).Name = "Discard changes";
            ResetCommand.Executed += ResetCommand_Executed;
            ConnectCommand.Executed += ConnectCommand_Executed;
            EditServiceCommand.Executed += EditServiceCommand_Executed;
            InvolveModificationListener();
            StartModificationListener(ModifierId, NotificationObjectId);

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            Refresh();
        }

        /// <inheritdoc />
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            // Starts on the key entry template; only the check below switches to the connected
            // view.
            ViewTemplate = MailChimpApiSettingsViewTemplate;

            // OnSave returns without saving when no row exists, so the row is created and saved
            // here. It starts with an empty key, which keeps the page on key entry.
            EM_SettingsMailChimp settings = DbContext.EM_SettingsMailChimp.FirstOrDefault();
            if (settings == null)
            {
                settings = new EM_SettingsMailChimp { ApiKey = string.Empty };
                DbContext.EM_SettingsMailChimp.Add(settings);
                await DbContext.SaveChangesAsync();
            }
            // Example: a stored key with no pending error gives the connected view and a new
            // MailingList. After a failed key check, ErrorInfo is set, so the page stays on key
            // entry even though an older key is stored.
            if (!string.IsNullOrEmpty(settings.ApiKey) && string.IsNullOrEmpty(ErrorInfo))
            {
                ViewTemplate = MailChimpViewTemplate;
                MailingList = new MailChimpMailingListViewModel(OwnerWindow, this);
            }

            // Dependency properties must be set on the dispatcher thread, so the task only posts
            // the assignments with BeginInvoke. They run after posting, and only an exception
            // thrown while posting reaches the catch.
            Task task = new Task(() =>
            {
                try
                {
                    Dispatcher.BeginInvoke(
                        new Action<EM_SettingsMailChimp>(argSettings =>
                        {
                            // While an error is shown, the stored values are not copied back, so
                            // the key the user typed stays in the field.
                            if (string.IsNullOrEmpty(ErrorInfo))
                            {
                                // An empty stored key is shown as null rather than an empty
                                // string.
                                ApiKey = string.IsNullOrEmpty(argSettings.ApiKey) ? null : argSettings.ApiKey;
                                DisableSSL = argSettings.DisableSSL;

                                // Example: with a sync date, this gives two lines, "Last sync: "
                                // plus the date in the short "g" format, then "Last message: "
                                // plus the stored message and a period. With no date, LastInfo is
                                // null.
                                LastInfo = argSettings.LastSyncDate.HasValue
                                    ? $"Last sync: {argSettings.LastSyncDate.Value:g}" + Environment.NewLine +
                                      "Last message: " + argSettings.LastSyncMessage + "."
                                    : null;
                            }
                            else
                            {
                                LastInfo = null;
                            }

                            // IsActive follows the stored status whether or not an error is
                            // pending.
                            IsActive = argSettings.Status == (byte)SettingStates.Active;
                            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                        }), settings);
                }
                catch (Exception e)
                {
                    exception = e;
                }
            });

            task.Start();
            await task;

            return exception;
        }

        /// <inheritdoc />
        protected override void OnSave(object parameter, ViewModelState currentState)
        {
            // Cleared first so that a successful check or a disconnect leaves no stale error
            // behind.
            ErrorInfo = string.Empty;

            var settings = DbContext.EM_SettingsMailChimp.FirstOrDefault();

            if (settings == null)
            {
                return;
            }

            LastInfo = null;
            // The trimmed key is used for both the empty test and the stored value, so a key of
            // only spaces counts as empty.
            string apiKey = ApiKey?.Trim();

            // An empty key means disconnect: the queue is cleared, and the list and sync fields
            // are nulled with a Passive status. Nothing is sent to MailChimp.
            if (string.IsNullOrEmpty(apiKey))
            {
                EmailQueueHelper.ClearMailChimpQueue(DbContext);

                IsActive = false;
                settings.ListId = null;
                settings.ListName = null;
                settings.ApiKey = string.Empty;
                settings.Status = (byte)SettingStates.Passive;
                settings.LastSyncDate = null;
                settings.LastSyncMessage = null;
                DbContext.SaveChanges(ModificationListener);
                return;
            }

            // On failure, errorInfo carries the reason text, which is added to ErrorInfo below.
            bool res = SendClient.CheckMailChimpKey(apiKey, out string errorInfo);

            if (res)
            {
                EmailQueueHelper.ClearMailChimpQueue(DbContext);

                // Saving a different key drops the list, sync frequency and sync history. Saving
                // the same key again keeps them, and so does a null stored key.
                if (settings.ApiKey != null && !settings.ApiKey.Equals(apiKey))
                {
                    settings.ListId = null;
                    settings.ListName = null;
                    settings.SyncFrequency = null;
                    settings.LastSyncDate = null;
                    settings.LastSyncMessage = null;
                }

                settings.ApiKey = apiKey;
                settings.DisableSSL = DisableSSL;
                // apiKey is non-empty at this point, so this always yields Active.
                settings.Status = string.IsNullOrEmpty(settings.ApiKey) ? (byte)SettingStates.Passive : (byte)SettingStates.Active;
                ErrorInfo = string.Empty;

                IsActive = settings.Status == (byte)SettingStates.Active;
                DbContext.SaveChanges(ModificationListener);
                State = ViewModelState.idle;
            }
            else
            {
                // The adding state keeps the edit form open. The set ErrorInfo makes the next
                // refresh stay on key entry.
                State = ViewModelState.adding;
                ErrorInfo = "MailChimp integration error: " + errorInfo;
            }
        }

        /// <summary>
        /// Actions foe reset command.
        /// </summary>
        protected virtual void OnReset(object argument)
        {
            // ApiKey is emptied and then SaveCommand runs, so OnSave takes its empty-key branch
            // and clears the stored settings.
            LastInfo = null;
            ApiKey = string.Empty;
            SaveCommand.Execute(null);
        }

        /// <inheritdoc />
        protected override void OnDiscard(object commandParameter)
        {
            // Clearing the error lets the next refresh show the connected view again if a key is
            // stored.
            ErrorInfo = string.Empty;
            State = ViewModelState.idle;
        }

        /// <summary>
        /// Always returns to key entry, even when the connected view is shown.
        /// </summary>
        private void EditServiceCommand_Executed(object sender, DoWorkEventArgs e)
        {
            State = ViewModelState.adding;
            ViewTemplate = MailChimpApiSettingsViewTemplate;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        /// <summary>
        /// The key field is emptied but ViewTemplate is left as it is, so the template reloaded
        /// here is whichever one the last refresh chose.
        /// </summary>
        private void ConnectCommand_Executed(object sender, DoWorkEventArgs e)
        {
            ApiKey = string.Empty;
            State = ViewModelState.adding;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        /// <summary>
        /// Handles the receiving reset request.
        /// </summary>
        protected virtual void ResetCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The reset runs only after the user confirms; the command argument is passed on to
            // OnReset.
            bool confirmed = CommonData.Confirm("This will clear and initialize MailChimp settings." + Environment.NewLine + Environment.NewLine +
                                                "Are you sure you want to reset? ",
                "Reset MailChimp settings");

            if (confirmed)
            {
                OnReset(e.Argument);
            }
        }

        /// <summary>
        /// The page takes on the mailing list's state. MailingList is assigned only by OnRefresh in
        /// the connected case.
        /// </summary>
        public void RefreshLists()
        {
            State = MailingList.State;
        }

        public void RefreshDocumentCounter()
        {
        }
    }
}
