/*
 * Hosts the application's main area, where a command model supplies three groups of commands
 * (create, value and system) whose Executed events route here to open a new window or replace
 * CurrentViewModel with the matching view. Before a view is replaced, IsProceedFurtherProcess asks
 * for confirmation when the nested child of a hyperlink menu is editing, and if the user declines,
 * the selection is restored through the dispatcher. Running a value command clears the system
 * selection and vice versa, so only one group shows a selection. RefreshLists reaches into a
 * broadcasts menu to refresh its child list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Client.Base.Extensions;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.Windows;
using CustomElements.Commands;
using DaltaVel.Converters;
using DaltaVel.Models;
using DaltaVel.Resources;

namespace DaltaVel.ViewModels
{
    public class MainViewModel : AbstractViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        #region CurrentViewModel

        /// <summary>
        /// Whenever CurrentViewModel is replaced, this callback disposes the previous value, so
        /// assigning a new view also releases the old one.
        /// </summary>
        public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register(
            nameof(CurrentViewModel), typeof(AbstractViewModel), typeof(MainViewModel),
            new PropertyMetadata((d, e) =>
            {
                ((AbstractViewModel) e.OldValue)?.Dispose();
            }));

        public AbstractViewModel CurrentViewModel
        {
            get { return (AbstractViewModel)GetValue(CurrentViewModelProperty); }
            set { SetValue(CurrentViewModelProperty, value); }
        }

        #endregion

        #region ServiceCommand

        /// <summary>
        /// The callback moves every Executed subscription from the old command model to the new
        /// one, so a replaced model no longer routes into this view model, and then picks the
        /// starting selection.
        /// </summary>
        public static readonly DependencyProperty ServiceCommandProperty = DependencyProperty.Register(
            nameof(ServiceCommand), typeof(EBroadcastCommandsModel), typeof(MainViewModel),
            new PropertyMetadata((d, e) =>
            {
                if (!(d is MainViewModel viewModel)) return;

                if (e.OldValue is EBroadcastCommandsModel oldCommand)
                {
                    foreach (var createCommand in oldCommand.CreateCommands)
                        createCommand.Executed -= viewModel.CreateCommand_Executed;
                    foreach (var command in oldCommand.Commands)
                        command.Executed -= viewModel.ValueCommand_Executed;
                    foreach (var command in oldCommand.SystemCommands)
                        command.Executed -= viewModel.SystemCommand_Executed;
                }

                if (!(e.NewValue is EBroadcastCommandsModel newCommand)) return;

                foreach (var createCommand in newCommand.CreateCommands)
                    createCommand.Executed += viewModel.CreateCommand_Executed;
                foreach (var command in newCommand.Commands)
                    command.Executed += viewModel.ValueCommand_Executed;
                foreach (var command in newCommand.SystemCommands)
                    command.Executed += viewModel.SystemCommand_Executed;

                // With ShowSettingsOnStart, the Settings system command is selected, falling back
                // to the first system command; otherwise the Broadcasts value command is selected,
                // falling back to the first value command. An empty list leaves the selection
                // null.
                if (CommonData.ShowSettingsOnStart)
                {
                    newCommand.CurrentSystemCommand =
                        newCommand.SystemCommands
                            .FirstOrDefault(item => item.Label.Equals(EBroadcastCommandsModel.SystemOperations.Settings)) ??
                        newCommand.SystemCommands.FirstOrDefault();
                }
                else
                {
                    newCommand.CurrentCommand = newCommand.Commands.FirstOrDefault(item =>
                                                    item.Label.Equals(EBroadcastCommandsModel.BroadcastStatus
                                                        .Broadcasts)) ??
                                                newCommand.Commands.FirstOrDefault();
                }
            }));

        public EBroadcastCommandsModel ServiceCommand
        {
            get { return (EBroadcastCommandsModel)GetValue(ServiceCommandProperty); }
            set { SetValue(ServiceCommandProperty, value); }
        }

        #endregion

        #region State

        public enum ViewModelState
        {
            idle,
            busy
        }

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            nameof(State), typeof(ViewModelState), typeof(MainViewModel),
            new PropertyMetadata(ViewModelState.idle));

        public ViewModelState State
        {
            get { return (ViewModelState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        #endregion

        public MainViewModel(Window ownerWindow) : base(ownerWindow)
        {
            // Assigning from the default null runs the changed callback above, which subscribes
            // the handlers and sets the starting selection.
            ServiceCommand = new EBroadcastCommandsModel(this);
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate("MainView.xaml", "MainViewTemplate");
        }

        public override void Dispose()
        {
            base.Dispose();

            CurrentViewModel?.Dispose();
        }

        /// <summary>
        /// Returns true when there is no nested child view or the child is not editing; only an
        /// editing child triggers the Yes/No prompt, and only Yes allows the switch.
        /// </summary>
        private bool IsProceedFurtherProcess()
        {
            if ((CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel == null)
                return true;

            if (((HyperlinkMenuViewModel) CurrentViewModel).CurrentViewModel.State ==
                TableOfContentsViewModel.ViewModelState.editing)
                return MessageBox.Show(DiscardChangesMessage, DiscardChangesHeader, MessageBoxButton.YesNo,
                           MessageBoxImage.Question) == MessageBoxResult.Yes;

            return true;
        }

        private void CreateCommand_Executed(object sender, DoWorkEventArgs e)
        {
            SeparateWindow newWindow = null;

            // Only IconModelCommand senders carry the Name used below; any other sender is
            // ignored.
            if (!(sender is IconModelCommand modelSender))
            {
                return;
            }
            
            if (!IsProceedFurtherProcess()) return;

            // After confirmation, a child that is not idle has its DiscardCommand run so its
            // changes are dropped before a window opens; this happens even when the name below
            // matches no case.
            if ((CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel != null && ((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.State != TableOfContentsViewModel.ViewModelState.idle)
            {
                ((HyperlinkMenuViewModel) CurrentViewModel).CurrentViewModel.DiscardCommand.Execute(null);
            }

            // "Email" and "SMS" each open a separate window hosting their create/edit view model
            // with this instance as manager; any other name leaves newWindow null and nothing is
            // shown.
            switch (modelSender.Name)
            {
                case "Email":
                    newWindow = OwnerWindow.CreateSeparateWindow(window => new BroadcastCreateEditEmailViewModel(window, this));
                    break;
                case "SMS":
                    newWindow = OwnerWindow.CreateSeparateWindow(window => new BroadcastCreateEditSMSViewModel(window, this));
                    break;
                default:
                    break;
            }

            newWindow?.Show();
		}

		private void ValueCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // When the prompt is declined, the value selection is cleared on a later dispatcher
            // pass rather than inside this handler, and the current view stays untouched.
            if (!IsProceedFurtherProcess())
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ServiceCommand.CurrentCommand = null;
                }));
            else
            {
                CurrentViewModel?.Dispose();

                CurrentViewModel = null;

                // Clearing the system selection keeps the two command groups from both showing a
                // selection.
                ServiceCommand.CurrentSystemCommand = null;

                // e.Argument is cast to BroadcastStatus; a value with no case leaves
                // CurrentViewModel null.
                switch ((EBroadcastCommandsModel.BroadcastStatus)e.Argument)
                {
                    case EBroadcastCommandsModel.BroadcastStatus.Broadcasts:
                        CurrentViewModel = new BroadcastsMenuViewModel(OwnerWindow, this);
                        break;
                    case EBroadcastCommandsModel.BroadcastStatus.Templates:
                        CurrentViewModel = new TemplatesViewModel(OwnerWindow, this);
                        break;
                    case EBroadcastCommandsModel.BroadcastStatus.Notifications:
                        // Configuration is enabled only when CommonData.UserIsEnabled returns true
                        // for "Configure notifications".
                        CurrentViewModel = new NotificationsViewModel(OwnerWindow, this);
                        ((NotificationsViewModel)CurrentViewModel).EnableConfig = 
                            CommonData.UserIsEnabled("Configure notifications");
                        break;
                }
            }
        }

        public void SystemCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // if Settings command are executed while another view opened the passing 
            // It's necessary for the opening of other views via Masters view By opened Settings view
            if ((EBroadcastCommandsModel.SystemOperations)ServiceCommand.CurrentSystemCommand.Label ==
                              EBroadcastCommandsModel.SystemOperations.Settings
                && (CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel != null
                && ((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.State !=
                TableOfContentsViewModel.ViewModelState.idle)
            {
                return;
            }
        
            // A declined prompt reselects the Settings system command on a later dispatcher pass,
            // whichever system command was just chosen.
            if (!IsProceedFurtherProcess())
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ServiceCommand.CurrentSystemCommand =
                        ServiceCommand.SystemCommands.FirstOrDefault(item =>
                            (EBroadcastCommandsModel.SystemOperations) item.Label ==
                            EBroadcastCommandsModel.SystemOperations.Settings);
                }));
            else
            {
                CurrentViewModel?.Dispose();

                CurrentViewModel = null;

                ServiceCommand.CurrentCommand = null;

                // Mirrors the value-command path: the value selection was cleared above, and
                // e.Argument, cast to SystemOperations, picks the view; an unmatched value leaves
                // no view.
                switch ((EBroadcastCommandsModel.SystemOperations) e.Argument)
                {
                    case EBroadcastCommandsModel.SystemOperations.Settings:

                        // SMS takes priority: with both flags set, pageName is
                        // "SmsServiceCommand"; with only the email flag, "MailServerCommand"; with
                        // neither, null.
                        var pageName = CommonData.MustShowSmsSettingsOnStart
                            ? "SmsServiceCommand"
                            : CommonData.MustShowEMailSettingsOnStart
                                ? "MailServerCommand"
                                : null;

                        CurrentViewModel = new SettingsMenuViewModel(OwnerWindow, this, pageName);

                        // Both flags are cleared after use, so only the first Settings opening
                        // jumps to a specific page.
                        CommonData.MustShowSmsSettingsOnStart = false;
                        CommonData.MustShowEMailSettingsOnStart = false;
                        break;
                    case EBroadcastCommandsModel.SystemOperations.QueueLog:
                        CurrentViewModel = new QueueLogViewModel(OwnerWindow, this);
                        break;
                    case EBroadcastCommandsModel.SystemOperations.PostMarkLog:
                        CurrentViewModel = new PostMarkLogViewModel(OwnerWindow, this);
                        break;
                }
            }

        }

        #region IHyperlinkMenuViewModelManager

        /// <summary>
        /// The explicit implementation exposes the base Dispatcher to menu view models through the
        /// interface.
        /// </summary>
        System.Windows.Threading.Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => base.Dispatcher;

        #endregion

        #region RefreshList

        /// <summary>
        /// Refresh lists
        /// </summary>
        public void RefreshLists()
        {
            // Only a broadcasts menu whose child implements IRefreshable is refreshed; any other
            // current view makes this call a no-op.
            var childProcedureViewModel = CurrentViewModel as BroadcastsMenuViewModel;

            if (childProcedureViewModel?.CurrentViewModel is Client.Base.ViewModels.Interfaces.IRefreshable refreshViewModel)
                (refreshViewModel).ExternalRefreshCommand.Execute(null);
        }

        #endregion

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        public void RefreshDocumentCounter()
        {
        }
    }
}
