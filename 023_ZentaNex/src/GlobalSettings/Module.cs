/*
 * Hosts the global settings area as a module: a wrapper view model holds the page being shown, and
 * the service commands from CommandsModel choose that page. Each command execution goes through
 * ValueCommand_Executed, which ignores reselecting the active command, asks before leaving a page
 * with unsaved state, then builds a fresh Users or Default module page. _oldServiceCommand
 * remembers the last applied command so a declined switch can be undone. Initialize must run
 * before commands take effect, since it creates the wrapper.
 */
using Client.Base.Models.AbstractLayer;
using Client.Base.Modules.AbstractLayer;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.ViewModels.Settings;
using CustomElements;
using CustomElements.Commands;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using ZentaNex.GlobalSettings.Models;
using ZentaNex.GlobalSettings.SpecialStart;
using ZentaNex.Resources;
using ZentaNex.ViewModels.GlobalSettings;
using static Client.Base.Resources.CommonMethods;

namespace ZentaNex.GlobalSettings
{
    public class Module : AbstractModule
    {
        public override AbstractViewModel CurrentViewModel
        {
            get => _currentViewModel;
            protected set
            {
                if (_currentViewModel == value)
                    return;
                _currentViewModel = value;
                NotifyPropertyChanged();
            }
        }
        private AbstractViewModel _currentViewModel = null;
        public override AbstractServiceModel ServiceCommandModel => _serviceCommandModel;
        private readonly CommandsModel _serviceCommandModel = new CommandsModel();
        /// <summary>
        /// Last command whose page was applied; compared with CurrentCommand to spot a real change
        /// and restored when the user declines to discard changes.
        /// </summary>
        private LabeledModelCommand _oldServiceCommand = null;

        public Module(string name)
            : base(name)
        {
            WindowIcon = new BitmapImage(new Uri("pack://application:,,,/Universal eClaims;component/Resources/Images/Icons/setting-black.png", UriKind.RelativeOrAbsolute));
            TitleImage = new BitmapImage(new Uri("/Universal eClaims;component/Resources/Images/Icons/setting-white.png", UriKind.Relative));
            ToolbarImage = new BitmapImage(new Uri("/Universal eClaims;component/Resources/Images/Icons/setting-dark-blue.png", UriKind.Relative));
            ToolbarSelectedImage = new BitmapImage(new Uri("/Universal eClaims;component/Resources/Images/Icons/setting-black.png", UriKind.Relative));

            // Handlers attach only to commands present once the CommandsModel constructor has run,
            // so Users is hooked only if user management was enabled at that time.
            foreach (var command in _serviceCommandModel.Commands)
                command.Executed += ValueCommand_Executed;
            foreach (var systemCommand in _serviceCommandModel.SystemCommands)
                systemCommand.Executed += SystemCommand_Executed;
        }

        public override void Initialize(Client.Base.ViewModels.ITableOfContentViewModelManager tableOfContentViewModelManager)
        {
            base.Initialize(tableOfContentViewModelManager);
            // Assigned to the field rather than the property, so no change notification is raised
            // here.
            _currentViewModel = new GlobalSettingsWrapperViewModel(tableOfContentViewModelManager.OwnerWindow, tableOfContentViewModelManager);
            ServiceCommandModel.CurrentCommand = ServiceCommandModel.Commands.FirstOrDefault();
            // Old and current now match, so executing this first command returns early in
            // ValueCommand_Executed until another command has been chosen.
            _oldServiceCommand = ServiceCommandModel.CurrentCommand;
        }

        public override void Deinitialize()
        {
            base.Deinitialize();
            _oldServiceCommand = null;
            ServiceCommandModel.CurrentCommand = null;
        }

        public override Type StartMethodsType => typeof(StartMethods);
        public override string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        private bool IsProceedFurtherProcess()
        {
            // Without an AbstractViewModel manager there are no discard texts to show, so the
            // switch is allowed.
            AbstractViewModel viewModelManager = ViewModelManager as AbstractViewModel;
            if (viewModelManager is null)
                return true;

            // With no page open yet, or a page in the idle state, there is nothing to lose and the
            // switch goes ahead without asking.
            if ((CurrentViewModel as GlobalSettingsWrapperViewModel)?.CurrentViewModel is null)
                return true;

            if ((CurrentViewModel as GlobalSettingsWrapperViewModel)?.CurrentViewModel?.State == Client.Base.ViewModels.AbstractLayer.TableOfContentsViewModel.ViewModelState.idle)
                return true;

            // Otherwise the user decides; only Yes lets the page be replaced.
            return MessageBox.Show(viewModelManager.DiscardChangesMessage, viewModelManager.DiscardChangesHeader, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private void ValueCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (ServiceCommandModel.CurrentCommand == _oldServiceCommand)
                return;

            if (!IsProceedFurtherProcess())
            {
                // The revert is queued on the dispatcher instead of being set inline, so it runs
                // after this execution has returned.
                ViewModelManager.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ServiceCommandModel.CurrentCommand = _oldServiceCommand;
                }));
                return;
            }

            // Before Initialize there is no wrapper, so nothing switches and the old command stays
            // recorded.
            if ((_currentViewModel as GlobalSettingsWrapperViewModel) is not { } globalSettingsWrapperViewModel)
                return;

            // The event argument must be an Operations value or the cast throws; a value matching
            // neither case leaves the page unchanged but is still recorded below as applied.
            switch ((CommandsModel.Operations)e.Argument)
            {
                case CommandsModel.Operations.Users:
                    globalSettingsWrapperViewModel.CurrentViewModel = new UsersViewModel(ViewModelManager?.OwnerWindow, ViewModelManager);
                    break;
                case CommandsModel.Operations.DefaultModule:
                    globalSettingsWrapperViewModel.CurrentViewModel = new DefaultModuleViewModel(ViewModelManager?.OwnerWindow, ViewModelManager);
                    break;
            }
            _oldServiceCommand = ServiceCommandModel.CurrentCommand;
        }
        private void SystemCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

        }
    }
}
