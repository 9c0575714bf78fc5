/*
 * Drives the editor view. It picks an edit or view-only command set from the control settings,
 * opens the document once the text control has loaded, and in edit mode adds duplicate, import and
 * export entries to the File menu. Duplicate and Save do not act directly but set CurrentDialog to
 * a dialog control. That dialog is handed back through CloseDialogCommand, whose handler performs
 * the save or duplication, notifies the launcher's event domain and may close the owner window.
 * Document operations go through ViewModelManager.Document together with the loaded control.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SolnoVel;
using SolnoVel.Models;
using RenveBex.CommandSets;
using RenveBex.Controls;
using RenveBex.Controls.AbstractLayer;
using RenveBex.Resources;
using RenveBex.ViewModels.AbstractLayer;
using CrossDomainCommunication;
using CustomElements.Commands;
using CustomElements.Converters;
using CustomTxTextControl;
using CustomTxTextControl.CommandSets.AbstractLayer;
using Microsoft.Win32;
using TextEditorPlus;
using TX_Text_Control_Words;
using Veldenia.Models;

namespace RenveBex.ViewModels
{
    public class PelterelTextControlViewModel : TxTextControlViewModel
    {
        #region Properties

        /// <summary>
        /// Edit mode gets a PermissionsTxTextCommandSet and view mode a ViewTxTextCommandSet,
        /// chosen once in the constructor.
        /// </summary>
        public static readonly DependencyProperty CommandSetProperty = DependencyProperty.Register("CommandSet",
            typeof(TxTextCommandSet), typeof(PelterelTextControlViewModel));

        public TxTextCommandSet CommandSet
        {
            get => (TxTextCommandSet) GetValue(CommandSetProperty);
            set => SetValue(CommandSetProperty, value);
        }


        public static readonly DependencyProperty ClientInfoProperty = DependencyProperty.Register("ClientInfo",
            typeof(ClientInfo), typeof(PelterelTextControlViewModel));

        public ClientInfo ClientInfo
        {
            get => (ClientInfo) GetValue(ClientInfoProperty);
            set => SetValue(ClientInfoProperty, value);
        }


        public static readonly DependencyProperty ClientCaseProperty = DependencyProperty.Register("ClientCase",
            typeof(Client_Case), typeof(PelterelTextControlViewModel));

        public Client_Case ClientCase
        {
            get => (Client_Case) GetValue(ClientCaseProperty);
            set => SetValue(ClientCaseProperty, value);
        }


        /// <summary>
        /// Dialog currently shown, set by the duplicate and save handlers and cleared to null by
        /// CloseDialogCommand once the dialog is handed back.
        /// </summary>
        public static readonly DependencyProperty CurrentDialogProperty = DependencyProperty.Register(
            "CurrentDialog", typeof(AbstractDialogControl), typeof(PelterelTextControlViewModel));

        public AbstractDialogControl CurrentDialog
        {
            get => (AbstractDialogControl) GetValue(CurrentDialogProperty);
            set => SetValue(CurrentDialogProperty, value);
        }


        /// <summary>
        /// Stays Edit unless ControlDataProperties holds "EditMode" equal to "read-only"; any
        /// other value, a missing key or a null dictionary keeps full editing.
        /// </summary>
        public EditMode EditMode { get; private set; }

        /// <summary>
        /// Localized File menu caption, used to find the File menu by comparing each top-level
        /// item's Header to it.
        /// </summary>
        private readonly string menuFileHeader = CustomTxTextControl.Resources.CommonData.Resources["MNUFILE_TEXT"];
        /// <summary>
        /// Extra File menu commands, added only in edit mode; each Name doubles as its menu item
        /// header.
        /// </summary>
        private readonly NamedModelCommand duplicateCommand = new NamedModelCommand {Name = "Duplicate From..."};
        private readonly NamedModelCommand importTemplateCommand = new NamedModelCommand {Name = "Import Template..."};
        private readonly NamedModelCommand exportTemplateCommand = new NamedModelCommand {Name = "Export Template..."};
        private readonly NamedModelCommand importDocumentCommand = new NamedModelCommand {Name = "Import Document..."};
        private readonly NamedModelCommand exportDocumentCommand = new NamedModelCommand {Name = "Export Document..."};

        /// <summary>
        /// Passed to each dialog this class opens; its handler expects the closing dialog as the
        /// argument.
        /// </summary>
        public ModelCommand CloseDialogCommand { get; } = new ModelCommand();

        #endregion

        public PelterelTextControlViewModel(IViewModelManager viewModelManager) : base(viewModelManager)
        {
            if (viewModelManager.ControlDataProperties != null &&
                viewModelManager.ControlDataProperties.ContainsKey("EditMode") &&
                viewModelManager.ControlDataProperties["EditMode"] == "read-only") EditMode = EditMode.View;

            // The switch only assigns CommandSet; OnTextControlLoaded adds the menu items and the
            // save hook only in edit mode.
            switch (EditMode)
            {
                case EditMode.Edit:
                    CommandSet = new PermissionsTxTextCommandSet();
                    break;
                case EditMode.View:
                    CommandSet = new ViewTxTextCommandSet();
                    break;
            }

            duplicateCommand.Executed += DuplicateCommand_Executed;
            importTemplateCommand.Executed += ImportTemplateCommand_Executed;
            exportTemplateCommand.Executed += ExportTemplateCommand_Executed;
            importDocumentCommand.Executed += ImportDocumentCommand_Executed;
            exportDocumentCommand.Executed += ExportDocumentCommand_Executed;
            CloseDialogCommand.Executed += CloseDialogCommand_Executed;

            CurrentTemplate =
                RenveBex.Resources.ResourceHelper.GetModelTemplate("TxTextControlView\\PelterelTextControlView.xaml",
                    "PelterelTextControlViewTemplate");

            // Deferred through the dispatcher so the document opens after the control is loaded
            // and PelterelControl is assigned.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // When Document is null nothing opens and Title is left unchanged.
                if (ViewModelManager.Document != null)
                {
                    // A positive document or preset id means stored content exists to open;
                    // otherwise a positive ClientId only passes ClientId and CaseId to the control
                    // without opening anything.
                    if (ViewModelManager.Document.DocumentProperties.TxDocId > 0 ||
                        ViewModelManager.Document.TemplateProperties.TxPresetId > 0)
                    {
                        if (!ViewModelManager.Document.Open(PelterelControl, out string message, true))
                        {
                            // A message such as "not found" is appended after a colon and newline,
                            // while an empty message leaves just "Unable to retrieve document".
                            // The return skips setting Title.
                            MessageBox.Show("Unable to retrieve document" +
                                            (!string.IsNullOrEmpty(message)
                                                ? ":" + Environment.NewLine + message
                                                : ""), "UO Text Editor", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }
                    else if (ViewModelManager.Document.DocumentProperties.ClientId > 0)
                    {
                        PelterelControl.SetClientInfo(ViewModelManager.Document.DocumentProperties.ClientId,
                            ViewModelManager.Document.DocumentProperties.CaseId);
                    }

                    ViewModelManager.Title = ViewModelManager.Document.Title;
                }
            }));
        }


        /// <summary>
        /// Runs from the base class once the loaded control is set. It adds an empty user list, and
        /// in edit mode extends the File menu and routes Save through the save dialog.
        /// </summary>
        protected override void OnTextControlLoaded()
        {
            PelterelControl.AddUsers(new UserInfo[] { });
            if (EditMode == EditMode.Edit)
            {
                if (PelterelControl.InnerTextControlStandart.Menu != null)
                {
                    MenuItem fileMenu = PelterelControl.InnerTextControlStandart.Menu.Items.OfType<MenuItem>()
                        .FirstOrDefault(item => item.Header.Equals(menuFileHeader));
                    // With no File menu found, no items are added, but the save binding and hook
                    // below are still attached.
                    if (fileMenu != null)
                    {
                        // Duplicate and a separator go at the very top of the File menu, at
                        // indexes 0 and 1.
                        int index = 0;
                        fileMenu.Items.Insert(index,
                            new MenuItem {Header = duplicateCommand.Name, Command = duplicateCommand});
                        index++;
                        fileMenu.Items.Insert(index, new Separator());
                        MenuItem saveAsMenu = fileMenu.Items.OfType<MenuItem>()
                            .FirstOrDefault(item => item.Command == CommandSet[TxTextControlActions.saveAs]);
                        // Without a Save As item, only Duplicate and its separator are added.
                        if (saveAsMenu != null)
                        {
                            var exportDocumentMenu =
                                new MenuItem {Header = exportDocumentCommand.Name, Command = exportDocumentCommand};

                            // Each later insert uses the same index and pushes earlier ones down.
                            // The final order above Save As is: Import Template, Export Template
                            // (template editing only), separator, Import Document, Export
                            // Document, separator.
                            index = fileMenu.Items.IndexOf(saveAsMenu);
                            fileMenu.Items.Insert(index, new Separator());
                            fileMenu.Items.Insert(index, exportDocumentMenu);

                            // Export Document is enabled only while the file handler's CanSave is
                            // false, through the inverting converter.
                            BindingOperations.SetBinding(exportDocumentMenu, UIElement.IsEnabledProperty, new Binding
                            {
                                Path = new PropertyPath("CanSave"),
                                Source = PelterelControl.InnerTextControlStandart.HandlingController.FileHandler,
                                Converter = new Client.Base.Converters.InvertBooleanConverter()
                            });
                            fileMenu.Items.Insert(index,
                                new MenuItem {Header = importDocumentCommand.Name, Command = importDocumentCommand});
                            fileMenu.Items.Insert(index, new Separator());
                            if (ViewModelManager.Document.RunningMode == RunningModeType.EditTemplate)
                            {
                                fileMenu.Items.Insert(index, new MenuItem
                                    {Header = exportTemplateCommand.Name, Command = exportTemplateCommand});
                                fileMenu.Items.Insert(index, new MenuItem
                                    {Header = importTemplateCommand.Name, Command = importTemplateCommand});
                            }
                        }
                    }
                }

                // The Save command's enabled state follows the file handler's CanSave directly.
                BindingOperations.SetBinding(CommandSet[TxTextControlActions.saveFile], ModelCommand.IsEnabledProperty,
                    new Binding
                    {
                        Path = new PropertyPath("CanSave"),
                        Source = PelterelControl.InnerTextControlStandart.HandlingController.FileHandler
                    });
                // Save now also opens the save dialog through SaveCommand_Executed;
                // FileSaveTemplate or FileSaveDocument is called only after that dialog closes
                // with a positive result.
                CommandSet[TxTextControlActions.saveFile].Executed += SaveCommand_Executed;
            }
        }


        /// <summary>
        /// Unsaved changes are resolved before the duplicate dialog opens. Yes runs the save
        /// command without closing, No clears the dirty flag, and Cancel returns without opening
        /// the dialog.
        /// </summary>
        private void DuplicateCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (IsDocumentDirty)
            {
                switch (MessageBox.Show("Save changes?", ViewModelManager.Title, MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question))
                {
                    case MessageBoxResult.Yes:
                        SaveChanges(false);
                        break;
                    case MessageBoxResult.No:
                        PelterelControl.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = false;
                        break;
                    case MessageBoxResult.Cancel:
                        return;
                }
            }

            // e.Argument is true holds only for a boxed true; null or any other value passes
            // false.
            CurrentDialog = new DuplicateDialogControl(ViewModelManager.Document, CloseDialogCommand, e.Argument is true);
        }


        private void ExportDocumentCommand_Executed(object sender, DoWorkEventArgs e)
        {
            ViewModelManager.Document.ExportDocument(PelterelControl);
        }


        private void ImportDocumentCommand_Executed(object sender, DoWorkEventArgs e)
        {
            ViewModelManager.Document.ImportDocument(PelterelControl);
        }


        /// <summary>
        /// Returns at once when no control is loaded or the save dialog is cancelled. An exception
        /// returned by ExportTemplate is shown with up to five inner messages, while one thrown
        /// here shows only its own message.
        /// </summary>
        private void ExportTemplateCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (PelterelControl == null) return;
            try
            {
                // Defaults the file name to the template name and offers only .tx files.
                var sf = new SaveFileDialog {FileName = ViewModelManager.Document.TemplateName, Title = "Export to", Filter = "Text Control format|*.tx"};
                if (sf.ShowDialog() != true) return;
                var ex = ViewModelManager.Document.ExportTemplate(PelterelControl, sf.FileName);
                if (ex != null) CommonData.ErrorMessage(ex, 5);
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex);
            }
        }


        /// <summary>
        /// Same flow as export: cancelling or having no control does nothing, and a returned
        /// exception shows up to five nested messages.
        /// </summary>
        private void ImportTemplateCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (PelterelControl == null) return;
            try
            {
                var of = new OpenFileDialog {Title = "Import from", Filter = "Text Control format|*.tx"};
                if (of.ShowDialog() != true) return;
                var ex = ViewModelManager.Document.ImportTemplate(PelterelControl, of.FileName);
                if (ex != null) CommonData.ErrorMessage(ex, 5);
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex);
            }
        }


        /// <summary>
        /// Turns template preview off before showing the save dialog; closeAfter follows the same
        /// boxed-true rule as the duplicate handler.
        /// </summary>
        private void SaveCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (PelterelControl == null) return;
            PelterelControl.PreviewTemplate = false;
            CurrentDialog = new SaveTemplateDialogControl(ViewModelManager.Document, CloseDialogCommand, e.Argument is true);
        }


        /// <summary>
        /// A non-dialog argument returns early and leaves CurrentDialog as it was; a dialog closed
        /// without a positive result is just dismissed.
        /// </summary>
        private void CloseDialogCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var dialog = e.Argument as AbstractDialogControl;
            if (dialog == null) return;
            if (dialog.DialogResult)
            {
                // Dispatches on the runtime type name, so a dialog of any other type name,
                // including a subclass, only gets dismissed.
                switch (dialog.GetType().Name)
                {
                    case "SaveTemplateDialogControl":
                        // Template editing saves the template and template viewing saves a
                        // document. Any other running mode saves nothing here, but the
                        // notification and close below still run.
                        switch (ViewModelManager.Document.RunningMode)
                        {
                            case RunningModeType.EditTemplate:
                                ViewModelManager.Document.FileSaveTemplate(PelterelControl);
                                break;
                            case RunningModeType.ViewTemplate:
                                ViewModelManager.Document.FileSaveDocument(PelterelControl);
                                break;
                        }

                        // The save is reported to the launcher's event domain as
                        // "SaveTextControlEvent" with the document properties, only when the
                        // domain recipient is an EntryLauncher with a non-null EventDomain.
                        if (DomainProxy.DomainRecipient is EntryLauncher launcher && launcher.EventDomain != null)
                        {
                            var properties = EntryLauncher.DocumentPropertiesToPropertiesDictionary(ViewModelManager.Document, ViewModelManager.ControlDataProperties);
                            launcher.SendValueToDomain(launcher.EventDomain, "SaveTextControlEvent", properties, 0);
                        }

                        // Closes the owner window only when the dialog asked to close after
                        // saving.
                        if (dialog.DialogResult && dialog.CloseAfter) ViewModelManager.OwnerWindow.Close();
                        break;
                    case "DuplicateDialogControl":
                        var ds = (DuplicateDialogControl) dialog;
                        // Duplicates from the chosen category and the selected source's Id into
                        // the current control.
                        ViewModelManager.Document.DuplicateFrom(PelterelControl, ds.SelectedCategory, ds.SelectedSource.Id);
                        break;
                }
            }

            // Runs for every dialog argument, accepted or not, so CurrentDialog is cleared after
            // each close.
            CurrentDialog = null;
        }
    }
}
