/*
 * Edits the SMS account key and the optional dedicated sender number kept in the first
 * EM_SmsSettings row, and sends test messages through a remote transport. OnRefresh creates the
 * row if it is missing and copies its values to the properties on the dispatcher. OnEdit and
 * OnDiscard switch between the view and edit templates. SaveSettings writes trimmed values, or
 * nulls on reset, and returns to the view template. The test uses the TestEmail field as the phone
 * number and shows the channel error, exception message or response text in a dialog.
 */
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements;
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Veldenia.Models;
using DaltaVel.Resources;
using UniversalCommunications.Email;
using UniversalCommunications.Notifications;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.EBroadcastProcess;
using UniversalInfrastructure.ConfigSettings;

namespace DaltaVel.ViewModels
{
    public class SMSServiceViewModel : AbstractSettingsViewModel
    {
        #region Dependency properties

        public static readonly DependencyProperty AccountKeyProperty =
            DependencyProperty.Register("AccountKey", typeof(string), typeof(SMSServiceViewModel));

        /// <summary>
        /// SMS service account key.
        /// </summary>
        public string AccountKey
        {
            get { return (string)GetValue(AccountKeyProperty); }
            set { SetValue(AccountKeyProperty, value); }
        }

        public static readonly DependencyProperty SenderNumberProperty =
            DependencyProperty.Register("SenderNumber", typeof(string), typeof(SMSServiceViewModel));

        /// <summary>
        /// SMS service provide number value.
        /// </summary>
        public string SenderNumber
        {
            get { return (string)GetValue(SenderNumberProperty); }
            set { SetValue(SenderNumberProperty, value); }
        }

        /// <summary>
        /// Current service provider.
        /// </summary>
        public Dictionary<SMSServiceProvider, string> ServiceProviders { get; set; } =
            new Dictionary<SMSServiceProvider, string> { { SMSServiceProvider.SwiftSmsGateway, "Swift SMS Gateway" } };

        public static readonly DependencyProperty CurrentServiceProviderProperty =
            DependencyProperty.Register("CurrentServiceProvider", typeof(string), typeof(SMSServiceViewModel));

        /// <summary>
        /// Current service provider.
        /// </summary>
        public string CurrentServiceProvider
        {
            get { return (string)GetValue(CurrentServiceProviderProperty); }
            set { SetValue(CurrentServiceProviderProperty, value); }
        }

        /// <summary>
        /// Set by OnRefresh when a dedicated number is stored. OnSave drops SenderNumber when this
        /// is false.
        /// </summary>
        public static readonly DependencyProperty IsSenderNumberPresentProperty =
            DependencyProperty.Register("IsSenderNumberPresent", typeof(bool), typeof(SMSServiceViewModel));

        /// <summary>
        /// Access to the SMS service from a dedicated number.
        /// </summary>
        public bool IsSenderNumberPresent
        {
            get { return (bool)GetValue(IsSenderNumberPresentProperty); }
            set { SetValue(IsSenderNumberPresentProperty, value); }
        }
        #endregion

        private const string SmsViewTemplate = "SMSServiceViewTemplate";
        private const string SmsEditViewTemplate = "SMSServiceEditViewTemplate";

        /// <summary>
        /// Conmmand to edit SMS service settings.
        /// </summary>
        public NamedModelCommand ConfigureCommand { get; } = new NamedModelCommand { Name = "Configure" };

        /// <summary>
        /// ConfigureCommand opens the edit template through the base EditCommand_Execute handler.
        /// The listener is registered under the application id with an SMS settings suffix.
        /// </summary>
        public SMSServiceViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(
            ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "Settings/SMSServiceView.xaml";
            ViewTemplate = SmsViewTemplate;
            ResetCommand.Name = "Reset SMS service settings";
            ConfigureCommand.Executed += EditCommand_Execute;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            
            Refresh();
            InvolveModificationListener();
            StartModificationListener(CommonData.AppId + "-SMSServiceSettings");
        }

        /// <summary>
        /// Replaces the base handler to show an SMS-specific confirmation; the reset runs only when
        /// the user confirms.
        /// </summary>
        protected override void ResetCommand_Executed(object sender, DoWorkEventArgs e)
        {
            bool confirmed = CommonData.Confirm("Are you sure you want to reset" + Environment.NewLine + "the SMS Host Configuration settings? ",
                "Reset SMS settings");

            if (confirmed)
            {
                OnReset(e.Argument);
            }
        }

        /// <inheritdoc />
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            // The row is created and saved at once, because SaveSettings returns without doing
            // anything when no row exists.
            var settings = DbContext.EM_SmsSettings.FirstOrDefault();

            if (settings == null)
            {
                settings = new EM_SmsSettings();
                DbContext.EM_SmsSettings.Add(settings);
                DbContext.SaveChanges();
            }

