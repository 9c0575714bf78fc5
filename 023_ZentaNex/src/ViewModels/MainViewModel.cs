/*
 * Acts as the main window's view model and routes module selection through commands. The
 * constructor builds one command per entry in AbstractModule.Instances, plus a settings command.
 * Executing any of these commands sets SelectedModule. OnSelectedModuleChanged then swaps module
 * initialization, switches which command is enabled, and rebinds SelectedServiceCommand and
 * CurrentViewModel to the new module. Changing CurrentViewModel in turn binds the inherited State
 * property through a converter, and the wait methods hand off to MainWindow's static cursor
 * helpers.
 */
using Client.Base.Converters;
using Client.Base.Dialogs;
using Client.Base.Models.AbstractLayer;
using Client.Base.Modules.AbstractLayer;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.ViewModels.Interfaces;
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZentaNex.ViewModels.GlobalSettings;

namespace ZentaNex.ViewModels
{
    public class MainViewModel : AbstractMainViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager, IWaitable
    {
        #region Ctors 

        public MainViewModel(Window ownerWindow) : base(ownerWindow)
        {
            // The settings command shares the module handler, which selects whatever module sits
            // in a LabeledModelCommand's Label.
            GlobalSettingsCommand.Executed += ModuleCommand_Executed;
            // Select is lazy, so the ObservableCollection constructor enumerates it once. Each
            // command is therefore created and subscribed exactly once.
            var moduleCommands = AbstractModule.Instances.Select(item =>
            {
                var newItem = new LabeledModelCommand() { Label = item };
                newItem.Executed += ModuleCommand_Executed;
                return newItem;
            });

            ModuleCommands = new ObservableCollection<LabeledModelCommand>(moduleCommands);
            base.ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate("MainView.xaml", "MainViewTemplate");
        }

        #endregion

        #region ITableOfContentViewModelManager 

        /// <summary>
        /// Reads from whichever module is currently selected, so the address follows
        /// SelectedModule.
        /// </summary>
        public String ViewTemplateAddress => base.SelectedModule.ViewTemplateAddress;
        #endregion

        #region IHyperlinkMenuViewModelManager 

        /// <summary>
        /// The explicit interface implementation exposes the base dispatcher only to callers that
        /// use IHyperlinkMenuViewModelManager.
        /// </summary>
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => base.Dispatcher;

        #endregion

        #region Modules

        public IEnumerable<AbstractModule> Modules { get; } = AbstractModule.Instances;
        #endregion

        #region SelectedServiceCommand

