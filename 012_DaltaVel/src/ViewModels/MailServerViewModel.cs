/*
 * Lets the user pick a mail delivery method and shows the matching settings editor for it. Three
 * child editors are built up front: one for SMTP, one for PostMark and one shared by ElasticEmail,
 * SendGrid and MailGun. Choosing a method means setting SelectedSettingsIntegrationType to a
 * display string from SettingsIntegrationTypes. Its change callback turns that string back into an
 * enum, fills empty sender fields from the business record and swaps CurrentViewModel to the
 * matching editor. OnRefresh reads the stored EM_Settings row and selects the stored method, which
 * runs the same callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using UniversalCommunications.Notifications;
using DaltaVel.Resources;
using Veldenia.Models;
using Client.Base.Converters;
using UniversalCommunications.Email;

namespace DaltaVel.ViewModels
{
    /// <summary>
    /// Also acts as the manager passed to each child editor it creates.
    /// </summary>
    public class MailServerViewModel : TableOfContentsViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// Each editor is cached in its own field, so its edits survive switching methods until
        /// RefreshLists replaces it.
        /// </summary>
        MailServerSmtpViewModel _mailServerSmtpViewModel;
        MailServerHttpApiViewModel _mailHttpApiViewModel;
        MailServerPostMarkViewModel _mailServerPostMarkViewModel;

        public static readonly DependencyProperty CurrentViewModelProperty =
            DependencyProperty.Register("CurrentViewModel", typeof(AbstractSettingsViewModel), typeof(MailServerViewModel),
            new PropertyMetadata(null));

        /// <summary>
        /// The callback runs only when the value actually changes, because that is how dependency
        /// property callbacks behave.
        /// </summary>
        public static readonly DependencyProperty SelectedSettingsIntegrationTypeProperty =
            DependencyProperty.Register("SelectedSettingsIntegrationType", typeof(string), typeof(MailServerViewModel),
            new PropertyMetadata(null, new PropertyChangedCallback((d, e) =>
            {
                if (!(d is MailServerViewModel instance)) { return; }
                // A null or empty selection leaves the current editor in place.
                if (string.IsNullOrEmpty((string)e.NewValue))
                {
                    return;
                }

                EM_Settings settings = instance.DbContext.EM_Settings.FirstOrDefault();
                Business_Center businessCenter = instance.DbContext.Business_Center.First();

                // This is a reverse lookup from display text to key: "SendGrid API" gives
                // SendGrid; text not in the dictionary yields the enum's default value.
                SettingsIntegrationType type = instance.SettingsIntegrationTypes.FirstOrDefault(t => t.Value == (string)e.NewValue).Key;
                switch (type)
                {
                    case SettingsIntegrationType.SMTP:
                        // Business defaults are applied only while the encryption is still empty,
                        // so FromName is filled on the first visit and never overwrites later
                        // input.
                        if (string.IsNullOrEmpty(instance._mailServerSmtpViewModel.SelectedEncryption))
                        {
                            instance._mailServerSmtpViewModel.SelectedEncryption = "STARTTLS";
                            if (string.IsNullOrEmpty(instance._mailServerSmtpViewModel.FromName))
                            {
                                instance._mailServerSmtpViewModel.FromName = businessCenter?.BusinessName;
                            }
                        }
                        instance.CurrentViewModel = instance._mailServerSmtpViewModel;
                        break;
                    case SettingsIntegrationType.PostMark:
                        if (string.IsNullOrEmpty(instance._mailServerPostMarkViewModel.ReplyTo))
                        {
                            instance._mailServerPostMarkViewModel.ReplyTo = businessCenter?.Email;
                            if (string.IsNullOrEmpty(instance._mailServerPostMarkViewModel.FromName))
                            {
                                instance._mailServerPostMarkViewModel.FromName = businessCenter?.BusinessName;
                            }
                        }

                        instance.CurrentViewModel = instance._mailServerPostMarkViewModel;
                        break;
                    case SettingsIntegrationType.ElasticEmail:
                    case SettingsIntegrationType.SendGrid:
                    case SettingsIntegrationType.MailGun:
                        // The API key is reloaded only when moving between the HTTP API providers.
                        // The stored key is kept only if it belongs to the chosen provider. For
                        // example, with "SendGrid" stored, switching to MailGun clears the key,
                        // and switching back restores it.
                        if (instance.CurrentViewModel is MailServerHttpApiViewModel)
                        {
                            instance._mailHttpApiViewModel.ApiKey = settings != null && settings.IntegrationMethod == type.ToString() ? settings.ApiKey : string.Empty;
                        }

                        if (string.IsNullOrEmpty(instance._mailHttpApiViewModel.ReplyTo))
                        {
                            instance._mailHttpApiViewModel.ReplyTo = businessCenter?.Email;
                            if (string.IsNullOrEmpty(instance._mailHttpApiViewModel.FromName))
                            {
                                instance._mailHttpApiViewModel.FromName = businessCenter?.BusinessName;
                            }
                        }

                        // One editor serves all three API providers, so this flag is what tells it
                        // the SendGrid variant is active.
                        instance._mailHttpApiViewModel.IsSendGridApiUsed = type == SettingsIntegrationType.SendGrid;
                        instance.CurrentViewModel = instance._mailHttpApiViewModel;
                        break;
                }
                // The enum name, for example "SendGrid", is the same text OnRefresh parses from
                // EM_Settings.IntegrationMethod.
                instance.CurrentViewModel.IntegrationMethodName = type.ToString();

                // A newly swapped-in editor is put into edit mode when this view is already
                // editing, so the user can keep editing after switching methods.
                if (instance.State == MailServerViewModel.ViewModelState.editing)
                {
                    instance.CurrentViewModel?.EditCommand.Execute(null);
                }
            })));

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        public NamedModelCommand ConfigureSettingsCommand { get; } = new NamedModelCommand() { Name = "Configure Mail Server" };
        System.Windows.Threading.Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;
        public Dictionary<SettingsIntegrationType, string> SettingsIntegrationTypes { get; } = new Dictionary<SettingsIntegrationType, string>()
        {
                { SettingsIntegrationType.SMTP, "SMTP" },
                { SettingsIntegrationType.PostMark, "Premium email service ($5/mo)" },
                { SettingsIntegrationType.ElasticEmail, "ElasticEmail API" },
                { SettingsIntegrationType.SendGrid, "SendGrid API" },
                { SettingsIntegrationType.MailGun, "MailGun API" }
        };

        /// <summary>
        /// Generated once per process and used with NotificationObjectId when the modification
        /// listener is started.
        /// </summary>
        public static string ModifierId { get; } = Guid.NewGuid().ToString();
        public static string NotificationObjectId { get; } = CommonData.AppId + "-MailServerSettings";

        public MailServerViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "Settings/MailServerView.xaml";
            ViewTemplate = "MailServerViewTemplate";
            _mailServerSmtpViewModel = new MailServerSmtpViewModel(OwnerWindow, this);
            _mailHttpApiViewModel = new MailServerHttpApiViewModel(OwnerWindow, this);
            _mailServerPostMarkViewModel = new MailServerPostMarkViewModel(OwnerWindow, this);
            ConfigureSettingsCommand.Executed += ConfigureSettingsCommand_Executed;
            // The loading template is shown until OnRefresh switches ModelTemplate to
            // ViewTemplate.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            Refresh(null);
            InvolveModificationListener();
            StartModificationListener(ModifierId, NotificationObjectId);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Only the editor on display is disposed here.
            CurrentViewModel?.Dispose();
            CurrentViewModel = null;
        }

        private void ConfigureSettingsCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The state must be set before the selection changes, so the callback sees editing and
            // starts edit mode on the PostMark editor.
            State = ViewModelState.editing;

            SelectedSettingsIntegrationType = SettingsIntegrationTypes.First(t => t.Key == SettingsIntegrationType.PostMark).Value;
        }

        protected override void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            State = ViewModelState.editing;
            // This turns the selected display string back into the enum name before the child
            // editor enters edit mode.
            CurrentViewModel.IntegrationMethodName = SettingsIntegrationTypes.FirstOrDefault((type) => type.Value == SelectedSettingsIntegrationType).Key.ToString();
            CurrentViewModel?.EditCommand.Execute(null);
        }

        protected override void OnObjectChanged(NotificationCommand command)
        {
            base.OnObjectChanged(command);
            CurrentViewModel?.ExternalRefresh(null);
        }

        protected override async Task<Exception> OnRefresh(object search = null)
        {
            Exception exception = null;
            // If no settings row exists, an empty one is saved first, so there is always a row to
            // read and edit later.
            EM_Settings settings = DbContext.EM_Settings.FirstOrDefault();
            if (settings == null)
            {
                settings = new EM_Settings()
                {
                    HostName = string.Empty, 
                    Port = 0,
                    Encryption = string.Empty,
                    Username = string.Empty,
                    Password = string.Empty
                };
                DbContext.EM_Settings.Add(settings);
                DbContext.SaveChanges();
            }
            Task task = new Task(() =>
            {
                try
                {
                    // The task only queues this delegate on the UI thread. An exception thrown
                    // inside the delegate runs later and is not caught by this try.
                    Dispatcher.BeginInvoke(new Action<EM_Settings>((argSettings) =>
                    {
                        string integrationMethodName = null;
                        // A stored value that is null or not an enum name leaves the selection
                        // null, so no editor is shown.
                        if (Enum.TryParse(argSettings.IntegrationMethod, out SettingsIntegrationType result))
                        {
                            SettingsIntegrationTypes.TryGetValue(result, out integrationMethodName);
                        }

                        SelectedSettingsIntegrationType = integrationMethodName;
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

        /// <summary>
        /// Rebuilds all three editors, which drops any unsaved input. The selection is cleared
        /// first so that re-selecting the stored method counts as a change and the callback runs
        /// again.
        /// </summary>
        public void RefreshLists()
        {
            _mailServerSmtpViewModel = new MailServerSmtpViewModel(OwnerWindow, this);
            _mailHttpApiViewModel = new MailServerHttpApiViewModel(OwnerWindow, this);
            _mailServerPostMarkViewModel = new MailServerPostMarkViewModel(OwnerWindow, this);
            SelectedSettingsIntegrationType = null;
            Refresh(null);
        }

        public AbstractSettingsViewModel CurrentViewModel
        {
            get => (AbstractSettingsViewModel)GetValue(CurrentViewModelProperty);
            set => SetValue(CurrentViewModelProperty, value);
        }

        public string SelectedSettingsIntegrationType
        {
            get => (string)GetValue(SelectedSettingsIntegrationTypeProperty);
            set => SetValue(SelectedSettingsIntegrationTypeProperty, value);
        }

        public void RefreshDocumentCounter()
        {
        }
    }
}
