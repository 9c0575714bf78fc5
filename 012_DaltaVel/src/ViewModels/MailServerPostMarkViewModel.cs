/*
 * Edits the sender name, reply-to address and PostMark acceptance in the first EM_Settings row,
 * switching between a view template and an edit template. OnRefresh caches the row, or a new
 * unsaved EM_Settings if there is none, in _emSettings, then copies its values to the properties
 * on the dispatcher. OnSendTestEmail combines the edited fields with the cached PostMark server
 * and stream values. SaveSettings writes the row and validates the integration unless resetting.
 * It then tells the main view model whether PostMark is in use and returns to the view template.
 */
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements;
using CustomElements.Commands;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Veldenia.Models;
using DaltaVel.Resources;
using UniversalCommunications.Email;
using UniversalCommunications.Notifications;
using UniversalInfrastructure.Communication.EBroadcastProcess;

namespace DaltaVel.ViewModels
{
    public class MailServerPostMarkViewModel : AbstractSettingsViewModel
    {
        #region Dependency properties

        public static readonly DependencyProperty IsAcceptProperty =
            DependencyProperty.Register("IsAccept", typeof(bool), typeof(MailServerPostMarkViewModel));

        /// <summary>
        /// Access to the PostMark service or not.
        /// </summary>
        public bool IsAccept
        {
            get { return (bool)GetValue(IsAcceptProperty); }
            set { SetValue(IsAcceptProperty, value); }
        }
        #endregion


        private const string SmtpViewTemplate = "MailServerViewTemplate";
        private const string SmtpEditTemplate = "MailServerEditTemplate";
        /// <summary>
        /// Set by OnRefresh. OnSendTestEmail reads its PostMark server and stream fields, so it
        /// holds the values from the last refresh, not the edited ones.
        /// </summary>
        private EM_Settings _emSettings;

        /// <summary>
        /// Command to modify a record.
        /// </summary>
        private readonly NotificationCommand _modifyCommand = new NotificationCommand(MailServerViewModel.ModifierId,
            MailServerViewModel.NotificationObjectId, Environment.MachineName, CommonData.User.UserName, CommonData.AppId,
            NotificationCommand.Actions.notify);

        public MailServerPostMarkViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "Settings/MailServerPostMarkView.xaml";
            ViewTemplate = SmtpViewTemplate;
            ResetCommand.Name = "Reset mail server settings";
            // Save is enabled only while IsAccept is true, so the user must accept PostMark before
            // saving.
            BindingOperations.SetBinding(SaveCommand, ModelCommand.IsEnabledProperty, new Binding("IsAccept") { Source = this });

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            
            Refresh();
            InvolveModificationListener();
        }
            

        /// <inheritdoc />
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // When no row exists, a new EM_Settings is used for display only; it is not added to
            // the context here.
            _emSettings = DbContext.EM_Settings.FirstOrDefault() ?? new EM_Settings();

            Task task = new Task(() =>
            {
                try
                {
                    // The values are posted to the dispatcher thread; only an exception thrown
                    // while posting is caught below.
                    Dispatcher.BeginInvoke(new Action<EM_Settings>(argSettings =>
                    {
                        // Null database values are shown as empty strings.
                        FromName = argSettings.FromName ?? string.Empty;
                        ReplyTo = argSettings.ReplyTo ?? string.Empty;
                        IsAccept = argSettings.AcceptPostMark;
                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                    }), _emSettings);
                }
                catch(Exception e)
                {
                    exception = e;
                }
            });

            task.Start();
            await task;