        public AbstractServiceModel SelectedServiceCommand
        {
            get { return (AbstractServiceModel)GetValue(SelectedServiceCommandProperty); }
            set { SetValue(SelectedServiceCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectedServiceCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedServiceCommandProperty =
            DependencyProperty.Register("SelectedServiceCommand", typeof(AbstractServiceModel), typeof(MainViewModel), null);
        #endregion

        #region ModuleCommands 

        public ObservableCollection<LabeledModelCommand> ModuleCommands
        {
            get { return (ObservableCollection<LabeledModelCommand>)GetValue(ModuleCommandsProperty); }
            set { SetValue(ModuleCommandsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ModuleCommands.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ModuleCommandsProperty =
            DependencyProperty.Register("ModuleCommands", typeof(ObservableCollection<LabeledModelCommand>), typeof(MainViewModel), null);
        #endregion

        #region GlobalSettingsCommand 

        /// <summary>
        /// The initializer runs before the constructor body, so the command already exists when the
        /// constructor subscribes to Executed.
        /// </summary>
        public IconModelCommand GlobalSettingsCommand { get; } = new IconModelCommand()
        {
            Icon = new BitmapImage(new Uri("/Universal eClaims;component/Resources/Images/Icons/setting-black.png", UriKind.Relative)),
            Label = (Application.Current as App).SettingsModule,
        };
        #endregion

        #region CurrentViewModel

        public AbstractViewModel CurrentViewModel
        {
            get { return (AbstractViewModel)GetValue(CurrentViewModelProperty); }
            set { SetValue(CurrentViewModelProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CurrentViewModel.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CurrentViewModelProperty =
            DependencyProperty.Register("CurrentViewModel", typeof(AbstractViewModel), typeof(MainViewModel), new PropertyMetadata((d, e) =>
            {
                // Metadata callbacks are static, so the owning instance is recovered from the
                // dependency object.
                if (!(d is MainViewModel viewModel)) return;

                AbstractViewModel newValue = e.NewValue as AbstractViewModel;

                // A table of contents supplies its own State, while the other two types pass
                // through the State of their inner CurrentViewModel. For any other view model
                // type, the previous State binding stays in place.
                if (newValue is TableOfContentsViewModel tocVm)
                    BindingOperations.SetBinding(viewModel, MainViewModel.StateProperty, new Binding("State") { Source = tocVm, Converter = new TableOfContentsViewModelStateToMainViewModelStateConverter() });
                if (newValue is HyperlinkMenuViewModel || newValue is GlobalSettingsWrapperViewModel)
                    BindingOperations.SetBinding(viewModel, MainViewModel.StateProperty, new Binding("CurrentViewModel.State") { Source = newValue, Converter = new TableOfContentsViewModelStateToMainViewModelStateConverter() });
            }));
        #endregion

        #region SelectedModule Override

        /// <summary>
        /// Deinitialize runs on the old module before Initialize runs on the new one, and only then
        /// is the static CurrentModule updated.
        /// </summary>
        protected override void OnSelectedModuleChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldModule = e.OldValue as AbstractModule;
            var newModule = e.NewValue as AbstractModule;
            oldModule?.Deinitialize();
            newModule?.Initialize(this);
            AbstractModule.CurrentModule = newModule;

            // The previously active module's command is enabled again, and the new one's is
            // disabled so the active module cannot be reselected. For example, moving from module
            // A to B enables A's command and disables B's.
            var oldCommandModel = ModuleCommands.FirstOrDefault(item => item.Label as AbstractModule == oldModule);

            if (oldCommandModel != null)
                oldCommandModel.IsEnabled = true;

            var newCommandModel = ModuleCommands.FirstOrDefault(item => item.Label as AbstractModule == newModule);

            if (newCommandModel != null)
                newCommandModel.IsEnabled = false;

            // The settings module is recognized by Name, and its toolbar icon switches between the
            // selected and normal images.
            if (newModule?.Name == (Application.Current as App)?.SettingsModule?.Name)
            {
                GlobalSettingsCommand.IsEnabled = false;
                GlobalSettingsCommand.Icon = (Application.Current as App).SettingsModule.ToolbarSelectedImage;
            }
            else
            {
                GlobalSettingsCommand.IsEnabled = true;
                GlobalSettingsCommand.Icon = (Application.Current as App).SettingsModule.ToolbarImage;
            }

            // These bindings track the new module's properties, so later changes inside the module
            // reach this view model. Each change replaces the previous binding.
            BindingOperations.SetBinding(this, SelectedServiceCommandProperty, new Binding("ServiceCommandModel") { Source = newModule });
            BindingOperations.SetBinding(this, CurrentViewModelProperty, new Binding("CurrentViewModel") { Source = newModule });
        }

        #endregion

        #region OnDispose Override 
        /// <summary>
        /// The current module view model is disposed after the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            CurrentViewModel?.Dispose();
        }
        #endregion

        #region RefreshDocumentCounter Method 

        /// <summary>
        /// When no service model is selected, nothing is refreshed.
        /// </summary>
        public void RefreshDocumentCounter()
        {
            SelectedServiceCommand?.Refresh();
        }
        #endregion

        #region RefreshLists Method 

        /// <summary>
        /// Only view models that implement IRefreshable are refreshed; for any other type this does
        /// nothing.
        /// </summary>
        public void RefreshLists()
        {
            (CurrentViewModel as IRefreshable)?.ExternalRefreshCommand.Execute(null);
        }
        #endregion

        #region Event Handlers 

        /// <summary>
        /// The module comes from the command's Label, so a Label that is not an AbstractModule sets
        /// SelectedModule to null.
        /// </summary>
        private void ModuleCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (sender is LabeledModelCommand model)
                SelectedModule = model.Label as AbstractModule;
        }

        #endregion

        #region WaitBegin Method 

        /// <summary>
        /// Delegates to MainWindow's static helper, so the wait cursor is shared across the
        /// application.
        /// </summary>
        public void WaitBegin()
        {
            MainWindow.WaitBegin();
        }

        #endregion

        #region WaitEnd Method 

        /// <summary>
        /// Clears the cursor override that WaitBegin set.
        /// </summary>
        public void WaitEnd()
        {
            MainWindow.WaitEnd();
        }
        #endregion
    }
}
