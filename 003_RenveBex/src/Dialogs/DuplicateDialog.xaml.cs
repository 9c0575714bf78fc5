/*
 * Dialog that lets the user pick a category and then a source document or preset, loaded from the
 * database and shown as id/name pairs. Which path loads the lists depends on the document's
 * RunningMode. In EditTemplate mode, OnRefresh fills the categories with preset list names and the
 * sources with the template list's other presets. In any other mode it offers "Preset" and
 * "Previous" and selects "Previous". When RunningMode is ViewTemplate, the SelectedCategory change
 * callback then loads presets or the case's documents. Ok and Cancel close the dialog by setting
 * DialogResult to true or false.
 */
namespace RenveBex.Dialogs
{
    using Model;
    using RenveBex.Resources;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using TextEditorPlus;
    using Veldenia.Models;
    using AbstractDialog = AbstractLayer.AbstractDialog;

    /// <summary>
    /// Interaction logic for DuplicateDialog.xaml
    /// </summary>
    [Obsolete("instead use DuplicateDialogControl")]
    public partial class DuplicateDialog : AbstractDialog
    {
        /// <summary>
        /// Names shown in the category list: either preset list names or the two fixed
        /// DocumentCategories.
        /// </summary>
        public static readonly DependencyProperty CategoriesProperty = DependencyProperty.Register(
            "Categories", typeof(IEnumerable<string>), typeof(DuplicateDialog), null);

        /// <summary>
        /// The callback runs on every change of SelectedCategory, including changes made from
        /// OnRefresh.
        /// </summary>
        public static readonly DependencyProperty SelectedCategoryProperty = DependencyProperty.Register(
            "SelectedCategory", typeof(string), typeof(DuplicateDialog),
            new PropertyMetadata(
                (d, e) =>
                {
                    var dialog = d as DuplicateDialog;
                    var selectedCategory = e.NewValue as string;
                    // Sources are loaded here only in document mode. In template mode,
                    // OnRefresh fills Sources itself, so setting SelectedCategory there leaves
                    // them as they are.
                    if (dialog.document.RunningMode != RunningModeType.ViewTemplate)
                        return;
                    try
                    {
                        // A fresh context is opened for each change and disposed at the end. The
                        // lists are materialized with ToList before that happens.
                        using (var dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                        {
                            // Only the exact string "Preset" loads presets. Any other value,
                            // including "Previous", loads the case's documents.
                            if (selectedCategory == "Preset")
                            {
                                // Get presets
                                var presets = dbContext.TxEditorPresets
                                    .Join(dbContext.PresetLists, preset => preset.PresetListID, presetList => presetList.PresetListID,
                                        (preset, presetList) => new { preset, presetList })
                                    .Where(joined => joined.presetList.PresetListType == dialog.document.DocumentProperties.PresetListType)
                                    .Select(joined => joined.preset).ToList();
                                    // Convert.ToInt32 throws OverflowException for an id outside
                                    // the int range. That exception lands in the catch below, and
                                    // Sources keeps its previous value.
                                    dialog.Sources = presets.Select((item => new DocumentOrTemplatePresenter
                                {
                                    Id = Convert.ToInt32(item.TxPresetID),
                                    Name = item.TxPresetName
                                })).ToList();
                            }
                            else
                            {
                                // Get previous Opened
                                var docs = dbContext.TxCaseDocuments.Where(item => item.CaseID == dialog.document.DocumentProperties.CaseId && item.PresetListType == dialog.document.DocumentProperties.PresetListType).ToList();
                                dialog.Sources = docs.Select((item => new DocumentOrTemplatePresenter
                                {
                                    Id = Convert.ToInt32(item.TxDocID),
                                    Name = item.TxDocName
                                })).ToList();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Errors are reported here rather than returned, because this callback
                        // runs outside Refresh.
                        CommonData.ErrorMessage(exception, 5);
                    }
                }));

        /// <summary>
        /// Set once in the constructor; false only in template mode, where the category follows the
        /// document's template preset list.
        /// </summary>
        public bool IsCategoryListEnabled { get; }

        /// <summary>
        /// Fixed categories used outside EditTemplate. "Preset" must match the literal checked in
        /// the SelectedCategory callback.
        /// </summary>
        public IEnumerable<string> DocumentCategories { get; } = new List<string> { "Preset", "Previous" };

        public static readonly DependencyProperty SourcesProperty = DependencyProperty.Register(
            "Sources", typeof(IEnumerable<DocumentOrTemplatePresenter>), typeof(DuplicateDialog), null);

        public static readonly DependencyProperty SelectedSourceProperty = DependencyProperty.Register(
            "SelectedSource", typeof(DocumentOrTemplatePresenter), typeof(DuplicateDialog), null);

        /// <summary>
        /// The document whose RunningMode selects the loading path and whose properties filter the
        /// queries.
        /// </summary>
        private readonly TxDocument document;

        public DuplicateDialog(TxDocument document)
        {
            // InitializeComponent runs first so the XAML is loaded before the commands are renamed
            // and loading starts.
            this.InitializeComponent();
            this.document = document;
            // The category list is disabled only in EditTemplate, where the category is fixed to
            // the template's own preset list.
            this.IsCategoryListEnabled = this.document.RunningMode != RunningModeType.EditTemplate;

            this.SaveCommand.Name = "Ok";
            this.DiscardCommand.Name = "Cancel";
            // Refresh is started without awaiting, so the constructor returns while loading goes
            // on. State stays busy until Refresh finishes.
            this.Refresh();
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            Task task;
            // Template editing offers the template's sibling presets as sources.
            if (document.RunningMode == RunningModeType.EditTemplate)
            {
                task = new Task(() =>
                {
                    try
                    {
                        using (var dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                        {
                            // Only preset lists whose PresetListRefDBName is "TxEditorPresets"
                            // become categories.
                            var presetLists = dbContext.PresetLists
                                .Where(item => item.PresetListRefDBName == "TxEditorPresets").ToList();
                            // Database.SqlQuery turns {0} and {1} into parameters. The column
                            // aliases match the Id and Name properties, and the Cast gives an int
                            // for Id. The template's own preset is left out.
                            var sources = dbContext.Database.SqlQuery<DocumentOrTemplatePresenter>(
                                    "Select Cast(TxPresetID as int) as Id, TxPresetName as Name From TxEditorPresets Where PresetListID={0} And TxPresetID <> {1}",
                                    document.TemplateProperties.PresetListId, document.TemplateProperties.TxPresetId)
                                .ToList();

                            // Dependency properties must be set on the UI thread, so the
                            // assignments are queued there. The task does not wait for them, and
                            // the lists were already read while the context was open.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Categories = presetLists.Select(item => item.PresetListName).ToList();
                                // Selects the name of the template's own preset list, or null if
                                // no loaded list matches. Outside ViewTemplate the callback
                                // returns at once, so Sources set below is kept.
                                this.SelectedCategory = presetLists.FirstOrDefault(item => item.PresetListID == document.TemplateProperties.PresetListId)
                                    ?.PresetListName;
                                this.Sources = sources;
                                // Preselects the first source, or null when the list is empty.
                                this.SelectedSource = this.Sources.FirstOrDefault();
                            }));
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is stored rather than thrown, and it is returned after the
                        // await so that Refresh can show it.
                        exception = e;
                    }

                });
            }
            else
            {
                // Outside EditTemplate all work is queued to the UI thread, so the try only covers
                // the BeginInvoke call itself.
                task = new Task(() =>
                {
                    try
                    {
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            this.Categories = this.DocumentCategories;

                            // Setting this triggers the SelectedCategory callback, which loads the
                            // case's earlier documents in document mode.
                            this.SelectedCategory = "Previous";
                        }));


                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }

                });


            }