            return exception;
        }


        protected override void OnSendTestEmail(object dbSettings)
        {
            // Both fields are required; if either is blank or whitespace, no test is sent and no
            // message is shown.
            if (string.IsNullOrWhiteSpace(FromName) || string.IsNullOrWhiteSpace(ReplyTo))
            {
                return;
            }

            // Name and reply-to come from the edited fields, while the server and stream
            // identifiers come from the cached row.
            var settings = new Settings
            {
                IntegrationMethod = IntegrationMethodName,
                FromName = FromName?.Trim() ?? string.Empty,
                ReplyTo = ReplyTo?.Trim() ?? string.Empty,
                AcceptPostMark = IsAccept,
                PostMarkServerName = _emSettings.PostMarkServerName,
                PostMarkServerId = _emSettings.PostMarkServerId,
                PostMarkStreamBroadcastName = _emSettings.PostMarkStreamBroadcastName,
                PostMarkStreamBroadcastId = _emSettings.PostMarkStreamBroadcastId,
                PostMarkStreamTransactionalName = _emSettings.PostMarkStreamTransactionalName,
                PostMarkStreamTransactionalId = _emSettings.PostMarkStreamTransactionalId
            };

            SendTestEmail(TestEmail, settings);
        }

        /// <inheritdoc />
        protected override void OnReset(object argument)
        {
            // The fields are cleared, and SaveSettings(true) also removes the PostMark server data
            // and skips validation.
            FromName = string.Empty;
            ReplyTo = string.Empty;
            IsAccept = false;
            SaveSettings(true);
        }

        /// <summary>
        /// Returns to the view template and asks the manager to refresh its lists; ModelTemplate is
        /// not reloaded here.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            State = ViewModelState.idle;
            ViewTemplate = SmtpViewTemplate;
            ((IHyperlinkMenuViewModelManager)TableOfContentViewModelManager)?.RefreshLists();
        }

        protected override void OnEdit(object commandParameter)
        {
            State = ViewModelState.adding;
            ViewTemplate = SmtpEditTemplate;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        protected override void OnSave(object parameter, ViewModelState currentState)
        {
            SaveSettings(false);
        }

        /// <summary>
        /// Save method.
        /// </summary>
        private async void SaveSettings(bool isReset = false)
        {
            // A missing row is added to the context so that the SaveChanges below inserts it.
            var emSettings = DbContext.EM_Settings.FirstOrDefault();
            if (emSettings == null)
            {
                emSettings = new EM_Settings();
                DbContext.EM_Settings.Add(emSettings);
            }

            if (emSettings != null)
            {
                emSettings.FromName = FromName?.Trim() ?? string.Empty;
                emSettings.ReplyTo = ReplyTo?.Trim() ?? string.Empty;
                // Example: a reset stores AcceptPostMark false and IntegrationMethod null. A
                // normal save with IsAccept true stores true and IntegrationMethodName.
                emSettings.AcceptPostMark = !isReset && IsAccept;
                emSettings.IntegrationMethod = isReset ? null : IntegrationMethodName;

                if (isReset)
                {
                    // Only a reset removes the PostMark server, the stream identifiers and the
                    // creation time; a normal save keeps them.
                    emSettings.PostMarkServerName = null;
                    emSettings.PostMarkServerId = null;
                    emSettings.PostMarkStreamBroadcastName = null;
                    emSettings.PostMarkStreamBroadcastId = null;
                    emSettings.PostMarkStreamTransactionalName = null;
                    emSettings.PostMarkStreamTransactionalId = null;
                    emSettings.PostMarkServerCreatedAt = null;
                }
            }

            try
            {
                // If no row existed, a new one was added above and is stored here.
                DbContext.SaveChanges(ModificationListener, _modifyCommand);
            }
            catch (Exception exception)
            {
                // When the save fails, the message is shown and the method returns, leaving the
                // state and template unchanged.
                CommonData.ErrorMessage(exception.ExtendedEfMessage(), "Error");
                return;
            }

            if (!isReset)
            {
                // Validation runs only after a normal save, and only once the row has been stored.
                await ValidateEmailSettings(IntegrationMethodName);
            }

            // Follows the manager chain from MailServerViewModel through SettingsMenuViewModel to
            // MainViewModel. If any link has a different type, the flag is left as it is.
            if(TableOfContentViewModelManager is MailServerViewModel mailServerViewModel && mailServerViewModel.TableOfContentViewModelManager 
               is SettingsMenuViewModel settingsMenuViewModel && settingsMenuViewModel.HyperlinkMenuViewModelManager is MainViewModel mainViewModel)
            {
                // The flag is true after any normal save, even when IsAccept is false, and false
                // after a reset.
                mainViewModel.ServiceCommand.IsPostMark = !isReset;
            }

            State = ViewModelState.idle;

            // The page returns to the view template and reloads ModelTemplate after the manager
            // has refreshed its lists.
            ViewTemplate = SmtpViewTemplate;
            ((IHyperlinkMenuViewModelManager)TableOfContentViewModelManager)?.RefreshLists();
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
    }
}
