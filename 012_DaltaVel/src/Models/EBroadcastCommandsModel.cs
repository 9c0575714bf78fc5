/*
 * Builds the command lists for the eBroadcast service from the user's permissions in CommonData.
 * These are the create commands, the navigation commands and the system commands. The PostMark
 * "Sent emails log" command is created up front but is only kept in SystemCommands while
 * IsPostMark is true. The constructor reads the first EM_Settings row to decide that flag. Later
 * changes to IsPostMark go through the property-changed callback, which calls SetSystemCommands to
 * insert or remove the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Client.Base.Models.AbstractLayer;
using CustomElements.Commands;
using UniversalCommunications.Email;
using DaltaVel.Resources;
using DaltaVel.ViewModels;

namespace DaltaVel.Models
{
    public class EBroadcastCommandsModel : AbstractServiceModel
    {
        public static readonly DependencyProperty IsPostMarkProperty =
            DependencyProperty.Register(nameof(IsPostMark), typeof(bool), typeof(EBroadcastCommandsModel), new
                PropertyMetadata(default(bool), (o, args) =>
                {
                    // The callback ignores changes made before CommandPostMarkLog exists, and
                    // ignores sets to the same value. This keeps a repeated true from inserting
                    // the command twice.
                    var model = (o as EBroadcastCommandsModel);
                    var isEnabled = (bool) args.NewValue;
                    if (model?.CommandPostMarkLog != null && isEnabled != (bool) args.OldValue)
                        model.SetSystemCommands(isEnabled);
                }));

        /// <summary>
        /// Stays null when the user has neither queue-log browsing nor view-only access. Every
        /// later use checks for null first.
        /// </summary>
        public IconModelCommand CommandPostMarkLog { get; }
        public ModelCommand RefreshCommand { get; } = new ModelCommand();

        public static string AppName => "eBroadcast";

        public EBroadcastCommandsModel(MainViewModel model)
        {
            RefreshCommand.Executed += (sender, e) => Refresh();

            // Creating broadcasts needs the create-and-manage right and no view-only restriction.
            // A view-only user therefore gets no Email or SMS create commands.
            if (!CommonData.OnlyViewBroadcastsEnabled && CommonData.CreateAndManageEmailBroadcastsEnabled)
            {
                // Email and SMS
                CreateCommands.Add(new IconModelCommand
                {
                    Name = "Email",
                    Icon = new BitmapImage(new Uri("/eBroadcast;component/Resources/Images/White/plus-simple.png", UriKind.Relative))
                });
                CreateCommands.Add(new IconModelCommand
                {
                    Name = "SMS",
                    Icon = new BitmapImage(new Uri("/eBroadcast;component/Resources/Images/White/plus-simple.png", UriKind.Relative))
                });
            }
            // The Broadcasts entry uses a per-user permission check by name, unlike the other
            // entries, which use CommonData flags.
            if (CommonData.OnlyViewBroadcastsEnabled || CommonData.UserIsEnabled("Create and manage Email broadcasts"))
            {
                // Broadcasting
                Commands.Add(new LabeledModelCommand
                {
                    Name = nameof(BroadcastStatus.Broadcasts),
                    Label = BroadcastStatus.Broadcasts,
                });
            }

            if (CommonData.CreateAndManageTemplatesEnabled)
            {
                // Templates
                Commands.Add(new LabeledModelCommand
                {
                    Name = nameof(BroadcastStatus.Templates),
                    Label = BroadcastStatus.Templates,
                });
            }

            if (CommonData.ConfigureNotificationsEnabled)
            {
                // Notifications
                Commands.Add(new LabeledModelCommand
                {
                    Name = nameof(BroadcastStatus.Notifications),
                    Label = BroadcastStatus.Notifications,
                });
            }

            // This uses the same condition as the queue-log command below, so the two log commands
            // are always available together.
            if (CommonData.BrowseAndSearchQueueLogEnabled || CommonData.OnlyViewBroadcastsEnabled)
            {
                // Sent emails log
                CommandPostMarkLog = new IconModelCommand
                {
                    Name = "Sent emails log",
                    Label = SystemOperations.PostMarkLog,
                    Icon = new BitmapImage(new Uri("/eBroadcast;component/Resources/Images/White/sent.png", UriKind.Relative)),
                };
            }

            if (CommonData.BrowseAndSearchQueueLogEnabled || CommonData.OnlyViewBroadcastsEnabled)
            {
                // Queue log
                SystemCommands.Add(new IconModelCommand
                {
                    Name = "Queue log",
                    Label = SystemOperations.QueueLog,
                    Icon = new BitmapImage(new Uri("/eBroadcast;component/Resources/Images/White/activity-log.png", UriKind.Relative)),
                });
            }

            if (CommonData.ConfigureSettingsEnabled)
            {
                // Configure
                SystemCommands.Add(new IconModelCommand
                {
                    Name = nameof(SystemOperations.Settings),
                    Label = SystemOperations.Settings,
                    Icon = new BitmapImage(new Uri("/eBroadcast;component/Resources/Images/White/setting.png", UriKind.Relative)),
                });
            }

            // Only the first settings row is read. A missing row makes set null, so the comparison
            // is false and PostMark is treated as off.
            bool isPostMark;
            using (var ctx = new Client.Base.Models.UniversalCPRContext())
            {
                var set = ctx.EM_Settings.FirstOrDefault();
                // Both parts are needed. For example, IntegrationMethod "PostMark" with an empty
                // PostMarkServerId still gives false.
                isPostMark = set?.IntegrationMethod == SettingsIntegrationType.PostMark.ToString()
                        && !string.IsNullOrEmpty(set.PostMarkServerId);
            }
            // Going from the default false to true fires the property-changed callback, which
            // inserts the log command at the front of SystemCommands.
            IsPostMark = isPostMark;
            // When the value stays false the callback does not fire. SetSystemCommands(false) is
            // therefore called directly so the command is not left in the list.
            if (!isPostMark)
            {
                if (CommandPostMarkLog != null)
                    CommandPostMarkLog.Executed += model.SystemCommand_Executed;
                SetSystemCommands(false);
            }
            // Runs through the command whose Executed handler was attached at the start of the
            // constructor, which calls Refresh, after all command lists are built.
            RefreshCommand.Execute(null);
        }

        /// <summary>
        /// The calls are idempotent. Inserting checks that the command is absent, and removing
        /// checks that it is present. Calling with true twice leaves one copy at index 0, ahead of
        /// Queue log and Settings.
        /// </summary>
        private void SetSystemCommands(bool withPostMark)
        {
            if (withPostMark)
            {
                if (CommandPostMarkLog != null && SystemCommands.All(c => c != CommandPostMarkLog))
                {
                    SystemCommands.Insert(0, CommandPostMarkLog);
                }
            }
            else
            {
                if (CommandPostMarkLog != null && SystemCommands.Any(c => c == CommandPostMarkLog))
                {
                    SystemCommands.Remove(CommandPostMarkLog);
                }
            }
        }

        public bool IsPostMark
        {
            get => (bool) GetValue(IsPostMarkProperty);
            set => SetValue(IsPostMarkProperty, value);
        }

        public enum BroadcastStatus
        {
            Broadcasts,
            Templates,
            Notifications,
        }

        public enum SystemOperations
        {
            Settings,
            QueueLog,
            PostMarkLog,
        }
    }
}
