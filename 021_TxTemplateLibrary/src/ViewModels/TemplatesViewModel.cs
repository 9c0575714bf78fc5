/*
 * Shows the templates of one label and runs commands on them: preview into a temp folder, batch
 * upload of .tx files, labelling, edit, delete, and download into a text editor category. _idLabel
 * chooses which label the refresh loads; ShowLabel changes it and reloads. Commands that act on
 * several rows use the ticked rows, or the current row when none is ticked. Download swaps the
 * view to a form in the editing state, OnSave sends it, and OnDiscard returns to the list
 * template.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BaseCommunications.TCP.AbstractLayer;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using FileTransfer;
using Microsoft.Win32;
using TxTemplateLibrary.Dialogs;
using TxTemplateLibrary.Resources;
using TxTemplateLibrary.ServiceReference.TxLibrary;
using TxTemplateLibrary.Vm;
using Veldenia.Models;

namespace TxTemplateLibrary.ViewModels
{
    /// <summary>
    /// The templates of one label (ClientService.GetTemplates): preview, upload, edit, label, delete, and download
    /// into one of the clinic's own text editor categories.
    /// </summary>
    public class TemplatesViewModel : TableOfContentsViewModel
    {
        /// <summary>
        /// This is the resource key of the download form, taken from the same dictionary as the
        /// list view.
        /// </summary>
        private const string DownloadTemplate = "DownloadTemplate";
        /// <summary>
        /// Read by OnRefresh and by the rename command. Only the constructor and ShowLabel change
        /// it.
        /// </summary>
        private int _idLabel;

        public static readonly DependencyProperty TemplatesProperty = DependencyProperty.Register(nameof(Templates), typeof(ObservableCollection<TxTemplateModelVm>), typeof(TemplatesViewModel));
        public static readonly DependencyProperty SelectedTemplateProperty = DependencyProperty.Register(nameof(SelectedTemplate), typeof(TxTemplateModelVm), typeof(TemplatesViewModel));
        public static readonly DependencyProperty IsSelectedTemplateProperty = DependencyProperty.Register(nameof(IsSelectedTemplate), typeof(bool), typeof(TemplatesViewModel));
        public static readonly DependencyProperty PresetsProperty = DependencyProperty.Register(nameof(Presets), typeof(ObservableCollection<PresetVm>), typeof(TemplatesViewModel));
        public static readonly DependencyProperty SelectedPresetProperty = DependencyProperty.Register(nameof(SelectedPreset), typeof(PresetVm), typeof(TemplatesViewModel));
        public static readonly DependencyProperty DownloadNameProperty = DependencyProperty.Register(nameof(DownloadName), typeof(string), typeof(TemplatesViewModel));
        public static readonly DependencyProperty DownloadDescriptionProperty = DependencyProperty.Register(nameof(DownloadDescription), typeof(string), typeof(TemplatesViewModel));

        public TemplatesViewModel(Window ownerWindow, ITableOfContentViewModelManager manager, int idLabel) : base(ownerWindow, manager)
        {
            _idLabel = idLabel;
            // TemplatesResourceDictionary and ViewTemplate are set here because the view template
            // is built from them further down and OnDiscard reuses them.
            TemplatesResourceDictionary = "Templates/TemplatesView.xaml";
            ViewTemplate = "TemplatesViewTemplate";
            ConfirmationItemName = "template";

            RefreshCommand.Executed += (s, e) => RefreshLists();
            PreviewCommand.Executed += PreviewCommandOnExecuted;
            UploadCommand.Executed += UploadCommandOnExecuted;
            LabelAsCommand.Executed += LabelAsCommandOnExecuted;
            RenameLabelCommand.Executed += RenameLabelCommandOnExecuted;
            DownloadCommand.Executed += DownloadCommandOnExecuted;
            // The base Save command is relabelled because in this view saving completes a
            // download, as done in OnSave.
            SaveCommand.Name = "Download";

            // Enabling is fixed once, at construction, from the CommonData flags. Edit shares the
            // upload flag.
            UploadCommand.IsEnabled = CommonData.UploadTemplateEnabled;
            EditCommand.IsEnabled = CommonData.UploadTemplateEnabled;
            RemoveCommand.IsEnabled = CommonData.DeleteTemplateEnabled;
            LabelAsCommand.IsEnabled = CommonData.ManageLabelEnabled;
            RenameLabelCommand.IsEnabled = CommonData.ModifyLabelEnabled;
            DownloadCommand.IsEnabled = CommonData.DownloadTemplateEnabled;

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            // Starts the first load without waiting for it.
            _ = Refresh();
        }

        public NamedModelCommand RefreshCommand { get; } = new NamedModelCommand { Name = "Refresh" };
        public NamedModelCommand PreviewCommand { get; } = new NamedModelCommand { Name = "Preview" };
        public NamedModelCommand UploadCommand { get; } = new NamedModelCommand { Name = "Upload templates" };
        public NamedModelCommand LabelAsCommand { get; } = new NamedModelCommand { Name = "Label as" };
        public NamedModelCommand RenameLabelCommand { get; } = new NamedModelCommand { Name = "Rename label" };
        public NamedModelCommand DownloadCommand { get; } = new NamedModelCommand { Name = "Download to category" };

        public ObservableCollection<TxTemplateModelVm> Templates
        {
            get => (ObservableCollection<TxTemplateModelVm>)GetValue(TemplatesProperty);
            set => SetValue(TemplatesProperty, value);
        }

        public TxTemplateModelVm SelectedTemplate
        {
            get => (TxTemplateModelVm)GetValue(SelectedTemplateProperty);
            set => SetValue(SelectedTemplateProperty, value);
        }

        /// <summary>True while any row is ticked (kept by TxTemplateModelVm.IsSelected).</summary>
        public bool IsSelectedTemplate
        {
            get => (bool)GetValue(IsSelectedTemplateProperty);
            set => SetValue(IsSelectedTemplateProperty, value);
        }

        /// <summary>The clinic's text editor categories a template can be downloaded into.</summary>
        public ObservableCollection<PresetVm> Presets
        {
            get => (ObservableCollection<PresetVm>)GetValue(PresetsProperty);
            set => SetValue(PresetsProperty, value);
        }

        public PresetVm SelectedPreset
        {
            get => (PresetVm)GetValue(SelectedPresetProperty);
            set => SetValue(SelectedPresetProperty, value);
        }

        public string DownloadName
        {
            get => (string)GetValue(DownloadNameProperty);
            set => SetValue(DownloadNameProperty, value);
        }

        public string DownloadDescription
        {
            get => (string)GetValue(DownloadDescriptionProperty);
            set => SetValue(DownloadDescriptionProperty, value);
        }

        public void ShowLabel(int idLabel)
        {
            _idLabel = idLabel;
            // The label is changed before the reload, so the refresh reads the new id.
            RefreshLists();
        }

        public void RefreshLists()
        {
            // The task is discarded, so callers return before the list is reloaded.
            _ = Refresh();
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            // The id is copied into a local before Task.Run. A ShowLabel during the call therefore
            // cannot change which label this call asked for.
            var idLabel = _idLabel;
            string errorMessage = null;
            // GetTemplates runs on a worker thread. The captured errorMessage is written there and
            // read here after the await, once the task has completed.
            var result = await Task.Run(() => ClientService.GetTemplates(idLabel, out errorMessage));
            // A null result means failure: the service message becomes the returned exception and
            // the list is left as it was. An empty result gives an empty list.
            if (result == null) return new Exception(errorMessage);
            // The collection is replaced rather than cleared. Each row gets this view model as its
            // parent.
            Templates = new ObservableCollection<TxTemplateModelVm>(result.Select(t => new TxTemplateModelVm(this, t)));
            // The new rows start unticked, so the flag is reset to match.
            IsSelectedTemplate = false;
            return null;
        }

        /// <summary>The ticked rows, or else the current row.</summary>
        private TxTemplateModelVm[] ChosenTemplates()
        {
            // A null Templates yields an empty array.
            var ticked = Templates?.Where(t => t.IsSelected).ToArray() ?? new TxTemplateModelVm[0];
            // For example, with rows 3 and 7 ticked, both are returned. With none ticked but a
            // current row, that one row is returned. With neither, an empty array is returned.
            return ticked.Any() ? ticked : SelectedTemplate != null ? new[] { SelectedTemplate } : ticked;
        }

        private static ContainerUnit DownloadContainer(int idTemplate)
        {
            // This is a blocking call on the calling thread. A null result is turned into an
            // exception carrying the service's message.
            var bytes = ClientService.DownloadTemplate(idTemplate, out var errorMessage);
            if (bytes == null) throw new Exception(errorMessage);
            // This reverses the upload packing: the bytes are decompressed, then read back as a
            // container.
            return ContainerUnit.FromByteArray(bytes.Decompress());
        }

        private void PreviewCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            // The row comes from the command argument, or else from the current row. With neither,
            // nothing happens.
            if (!((e.Argument as TxTemplateModelVm ?? SelectedTemplate) is TxTemplateModelVm template)) return;
            try
            {
                // Each template previews in its own folder, e.g. TxTemplateLibrary\42 under the
                // temp path for template 42. Any earlier copy is deleted first so old files cannot
                // mix in.
                var directory = Path.Combine(Path.GetTempPath(), "TxTemplateLibrary", template.Id.ToString());
                if (Directory.Exists(directory)) Directory.Delete(directory, true);
                // Restore returns an error instead of throwing. It is rethrown so the catch below
                // reports it.
                var error = ContainerUnit.Restore(DownloadContainer(template.Id), directory);
                if (error != null) throw error;
                // The first .tx file found anywhere below the folder is shown, and any others are
                // ignored.
                var file = Directory.GetFiles(directory, "*.tx", SearchOption.AllDirectories).FirstOrDefault();
                if (file == null)
                {
                    CommonData.PromptMessage($"No document in template {template.Name}!");
                    return;
                }
                // The preview window is shown non-modally and owned by OwnerWindow.
                new ViewWindow(file) { Owner = OwnerWindow, Title = template.Name }.Show();
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex);
            }
        }

        /// <summary>
        /// Each chosen .tx file goes up with its "_custom.xml" companion, packed in one compressed container; the
        /// uploaded ones can then be labelled at once.
        /// </summary>
        private void UploadCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            var fileDialog = new OpenFileDialog { Multiselect = true, Filter = "TX templates (*.tx)|*.tx" };
            // A cancelled or closed dialog uploads nothing.
            if (fileDialog.ShowDialog(OwnerWindow) != true) return;

            // ToArray runs this projection at once, so every chosen file and companion is read
            // fully into memory before the progress dialog opens.
            var docs = fileDialog.FileNames.Select(fileName =>
            {
                var name = Path.GetFileNameWithoutExtension(fileName);
                var doc = new TxTemplateSourceVm { TemplateName = name, IsSelected = true };
                doc.SourceFiles.Add(new FileUnit(name + ".tx", File.ReadAllBytes(fileName)));
                // The companion is looked up beside the chosen file: Letter.tx pairs with
                // Letter_custom.xml. Both are stored under their bare names, not their paths.
                var custom = Path.Combine(Path.GetDirectoryName(fileName) ?? string.Empty, name + "_custom.xml");
                if (File.Exists(custom)) doc.SourceFiles.Add(new FileUnit(name + "_custom.xml", File.ReadAllBytes(custom)));
                // The container is serialized and then compressed; DownloadContainer undoes these
                // two steps in reverse order.
                doc.FileUnitBytes = AbstractCommunicator.ObjectToByteArray(ContainerUnit.Create(doc.SourceFiles.ToArray())).Compress();
                return doc;
            }).ToArray();

            var dialog = new BatchUploadProgressDialog(docs) { Owner = OwnerWindow };
            // Labels are offered only when the dialog returns true and reports at least one
            // uploaded template.
            var applyLabels = dialog.ShowDialog() == true && dialog.UploadedDocInfos.Any();
            if (applyLabels)
                SetLabels(dialog.UploadedDocInfos.Select(d => d.Id).ToArray(), new LabelModel[0]);
            // The lists reload even when the upload was cancelled.
            TableOfContentViewModelManager?.RefreshLists();
        }

        private void LabelAsCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            var templates = ChosenTemplates();
            if (!templates.Any()) return;
            // A label starts ticked when every chosen template already has it.
            SetLabels(templates.Select(t => t.Id).ToArray(),
                ClientService.GetLabels(out _).Where(l => templates.All(t => t.Labels?.Any(tl => tl.Id == l.Id) == true)).ToArray());
            TableOfContentViewModelManager?.RefreshLists();
        }

        private void SetLabels(int[] templateIds, LabelModel[] ticked)
        {
            // Failure is detected by a non-empty message, not by a null list.
            var labels = ClientService.GetLabels(out var errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                CommonData.ErrorMessage(errorMessage, "Get labels");
                return;
            }

            // A label named "all", in any letter case, is not offered. A label with a null Name is
            // kept.
            var labelVms = labels.Where(l => l.Name?.ToLower() != "all")
                .Select(l => new LabelVm { Id = l.Id, Name = l.Name, IsSelected = ticked.Any(t => t.Id == l.Id) }).ToArray();
            var dialog = new LabelAsDialog(TableOfContentViewModelManager, labelVms) { Owner = OwnerWindow };
            if (dialog.ShowDialog() != true) return;

            // The same ticked set is sent for every template. Each failure is reported separately,
            // and the loop goes on.
            var labelIds = dialog.Labels.Where(l => l.IsSelected).Select(l => l.Id).ToArray();
            foreach (var id in templateIds)
            {
                if (!ClientService.SetTemplateLabels(id, labelIds, out errorMessage))
                    CommonData.ErrorMessage(errorMessage, "Set template labels");
            }
        }

        private void RenameLabelCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            // The cast requires the manager to be a MainViewModel; any other manager type throws
            // InvalidCastException here.
            var manager = (MainViewModel)TableOfContentViewModelManager;
            var current = manager.ServiceCommand.LabelCommands.FirstOrDefault(c => c.Id == _idLabel);
            // Nothing happens when no label command has the current id, or when the current label
            // is "all".
            if (current == null || current.Name?.ToLower() == "all") return;

            var dialog = new AddEditLabelDialog(new LabelModel { Id = current.Id, Name = current.Name },
                manager.ServiceCommand.LabelCommands.Select(c => c.Name).ToList()) { Owner = OwnerWindow };
            if (dialog.ShowDialog() != true) return;
            if (!ClientService.RenameLabel(current.Id, dialog.LabelName, out var errorMessage))
                CommonData.ErrorMessage(errorMessage, "Rename label");
            // The page title takes the dialog's name, then the counts and the list reload.
            manager.ViewName = dialog.LabelName;
            manager.RefreshLists();
        }

        /// <summary>A changed name is sent with the template's own files (RenameTextTemplate); else only the description.</summary>
        protected override void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            if (!((e.Argument as TxTemplateModelVm ?? SelectedTemplate) is TxTemplateModelVm template)) return;
            var dialog = new EditTemplateDialog(template.Backend) { Owner = OwnerWindow };
            if (dialog.ShowDialog() != true) return;

            string errorMessage;
            try
            {
                // A changed name downloads the template's files and sends them back with the new
                // name and description, and errorMessage ends up holding the rename call's
                // message. An unchanged name sends only the description.
                var ok = dialog.TemplateName != template.Name
                    ? ClientService.RenameTemplate(template.Id, dialog.TemplateName, dialog.TemplateDescription,
                        ClientService.DownloadTemplate(template.Id, out errorMessage), out errorMessage)
                    : ClientService.UpdateTemplate(template.Id, dialog.TemplateDescription, out errorMessage);
                if (!ok) CommonData.ErrorMessage(errorMessage, "Edit template");
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex);
            }
            // The list reloads whether the edit succeeded, failed or threw.
            RefreshLists();
        }

        protected override void OnRemove(object commandParameter)
        {
            // Each chosen template is deleted by its own call. A failure is reported by name, and
            // the loop goes on.
            foreach (var template in ChosenTemplates())
            {
                if (!ClientService.DeleteTemplate(template.Id, out var errorMessage))
                    CommonData.ErrorMessage(errorMessage, $"Delete template {template.Name}");
            }
            // Only the label counts are reloaded here.
            TableOfContentViewModelManager?.RefreshDocumentCounter();
        }

        private void DownloadCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            if (!((e.Argument as TxTemplateModelVm ?? SelectedTemplate) is TxTemplateModelVm template)) return;
            // The row chosen from the argument becomes the current row, because OnSave reads
            // SelectedTemplate.
            SelectedTemplate = template;
            // Presets come only from the "Text Editor" category, ordered by name. ToList runs the
            // query before the rows are projected into PresetVm in memory, where PresetListID is
            // cast to int.
            Presets = new ObservableCollection<PresetVm>(DbContext.PresetLists
                .Where(p => p.PresetListCategory == "Text Editor").OrderBy(p => p.PresetListName).ToList()
                .Select(p => new PresetVm { Id = (int)p.PresetListID, PresetListName = p.PresetListName, PresetListType = p.PresetListType, LinkToCases = p.LinkToCases }));
            // The first preset is preselected. With no presets it is null, and OnSave then does
            // nothing.
            SelectedPreset = Presets.FirstOrDefault();
            DownloadName = template.Name;
            DownloadDescription = template.Description;
            // The editing state and the download form template switch the page from the list to
            // the form.
            State = ViewModelState.editing;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, DownloadTemplate);
        }

        protected override void OnSave(object commandParameter, ViewModelState currentState)
        {
            // Nothing is sent without a template, a preset, and a name that is not blank.
            if (SelectedTemplate == null || SelectedPreset == null || string.IsNullOrWhiteSpace(DownloadName)) return;
            // The local DbContext is passed along with the template and preset ids, the name and
            // the description.
            if (!ClientService.DownloadTemplate2Category(DbContext, SelectedTemplate.Id, SelectedPreset.Id, DownloadName, DownloadDescription, out var errorMessage))
                CommonData.ErrorMessage(errorMessage, "Download template");
            else
                CommonData.PromptMessage($"Template {DownloadName} is added to {SelectedPreset.PresetListName}.", "Download template");
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Returns to idle and the list template. The form's fields keep their values until the
            // next download fills them again.
            State = ViewModelState.idle;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
    }
}
