using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using BaseCommunications.TCP.AbstractLayer;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.EBroadcastProcess;
using DaltaVel.Resources;

namespace DaltaVel.ViewModels
{
    /// <summary>
    /// Base of the settings pages (mail server kinds, SMS service): sender name and reply address,
    /// a test send to TestEmail, a confirmed reset, and the checks done by the service's eBroadcast
    /// process.
    /// </summary>
    public abstract class AbstractSettingsViewModel : TableOfContentsViewModel
    {
        public static readonly DependencyProperty FromNameProperty = DependencyProperty.Register(nameof(FromName), typeof(string), typeof(AbstractSettingsViewModel));
        public static readonly DependencyProperty ReplyToProperty = DependencyProperty.Register(nameof(ReplyTo), typeof(string), typeof(AbstractSettingsViewModel));
        public static readonly DependencyProperty TestEmailProperty = DependencyProperty.Register(nameof(TestEmail), typeof(string), typeof(AbstractSettingsViewModel));
        public static readonly DependencyProperty ErrorInfoProperty = DependencyProperty.Register(nameof(ErrorInfo), typeof(string), typeof(AbstractSettingsViewModel));

        /// <summary>The port of the service's UniversalTransport host.</summary>
        protected const int UniversalTransportPort = 48655;

        protected AbstractSettingsViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            ResetCommand.Executed += ResetCommand_Executed;
            SendTestEmailCommand.Executed += (sender, e) => OnSendTestEmail(e.Argument);
        }

        public NamedModelCommand ResetCommand { get; } = new NamedModelCommand { Name = "Reset" };

        public NamedModelCommand SendTestEmailCommand { get; } = new NamedModelCommand { Name = "Send test" };

        /// <summary>The SettingsIntegrationType name that a save stores in EM_Settings.IntegrationMethod.</summary>
        public string IntegrationMethodName { get; set; }

        public string FromName
        {
            get => (string)GetValue(FromNameProperty);
            set => SetValue(FromNameProperty, value);
        }

        public string ReplyTo
        {
            get => (string)GetValue(ReplyToProperty);
            set => SetValue(ReplyToProperty, value);
        }

        /// <summary>Where a test goes: an e-mail address, or a phone number on the SMS page.</summary>
        public string TestEmail
        {
            get => (string)GetValue(TestEmailProperty);
            set => SetValue(TestEmailProperty, value);
        }

        public string ErrorInfo
        {
            get => (string)GetValue(ErrorInfoProperty);
            set => SetValue(ErrorInfoProperty, value);
        }

        /// <summary>Reloads the page from the database, e.g. after another user changed the settings.</summary>
        public void ExternalRefresh(object search)
        {
            ResetDbContext();
            Refresh(search);
        }

        protected virtual void ResetCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (CommonData.Confirm("Are you sure you want to reset" + Environment.NewLine + "the Mail Server settings? ", "Reset mail settings"))
                OnReset(e.Argument);
        }

        protected virtual void OnReset(object argument)
        {
        }

        protected virtual void OnSendTestEmail(object dbSettings)
        {
        }

        /// <summary>
        /// Has the service send a test e-mail to testEmail with the given (not yet saved) settings
        /// and shows the outcome.
        /// </summary>
        protected async void SendTestEmail(string testEmail, Settings settings)
        {
            ErrorInfo = "Sending...";
            MainWindow.WaitBegin();
            var command = await Send(new SendTestEmailCommand(testEmail?.Trim(), settings, CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString));
            ErrorInfo = string.Empty;
            MainWindow.WaitEnd();
            ShowResult(command, "Configuration test", "The test email has been sent.");
        }

        /// <summary>
        /// Has the service check the stored mail settings and shows a failure.
        /// </summary>
        protected async Task ValidateEmailSettings(string integrationMethodName)
        {
            var command = await Send(new CheckEmailSettingsCommand(CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString));
            if (command.ChannelError != null || !string.IsNullOrEmpty(command.ExceptionMessage))
                ShowResult(command, integrationMethodName + " settings", null);
        }

        private static Task<T> Send<T>(T command) where T : AbstractProcessCommand =>
            Task.Run(() => AbstractProcessCommunicator.SendCommandToUniversalTransport(command, CommonData.SelectedDbDescription.ServerMachineName, UniversalTransportPort));

        private static void ShowResult(AbstractProcessCommand command, string caption, string success)
        {
            if (command.ChannelError != null)
                CommonData.ErrorMessage(AbstractCommunicator.ErrorConvert(command.ChannelError).Message ?? string.Empty, caption);
            else if (!string.IsNullOrEmpty(command.ExceptionMessage))
                CommonData.ErrorMessage(command.ExceptionMessage, caption);
            else if (success != null)
                CommonData.PromptMessage(success, caption);
        }
    }
}
