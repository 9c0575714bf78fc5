/*
 * Loads the stored e-mail settings into dependency properties for an SMTP settings page, lets the
 * user switch to an edit template, and writes the page back to one settings row. OnRefresh fills
 * the fields on the dispatcher, and OnEdit and OnDiscard swap templates. OnSave and OnReset both
 * go through SaveSettings, which stores the values, tells listeners through the modify command,
 * validates and returns to the view template. CurrentSettings is the one place that turns the page
 * into trimmed values, and both saving and test e-mails use it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.ViewModels;
using UniversalCommunications.Notifications;
using UniversalInfrastructure.Communication.EBroadcastProcess;
using Veldenia.Models;
using DaltaVel.Resources;

namespace DaltaVel.ViewModels
{
    /// <summary>
    /// Settings page for sending through an SMTP server: host, port, encryption and account, with
    /// test email and reset.
    /// </summary>
    public class MailServerSmtpViewModel : AbstractSettingsViewModel
    {
        /// <summary>
        /// Names of the read-only and edit templates in the resource dictionary; ViewTemplate holds
        /// one of them and ModelTemplate is the template resolved for it.
        /// </summary>
        private const string SmtpViewTemplate = "MailServerSmtpViewTemplate";
        private const string SmtpEditViewTemplate = "MailServerSmtpEditViewTemplate";

        /// <summary>
        /// Registered without metadata, so until the first load the strings are null and Port is 0.
        /// </summary>
        public static readonly DependencyProperty HostNameProperty = DependencyProperty.Register(nameof(HostName), typeof(string), typeof(MailServerSmtpViewModel));
        public static readonly DependencyProperty PortProperty = DependencyProperty.Register(nameof(Port), typeof(short), typeof(MailServerSmtpViewModel));
        public static readonly DependencyProperty SelectedEncryptionProperty = DependencyProperty.Register(nameof(SelectedEncryption), typeof(string), typeof(MailServerSmtpViewModel));
        public static readonly DependencyProperty UsernameProperty = DependencyProperty.Register(nameof(Username), typeof(string), typeof(MailServerSmtpViewModel));
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(nameof(Password), typeof(string), typeof(MailServerSmtpViewModel));

        /// <summary>
        /// Passed with every save so the modification listener learns which object changed and from
        /// which machine, user and application; it is built with the instance, so CommonData.User
        /// must already be set.
        /// </summary>
        private readonly NotificationCommand _modifyCommand = new NotificationCommand(MailServerViewModel.ModifierId, MailServerViewModel.NotificationObjectId,
            Environment.MachineName, CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);

        public MailServerSmtpViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "Settings/MailServerSmtpView.xaml";
            ViewTemplate = SmtpViewTemplate;
            ResetCommand.Name = "Reset mail server settings";
            // The loading template is shown until OnRefresh has filled the fields and swapped in
            // the view template.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            Refresh(null);
            InvolveModificationListener();
        }

        /// <summary>
        /// The choices for SelectedEncryption; a null selection is stored as an empty string.
        /// </summary>
        public string[] Encryptions { get; } = { "None", "SSL", "STARTTLS" };

        public string HostName
        {
            get => (string)GetValue(HostNameProperty);
            set => SetValue(HostNameProperty, value);
        }

        public short Port
        {
            get => (short)GetValue(PortProperty);
            set => SetValue(PortProperty, value);
        }

        public string SelectedEncryption
        {
            get => (string)GetValue(SelectedEncryptionProperty);
            set => SetValue(SelectedEncryptionProperty, value);
        }

        public string Username
        {
            get => (string)GetValue(UsernameProperty);
            set => SetValue(UsernameProperty, value);
        }

        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // Read on the calling thread; with no stored row a new empty EM_Settings is used, so
            // every field comes out empty or zero.
            var settings = DbContext.EM_Settings.FirstOrDefault() ?? new EM_Settings();
            var task = new Task(() =>
            {
                try
                {
                    // Dependency properties belong to the dispatcher's thread, so the values are
                    // set there; the awaited task ends once this is queued, and the try covers
                    // only the queuing.
                    Dispatcher.BeginInvoke(new Action<EM_Settings>(argSettings =>
                    {
                        // The fields show the stored SMTP values only while SMTP is the stored method.
                        var isSmtp = argSettings.IntegrationMethod == UniversalCommunications.Email.SettingsIntegrationType.SMTP.ToString();
                        FromName = argSettings.FromName ?? string.Empty;
                        ReplyTo = argSettings.ReplyTo ?? string.Empty;
                        HostName = isSmtp ? argSettings.HostName : string.Empty;
                        // Example: a stored method other than SMTP, with port 25 stored, shows
                        // Port 0 and no encryption selected.
                        Port = isSmtp ? argSettings.Port : (short)0;
                        SelectedEncryption = isSmtp ? argSettings.Encryption : null;
                        Username = isSmtp ? argSettings.Username : string.Empty;
                        Password = isSmtp ? argSettings.Password : string.Empty;
                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                    }), settings);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            });
            task.Start();
            await task;
            return exception;
        }

        /// <summary>
        /// Builds the settings the page now shows: text fields are trimmed and nulls become empty
        /// strings, but Password is kept exactly as typed, so a host typed with spaces around it
        /// loses them while a password keeps them.
        /// </summary>
        private Settings CurrentSettings() => new Settings
        {
            IntegrationMethod = IntegrationMethodName,
            FromName = FromName?.Trim() ?? string.Empty,
            ReplyTo = ReplyTo?.Trim() ?? string.Empty,
            HostName = HostName?.Trim() ?? string.Empty,
            Port = Port,
            Encryption = SelectedEncryption ?? string.Empty,
            Username = Username?.Trim() ?? string.Empty,
            Password = Password ?? string.Empty
        };

        protected override void OnSendTestEmail(object dbSettings)
        {
            // A test is sent only when a server and a recipient are given.
            if (string.IsNullOrWhiteSpace(HostName) || string.IsNullOrWhiteSpace(TestEmail))
                return;
            // Uses the unsaved values on the page, so a setup can be tried before it is stored.
            SendTestEmail(TestEmail, CurrentSettings());
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Leaves the field values as they are; only the state, the template name and the
            // manager's lists change.
            State = ViewModelState.idle;
            ViewTemplate = SmtpViewTemplate;
            TableOfContentViewModelManager?.RefreshLists();
        }

        protected override void OnEdit(object commandParameter)
        {
            // Puts the page in the adding state and resolves the edit template at once.
            State = ViewModelState.adding;
            ViewTemplate = SmtpEditViewTemplate;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        protected override void OnReset(object argument)
        {
            // Clears only the server fields; FromName and ReplyTo keep their values and are saved
            // again by the reset.
            HostName = string.Empty;
            Port = 0;
            SelectedEncryption = null;
            Username = string.Empty;
            Password = string.Empty;
            // A reset stores the cleared values with no integration method and skips validation.
            SaveSettings(true);
        }

        protected override void OnSave(object parameter, ViewModelState currentState) => SaveSettings();

        private async void SaveSettings(bool isReset = false)
        {
            // Updates the first settings row, or adds one when none exists, so a single row is the
            // one in use.
            var dbSettings = DbContext.EM_Settings.FirstOrDefault() ?? DbContext.EM_Settings.Add(new EM_Settings());
            if (dbSettings != null)
            {
                var settings = CurrentSettings();
                dbSettings.FromName = settings.FromName;
                dbSettings.ReplyTo = settings.ReplyTo;
                dbSettings.HostName = settings.HostName;
                dbSettings.Port = settings.Port;
                dbSettings.Encryption = settings.Encryption;
                dbSettings.Username = settings.Username;
                dbSettings.Password = settings.Password;
                // Saving from this page always turns the HTTP API off and, unless resetting, marks
                // SMTP as the method.
                dbSettings.IsHttpApi = false;
                dbSettings.IntegrationMethod = isReset ? null : IntegrationMethodName;
            }

            try
            {
                // The save goes through the modification listener with the modify command so that
                // other listeners hear of the change.
                DbContext.SaveChanges(ModificationListener, _modifyCommand);
            }
            catch (Exception e)
            {
                // On failure the error is shown and the method returns early, so the page keeps
                // its state and template and the user can correct and save again.
                CommonData.ErrorMessage(e.ExtendedEfMessage(), "Error");
                return;
            }

            // Validation runs only after a successful save, against the method just stored.
            if (!isReset)
                await ValidateEmailSettings(IntegrationMethodName);

            // Walks up the managers to the main view model and clears its IsPostMark flag; if any
            // link is missing or of another type, the flag is left as it is.
            if ((((TableOfContentViewModelManager as MailServerViewModel)?.TableOfContentViewModelManager as SettingsMenuViewModel)?.HyperlinkMenuViewModelManager as MainViewModel) is MainViewModel mainViewModel)
                mainViewModel.ServiceCommand.IsPostMark = false;

            // Back to the read-only template after the lists are refreshed.
            State = ViewModelState.idle;
            ViewTemplate = SmtpViewTemplate;
            TableOfContentViewModelManager?.RefreshLists();
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
    }
}
