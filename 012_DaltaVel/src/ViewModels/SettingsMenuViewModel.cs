/*
 * Hosts the settings menu and swaps in one settings page at a time: mail server, SMS service,
 * MailChimp or users. Each menu command creates a fresh view model for its page, makes it
 * CurrentViewModel and records the page kind in SettingsType. Each command's IsEnabled is bound to
 * CurrentViewModel through a converter given that page's type name, so it is re-evaluated whenever
 * the page changes. When the menu is built, the constructor opens a start page, but only if the
 * current user has that page's permission.
 */
using Client.Base.Converters;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using DaltaVel.Models;
using DaltaVel.Resources;

namespace DaltaVel.ViewModels
{
    public class SettingsMenuViewModel : HyperlinkMenuViewModel
    {
        public NamedModelCommand MailServerCommand { get; private set; } = new NamedModelCommand() { Name = "Mail server" };
        public NamedModelCommand SmsServiceCommand { get; private set; } = new NamedModelCommand() { Name = "SMS service" };
        public NamedModelCommand MailChimpCommand { get; private set; } = new NamedModelCommand() { Name = "MailChimp" };
        public NamedModelCommand UsersCommand { get; private set; } = new NamedModelCommand() { Name = "Users" };

        /// <summary>
        /// Defaults to MailServer, which matches the page opened when no start command is given.
        /// </summary>
        public static readonly DependencyProperty SettingsTypeProperty =
            DependencyProperty.Register("SettingsType", typeof(SettingsType), typeof(SettingsMenuViewModel),
            new PropertyMetadata(SettingsType.MailServer));

        public SettingsMenuViewModel(Window ownerWindow, IHyperlinkMenuViewModelManager hyperlinkMenuViewModelManager, string startCommandName = null)
            : base(ownerWindow, hyperlinkMenuViewModelManager)
        {
            ModelTemplate = ResourceHelper.GetViewModelTemplate("Settings/SettingsMenuView.xaml", "SettingsMenuViewTemplate");
            MailServerCommand.Executed += MailServerCommand_Executed;
            SmsServiceCommand.Executed += SmsServiceCommand_Executed;
            MailChimpCommand.Executed += MailChimpCommand_Executed;
            UsersCommand.Executed += UsersCommand_Executed;

            // The binding watches this object's own CurrentViewModel, so every page swap updates
            // the command's enabled state.
            BindingOperations.SetBinding(MailServerCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel")
            {
                Source = this,
                Converter = new ObjectTypeToBooleanConverter(),
                ConverterParameter = "MailServerViewModel"
            });

            BindingOperations.SetBinding(SmsServiceCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel")
            {
                Source = this,
                Converter = new ObjectTypeToBooleanConverter(),
                ConverterParameter = "SMSServiceViewModel"
            });

            BindingOperations.SetBinding(MailChimpCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel")
            {
                Source = this,
                Converter = new ObjectTypeToBooleanConverter(),
                ConverterParameter = "MailChimpViewModel"
            });

            BindingOperations.SetBinding(UsersCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel")
            {
                Source = this,
                Converter = new ObjectTypeToBooleanConverter(),
                ConverterParameter = "EBroadcastUsersViewModel"
            });

            // A null start name falls back to the mail server page; nameof produces
            // "MailServerCommand", which matches the first case label.
            if (startCommandName == null)
            {
                startCommandName = nameof(MailServerCommand);
            }

            // Names not listed here, or a user without the permission, leave the menu with no page
            // open.
            switch (startCommandName)
            {
                case "MailServerCommand":
                    if (!CommonData.UserIsEnabled("Configure mail server settings"))
                    {
                        break;
                    }
                    MailServerCommand.Execute(null);
                    break;
                case "SmsServiceCommand":
                    if (!CommonData.UserIsEnabled("Configure SMS server settings"))
                    {
                        break;
                    }
                    SmsServiceCommand.Execute(null);
                    break;
                // The MailChimp page is gated by the same permission as the mail server page.
                case "MailChimpCommand":
                    if (!CommonData.UserIsEnabled("Configure mail server settings"))
                    {
                        break;
                    }
                    MailChimpCommand.Execute(null);
                    break;
                case "UsersCommand":
                    if (!CommonData.UserIsEnabled("Manage eBroadcast users"))
                    {
                        break;
                    }
                    UsersCommand.Execute(null);
                    break;
            }
        }

        /// <summary>
        /// Each execution builds a new page instance, so a page's state is not kept between visits.
        /// </summary>
        private void SmsServiceCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new SMSServiceViewModel(OwnerWindow, this);
            SettingsType = SettingsType.SMSService;
        }

        private void MailServerCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // MailServerViewModel loads the stored settings and starts its listener as soon as it
            // is constructed.
            CurrentViewModel = new MailServerViewModel(OwnerWindow, this);
            SettingsType = SettingsType.MailServer;
        }

        private void MailChimpCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new MailChimpViewModel(OwnerWindow, this);
            SettingsType = SettingsType.MailChimp;
        }

        private void UsersCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new EBroadcastUsersViewModel(OwnerWindow, this);
            SettingsType = SettingsType.Users;
        }

        public SettingsType SettingsType
        {
            get { return (SettingsType)GetValue(SettingsTypeProperty); }
            set { SetValue(SettingsTypeProperty, value); }
        }
    }
}