            // The task is started and awaited before `exception` is read, so any value stored by
            // the catch blocks is returned.
            task.Start();
            await task;
            return exception;
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Reached only after the base handler's validation passes. Setting DialogResult closes
            // a window shown with ShowDialog.
            this.DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Setting DialogResult to false closes a window shown with ShowDialog and reports a
            // cancel.
            this.DialogResult = false;
        }

        public IEnumerable<string> Categories
        {
            get => (IEnumerable<string>) this.GetValue(CategoriesProperty);
            set => this.SetValue(CategoriesProperty, value);
        }

        public string SelectedCategory
        {
            get => (string) this.GetValue(SelectedCategoryProperty);
            set => this.SetValue(SelectedCategoryProperty, value);
        }

        /// <summary>
        /// Replaced as a whole list by OnRefresh in EditTemplate, and by the SelectedCategory
        /// callback in ViewTemplate.
        /// </summary>
        public IEnumerable<DocumentOrTemplatePresenter> Sources
        {
            get => (IEnumerable<DocumentOrTemplatePresenter>) this.GetValue(SourcesProperty);
            set => this.SetValue(SourcesProperty, value);
        }

        /// <summary>
        /// Preset from the loaded sources in EditTemplate; otherwise only the view sets it.
        /// </summary>
        public DocumentOrTemplatePresenter SelectedSource
        {
            get => (DocumentOrTemplatePresenter) this.GetValue(SelectedSourceProperty);
            set => this.SetValue(SelectedSourceProperty, value);
        }
    }
}
