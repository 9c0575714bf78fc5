/*
 * Drives the main screen. ModuleCommandsModel is built with this instance, and a
 * TxLabelModelCommand that reaches ValueCommandExecuted sets the page title and either retargets
 * the shown TemplatesViewModel or creates one. The audit trail command clears the service's
 * current command and swaps in an AuditTrailViewModel. Every swap of CurrentViewModel disposes the
 * page it replaces through the property's change callback. RefreshLists reloads the label counts
 * first, then forwards to whichever page is shown.
 */
using System.ComponentModel;
using System.Windows;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using TxTemplateLibrary.Models;
using TxTemplateLibrary.Resources;
using TxTemplateLibrary.ViewModels.AuditTrail;

namespace TxTemplateLibrary.ViewModels
{
    /// <summary>
    /// The main screen: the label commands of ServiceCommand on the left; choosing a label shows its templates,
    /// the audit trail command shows the service's audit log.
    /// </summary>
    public class MainViewModel : AbstractViewModel, ITableOfContentViewModelManager
    {
        /// <summary>
        /// WPF calls this callback only when the value actually changes. Assigning the same
        /// instance again therefore does not dispose it.
        /// </summary>
        public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register(nameof(CurrentViewModel), typeof(AbstractViewModel), typeof(MainViewModel),
            new PropertyMetadata((d, e) => (e.OldValue as AbstractViewModel)?.Dispose()));
        public static readonly DependencyProperty ServiceCommandProperty = DependencyProperty.Register(nameof(ServiceCommand), typeof(ModuleCommandsModel), typeof(MainViewModel));
        public static readonly DependencyProperty ExistsConnectionProperty = DependencyProperty.Register(nameof(ExistsConnection), typeof(bool), typeof(MainViewModel));
        public static readonly DependencyProperty ViewNameProperty = DependencyProperty.Register(nameof(ViewName), typeof(string), typeof(MainViewModel));

        public MainViewModel(Window ownerWindow) : base(ownerWindow)
        {
            // Registered before any command or page is created.
            CommonData.MainViewModel = this;
            AuditTrailCommand.Executed += (s, e) =>
            {
                // The current service command is cleared before the audit page is shown. The null
                // check covers ServiceCommand being unset.
                if (ServiceCommand != null) ServiceCommand.CurrentCommand = null;
                // Assigning here disposes the previous page through the change callback.
                CurrentViewModel = new AuditTrailViewModel(OwnerWindow, this);
            };
            ModelTemplate = ResourceHelper.GetViewModelTemplate("MainView.xaml", "MainViewTemplate");
            // Created last, after the view template, with this instance passed in.
            ServiceCommand = new ModuleCommandsModel(this);
        }

        public NamedModelCommand AuditTrailCommand { get; } = new NamedModelCommand { Name = "Audit trail" };

        public AbstractViewModel CurrentViewModel
        {
            get => (AbstractViewModel)GetValue(CurrentViewModelProperty);
            set => SetValue(CurrentViewModelProperty, value);
        }

        public ModuleCommandsModel ServiceCommand
        {
            get => (ModuleCommandsModel)GetValue(ServiceCommandProperty);
            set => SetValue(ServiceCommandProperty, value);
        }

        /// <summary>Whether the last label refresh reached the service.</summary>
        public bool ExistsConnection
        {
            get => (bool)GetValue(ExistsConnectionProperty);
            set => SetValue(ExistsConnectionProperty, value);
        }

        /// <summary>The title of the current page.</summary>
        public string ViewName
        {
            get => (string)GetValue(ViewNameProperty);
            set => SetValue(ViewNameProperty, value);
        }

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        /// <summary>A label command: shows the templates of that label (the current list is reloaded in place).</summary>
        public void ValueCommandExecuted(object sender, DoWorkEventArgs e)
        {
            // Any sender that is not a TxLabelModelCommand is ignored.
            if (!(sender is TxLabelModelCommand command)) return;
            ViewName = command.Name;
            // An existing templates page is reused and only reloads for the new label. Coming from
            // the audit page, a new one is created and the audit page is disposed by the
            // assignment.
            if (CurrentViewModel is TemplatesViewModel templates)
                templates.ShowLabel(command.Id);
            else
                CurrentViewModel = new TemplatesViewModel(OwnerWindow, this, command.Id);
        }

        /// <summary>Reloads the label counts and the current list.</summary>
        public void RefreshLists()
        {
            // The counts refresh is started first, and then the shown page reloads.
            RefreshDocumentCounter();
            (CurrentViewModel as TemplatesViewModel)?.RefreshLists();
            (CurrentViewModel as AuditTrailViewModel)?.RefreshLists();
        }

        /// <summary>Reloads the label commands with their template counts.</summary>
        public void RefreshDocumentCounter()
        {
            // The returned task is discarded, so this returns before the labels are reloaded.
            _ = ServiceCommand?.Refresh();
        }

        public override void Dispose()
        {
            // Assigning is not involved here, so the change callback does not run. The current
            // page is disposed directly.
            base.Dispose();
            CurrentViewModel?.Dispose();
        }
    }
}
