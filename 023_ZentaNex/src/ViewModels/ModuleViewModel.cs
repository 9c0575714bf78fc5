/*
 * Hosts one module in the main window. The constructor initializes the module, builds a switch
 * command for every registered module plus a global settings command, and binds
 * SelectedServiceCommand and CurrentViewModel to the module's own properties. When the module
 * changes its current view model, the property callback rebinds this object's State to that view
 * model's state, either directly or through its nested CurrentViewModel. The command handler
 * passes the chosen module to App.StartModule. Dispose tears down the base, the current view model
 * and then the module.
 */
using Client.Base.Models;
using Client.Base.Models.AbstractLayer;
using Client.Base.Modules.AbstractLayer;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using CustomElements.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

using ZentaNex.Resources;

namespace ZentaNex.ViewModels
{
    public class ModuleViewModel : AbstractModuleViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager, IWaitable
    {

        public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register(
            "CurrentViewModel", typeof(AbstractViewModel), typeof(ModuleViewModel), new PropertyMetadata((d, e) =>
        {
            // Ignored unless the owner is a ModuleViewModel.
            if (!(d is ModuleViewModel m))
                return;
            // A null or other type of new value sets no binding, so an earlier State binding stays
            // in place.
            if (e.NewValue is AbstractViewModel vm )
            {
                if (vm is TableOfContentsViewModel)
                {
                    // A table of contents reports its own State, converted to the main view
                    // model's state.
                    BindingOperations.SetBinding(m, StateProperty, new Binding("State") { Source = vm, Converter = new Client.Base.Converters.TableOfContentsViewModelStateToMainViewModelStateConverter() });
                }
                if (vm is HyperlinkMenuViewModel || vm is ZentaNex.ViewModels.GlobalSettings.GlobalSettingsWrapperViewModel)
                {
                    // Menu and settings wrappers keep the page in a nested CurrentViewModel, so
                    // the binding path reads State one level deeper.
                    BindingOperations.SetBinding(m, StateProperty, new Binding("CurrentViewModel.State") { Source = vm, Converter = new Client.Base.Converters.TableOfContentsViewModelStateToMainViewModelStateConverter() });
                }
            }
        }));

        public static readonly DependencyProperty SelectedServiceCommandProperty = DependencyProperty.Register(
         "SelectedServiceCommand", typeof(AbstractServiceModel), typeof(ModuleViewModel));
       
        public AbstractViewModel CurrentViewModel
        {
            get => (AbstractViewModel)GetValue(CurrentViewModelProperty);
            set => SetValue(CurrentViewModelProperty, value);
        }

        public AbstractServiceModel SelectedServiceCommand
        {
            get => (AbstractServiceModel)GetValue(SelectedServiceCommandProperty);
            set => SetValue(SelectedServiceCommandProperty, value);
        }

        public string ViewTemplateAddress => Module?.ViewTemplateAddress;

        public IEnumerable<LabeledModelCommand> ModuleCommands { get; }

        /// <summary>
        /// The label holds the settings module itself; the constructor then replaces the icon set
        /// here.
        /// </summary>
        public IconModelCommand GlobalSettingsCommand { get; } = new IconModelCommand
        {
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Universal eClaims;component/Resources/Images/Icons/setting-black.png", UriKind.Relative)),
            Label = ((App)Application.Current).SettingsModule
        };

        public ModuleViewModel(Window ownerWindow, AbstractModule module) : base(ownerWindow)
        {
            Module = module;
            // The module receives this view model before the bindings below attach to its
            // properties.
            Module?.Initialize(this);
            GlobalSettingsCommand.Executed += ModuleCommand_Executed;
            // Select is deferred, so each enumeration of ModuleCommands builds new command
            // objects, each subscribed to ModuleCommand_Executed.
            ModuleCommands = AbstractModule.Instances.Select(item =>
            {
                // The entry for the module already running here is disabled.
                var command = new LabeledModelCommand
                {
                    Label = item,
                    IsEnabled = Module.Name != item.Name
                    
                };
                command.Executed += ModuleCommand_Executed;
                return command;
            });
            // When this view hosts the settings module, the settings button is disabled and shows
            // the selected image; otherwise it shows the normal toolbar image.
            if (Module?.Name == ((App)Application.Current).SettingsModule?.Name)
            {
                GlobalSettingsCommand.IsEnabled = false;
                GlobalSettingsCommand.Icon = ((App)Application.Current).SettingsModule.ToolbarSelectedImage;
            }
            else
            {
                GlobalSettingsCommand.Icon = ((App)Application.Current).SettingsModule.ToolbarImage;
            }
            ModelTemplate = ResourceHelper.GetViewModelTemplate("ModuleView.xaml", "ModuleViewTemplate");
            BindingOperations.SetBinding(this, SelectedServiceCommandProperty,
                new Binding("ServiceCommandModel") { Source = Module });
            // Keeps CurrentViewModel in step with the module, so a page change in the module fires
            // the property callback above.
            BindingOperations.SetBinding(this, CurrentViewModelProperty,
                new Binding("CurrentViewModel") { Source = Module });
        }

        public override void Dispose()
        {
            // Order: base first, then the hosted view model, then the module's Deinitialize.
            base.Dispose();
            CurrentViewModel?.Dispose();
            Module?.Deinitialize();
        }

        /// <summary>
        /// Returns true when nothing blocks leaving: either no table of contents sits under a
        /// hyperlink menu, or it is in the idle state. In any other state the user is asked, and
        /// only Yes lets the caller proceed.
        /// </summary>
        public bool IsProceedFurtherProcess()
        {
            if (!((CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel is TableOfContentsViewModel current))
            {
                return true;
            }
            if (current.State == TableOfContentsViewModel.ViewModelState.idle)
            {
                return true;
            }
            return MessageBox.Show(DiscardChangesMessage, DiscardChangesHeader, MessageBoxButton.YesNo,
                       MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public void RefreshDocumentCounter()
        {
            // Refreshes the service entry that the module binding keeps selected; nothing happens
            // when none is selected.
            SelectedServiceCommand?.Refresh();
        }

        /// <summary>
        /// Only view models that implement IRefreshable are refreshed, by running their
        /// ExternalRefreshCommand with a null parameter.
        /// </summary>
        public void RefreshLists()
        {
            (CurrentViewModel as Client.Base.ViewModels.Interfaces.IRefreshable)?.ExternalRefreshCommand.Execute(null);
        }

        private void ModuleCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Only LabeledModelCommand senders are handled; the module to start is read from the
            // label, which the constructor sets to the module.
            if (!(sender is LabeledModelCommand command))
            {
                return;
            }
            ((App)Application.Current).StartModule(command.Label as AbstractModule);
        }

        /// <summary>
        /// Exposes this object's own Dispatcher through the menu manager interface.
        /// </summary>
        System.Windows.Threading.Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;

        /// <summary>
        /// Forwards to ModuleWindow; WaitEnd is the matching call that ends the wait.
        /// </summary>
        public void WaitBegin()
        {
            ModuleWindow.WaitBegin();
        }

        public void WaitEnd()
        {
            ModuleWindow.WaitEnd();
        }

    }
}