            Task task = new Task(() =>
            {
                try
                {
                    Dispatcher.BeginInvoke(new Action<EM_SmsSettings>(argSettings =>
                    {
                        // The provider name does not come from the stored row; it is always the
                        // first dictionary value.
                        CurrentServiceProvider = ServiceProviders.First().Value;
                        AccountKey = argSettings.AccountKey;
                        SenderNumber = argSettings.AccountDedicatedNumber;
                        // Example: a stored number that is null or empty gives false, so the
                        // sender number option starts switched off.
                        IsSenderNumberPresent = !string.IsNullOrEmpty(argSettings.AccountDedicatedNumber);
                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                    }), settings);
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
            // A test needs both an account key and a target. The target is trimmed, and blank
            // input sends nothing.
            if (!string.IsNullOrWhiteSpace(AccountKey) && !string.IsNullOrWhiteSpace(TestEmail))
            {
                SendTestSMS(TestEmail?.Trim() ?? string.Empty);
            }
        }

        /// <summary>
        /// ErrorInfo shows "Sending..." as progress text, and MainWindow's wait indicator covers
        /// the blocking transport call, which runs on a task.
        /// </summary>
        private async Task SendTestSMS(string testPhoneNumber)
        {
            ErrorInfo = "Sending...";
            string exceptionMessage = null;

            // The command carries the target number, the account key, the sender number, the user
            // name and the selected database connection string to the remote process.
            var command = new SendTestSmsCommand(
                testPhoneNumber,
                AccountKey,
                SenderNumber,
                CommonData.User.UserName,
                CommonData.SelectedDbDescription.ConnectionString,
                AbstractProcessCommand.Actions.SendTestSms);

            MainWindow.WaitBegin();

            var task = new Task(() =>
            {
                // The command returned by the transport replaces the local one, so ChannelError
                // and ResponseString below come from the reply.
                command = AbstractProcessCommunicator.SendCommandToUniversalTransport(command,
                    CommonData.SelectedDbDescription.ServerMachineName, 48655, 0);
                exceptionMessage = command.ExceptionMessage;
            });

            task.Start();
            await task;

            // The progress text and the wait indicator are cleared before any result dialog is
            // shown.
            ErrorInfo = string.Empty;
            MainWindow.WaitEnd();

            string caption = "Configuration test";

            // A channel error takes precedence and is converted by ErrorConvert before display.
            // Next comes a remote exception message, and otherwise the response text is shown.
            if (command?.ChannelError != null)
            {
                command.ChannelError = BaseCommunications.TCP.AbstractLayer.AbstractCommunicator.ErrorConvert(command.ChannelError);
                CommonData.PromptMessage(command.ChannelError.Message ?? string.Empty, caption);
            }
            else if (!string.IsNullOrEmpty(exceptionMessage))
            {
                CommonData.ErrorMessage(exceptionMessage, caption);
            }
            else
            {
                CommonData.PromptMessage(command.ResponseString, caption);
            }
        }

        /// <inheritdoc />
        protected override void OnDiscard(object commandParameter)
        {
            // Returns to the view template and asks the manager to refresh its lists;
            // ModelTemplate is not reloaded here.
            State = ViewModelState.idle;
            ViewTemplate = SmsViewTemplate;
            ((IHyperlinkMenuViewModelManager)TableOfContentViewModelManager)?.RefreshLists();
        }

        protected override void OnEdit(object commandParameter)
        {
            State = ViewModelState.adding;
            ViewTemplate = SmsEditViewTemplate;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
        
        /// <summary>
        /// The fields are cleared, and SaveSettings(true) writes nulls to the row.
        /// </summary>
        protected override void OnReset(object argument)
        {
            AccountKey = null;
            SenderNumber = null;
            IsSenderNumberPresent = false;
            SaveSettings(true);
        }

        /// <summary>
        /// Save method.
        /// </summary>
        private void SaveSettings(bool isReset = false)
        {
            // Without a row nothing is saved and the page stays in its current state.
            var smsSettings = DbContext.EM_SmsSettings.FirstOrDefault();

            if (smsSettings == null)
            {
                return;
            }

            // A reset stores nulls. A normal save stores trimmed text, where " 555 " becomes "555"
            // and null becomes an empty string.
            if (isReset)
            {
                smsSettings.AccountKey = null;
                smsSettings.AccountDedicatedNumber = null;
            }
            else
            {
                smsSettings.AccountKey = AccountKey?.Trim() ?? string.Empty;
                smsSettings.AccountDedicatedNumber = SenderNumber?.Trim() ?? string.Empty;
            }

            DbContext.SaveChanges(ModificationListener);
            State = ViewModelState.idle;
            ViewTemplate = SmsViewTemplate;
            ((IHyperlinkMenuViewModelManager)TableOfContentViewModelManager)?.RefreshLists();

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        protected override void OnSave(object parameter, ViewModelState currentState)
        {
            // Example: with the dedicated number option unchecked, a typed number is discarded and
            // stored as an empty string.
            if (!IsSenderNumberPresent)
                SenderNumber = null;

            SaveSettings();
        }
    }
}
