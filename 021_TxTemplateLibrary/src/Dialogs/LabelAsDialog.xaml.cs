/*
 * Backs a dialog that shows a set of labels and lets the user create or delete labels through the
 * client service from inside it. Each dialog instance owns its own create and remove commands,
 * which Init wires to their handlers from both constructors. The handlers run the service call on
 * a background task and show WaitControl meanwhile. Back on the UI thread, through the dispatcher,
 * they apply the outcome to Labels and the document counter. Save and Discard only set the dialog
 * result.
 */
using Client.Base.Dialogs.AbstractLayer;
using Client.Base.ViewModels;
using CustomElements.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using TxTemplateLibrary.Models;
using TxTemplateLibrary.Resources;
using TxTemplateLibrary.ViewModels;
using TxTemplateLibrary.Vm;

namespace TxTemplateLibrary.Dialogs
{
    /// <summary>
    ///     Interaction logic for LabelAsDialog.xaml
    /// </summary>
    public partial class LabelAsDialog
    {
        public static readonly DependencyProperty LabelsProperty =
            DependencyProperty.Register("Labels", typeof(ObservableCollection<LabelVm>), typeof(LabelAsDialog), null);

        public static readonly DependencyProperty SelectedLabelProperty =
            DependencyProperty.Register("SelectedLabel", typeof(LabelVm), typeof(LabelAsDialog), null);

        /// <summary>
        /// Stays null when the parameterless constructor is used, and both command handlers need it
        /// set.
        /// </summary>
        private readonly ITableOfContentViewModelManager _tableOfContentViewModelViewManager;

        public NamedModelCommand CreateLabelCommand { get; set; } = new NamedModelCommand
        {
            Name = "Create new label"
        };

        /// <summary>
        /// The icon is loaded from a relative resource path inside this assembly.
        /// </summary>
        public IconModelCommand RemoveLabelCommand { get; private set; } = new IconModelCommand
        {
            Name = "Remove Label",
            Icon = new BitmapImage(new Uri("/TxTemplateLibrary;component/Resources/Images/DarkBlue/remove.png", UriKind.Relative))
        };

        private void Init()
        {
            CreateLabelCommand.Executed += CreateLabelCommandOnExecuted;
            RemoveLabelCommand.Executed += RemoveLabelCommandOnExecuted;
            DiscardCommand.Name = "Cancel";
        }

        public LabelAsDialog()
        {
            InitializeComponent();
            Init();
        }

        public LabelAsDialog(ITableOfContentViewModelManager tableOfContentViewModelViewManager, LabelVm[] labels)
        {
            InitializeComponent();
            _tableOfContentViewModelViewManager = tableOfContentViewModelViewManager;
            Init();

            // The array is copied into a new collection, so later adds and removals do not touch
            // the caller's array.
            Labels = new ObservableCollection<LabelVm>(labels);
        }

        public ObservableCollection<LabelVm> Labels
        {
            get { return (ObservableCollection<LabelVm>)GetValue(LabelsProperty); }
            set { SetValue(LabelsProperty, value); }
        }

        public LabelVm SelectedLabel
        {
            get { return (LabelVm)GetValue(SelectedLabelProperty); }
            set { SetValue(SelectedLabelProperty, value); }
        }


        #region Overrides

        /// <summary>
        /// There is no check here: Save closes with true whatever is selected.
        /// </summary>
        protected override void OnSave(object commandParameter, AbstractDialog.DialogState currentState)
        {
            DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter)
        {
            DialogResult = false;
        }

        #endregion

        private async void CreateLabelCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            // The manager must actually be a MainViewModel or this cast throws; its label commands
            // supply the existing names passed to the add dialog.
            var mainViewModel = (MainViewModel)_tableOfContentViewModelViewManager;
            var allLabels = mainViewModel.ServiceCommand.LabelCommands.Select(c => c.Name).ToList();
            var dlg = new AddEditLabelDialog(null, allLabels)
            {
                Owner = this
            };
            // The add dialog is owned by this one, and anything but a confirmed result ends the
            // handler with no service call.
            bool? result = dlg.ShowDialog();
            if (result != true) return;
            string name = dlg.LabelName;
            WaitControl.Visibility = Visibility.Visible;
            var task = new Task(() =>
            {
                // This runs on a thread-pool thread, so no UI element is touched until the
                // dispatcher callback.
                int id = ClientService.AddLabel(name, out string errorMessage);

                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    WaitControl.Visibility = Visibility.Collapsed;
                    // A non-positive id means the label was not created, and the counter is not
                    // refreshed.
                    if (id <= 0)
                    {
                        CommonData.ErrorMessage(errorMessage, $"Create label {name}");
                        return;
                    }

                    // A positive id that comes with an error message is still reported instead of
                    // adding the row. For id 7 with a message, the list stays unchanged but the
                    // counter refreshes.
                    if (!string.IsNullOrEmpty(errorMessage))
                        CommonData.ErrorMessage(errorMessage, "Get labels");
                    else
                    {
                        Labels.Add(new LabelVm
                        {
                            Id = id,
                            Name = name,
                            IsSelected = true
                        });
                    }
                    _tableOfContentViewModelViewManager.RefreshDocumentCounter();
                }));
            });
            task.Start();
            // The awaited task ends once the callback is queued, not when it has run.
            await task;
        }

        private async void RemoveLabelCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            // The command argument must be the LabelVm row to delete; any other value is ignored.
            if (!(e.Argument is LabelVm label)) return;
            if (!CommonData.Confirm($"Are you sure you want to delete label {label.Name} ?", "Delete label")) return;
            WaitControl.Visibility = Visibility.Visible;
            var task = new Task(() =>
            {
                bool ok = ClientService.DeleteLabel(label.Id, out string errorMessage);
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    WaitControl.Visibility = Visibility.Collapsed;
                    if (!ok)
                        CommonData.ErrorMessage(errorMessage, $"Delete label {label.Name}");
                    else
                    {
                        // The row is removed only after the service returns true; on failure the
                        // row stays and the error is shown.
                        Labels.Remove(label);
                        _tableOfContentViewModelViewManager.RefreshDocumentCounter();
                    }
                }));
            });
            task.Start();
            await task;
        }
    }
}
