/*
 * Lets the user pick a category and then a source, either a preset or an earlier case document,
 * from the selected database, and closes with Ok or Cancel. The constructor stores the document
 * and calls Refresh. OnRefresh branches on the document's RunningMode. In EditTemplate mode a
 * worker task queries the preset lists and the other presets of the template's list, then posts
 * the results to the UI thread. In any other mode it posts the fixed categories and selects
 * "Previous". In ViewTemplate mode, the SelectedCategory change callback then queries the database
 * and replaces Sources.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using RenveBex.Controls.AbstractLayer;
using RenveBex.Model;
using RenveBex.Resources;
using CustomElements.Commands;
using TextEditorPlus;
using Veldenia.Models;

namespace RenveBex.Controls
{
    public partial class DuplicateDialogControl : AbstractDialogControl
    {
        /// <summary>
        /// Filled by OnRefresh, either with preset list names or with DocumentCategories. It
        /// defaults to null.
        /// </summary>
        public static readonly DependencyProperty CategoriesProperty =
            DependencyProperty.Register("Categories", typeof(IEnumerable<string>), typeof(DuplicateDialogControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedCategoryProperty =
                DependencyProperty.Register("SelectedCategory", typeof(string), typeof(DuplicateDialogControl),
                    new PropertyMetadata((d, e) =>
                    {
                        var dialog = d as DuplicateDialogControl;

                        // A non-string value becomes null. Only an exact "Preset" takes the first
                        // branch, so null, "Previous" and any other name all load case documents.
                        var category = e.NewValue as string;
                        
                        // Only document mode loads sources here. In template mode OnRefresh
                        // fills Sources itself, so its category change returns at this point.
                        if(dialog.document.RunningMode!=RunningModeType.ViewTemplate) return;

                        try
                        {
                            // Each category change opens its own connection, and the using block
                            // disposes it when the query is done.
                            using (var snDao = UniversalCPR.Open(Common.SelectedDbDescription.ServerName,
                                Common.SelectedDbDescription.DatabaseName))
                            {
                                if (category== "Preset")
                                {

                                    // Presets are kept only when their preset list's type equals
                                    // the document's PresetListType.
                                    var presets = (from preset in snDao.TxEditorPresets
                                            join presetList in snDao.PresetLists on preset.PresetListID equals
                                                presetList.PresetListID
                                            where presetList.PresetListType ==
                                                  dialog.document.DocumentProperties.PresetListType
                                            select preset)
                                        .ToList();

                                    // Convert.ToInt32 throws OverflowException for an ID outside
                                    // the int range. The catch below takes it, and Sources keeps
                                    // its earlier value.
                                    dialog.Sources = presets.Select(item => new DocumentOrTemplatePresenter
                                        {Id = Convert.ToInt32(item.TxPresetID), Name = item.TxPresetName}).ToList();
                                }
                                else
                                {
                                    // Case documents must match both the document's CaseId and its
                                    // PresetListType.
                                    var docs = snDao.TxCaseDocuments
                                        .Where(item => item.CaseID == dialog.document.DocumentProperties.CaseId &&
                                                       item.PresetListType ==
                                                       dialog.document.DocumentProperties.PresetListType)
                                        .ToList();
                                    dialog.Sources = docs.Select(item => new DocumentOrTemplatePresenter
                                        {Id = Convert.ToInt32(item.TxDocID), Name = item.TxDocName}).ToList();
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure is reported here and not rethrown, so a failed load
                            // leaves Sources unchanged.
                            CommonData.ErrorMessage(ex, 5);
                        }

                    }));

        public static readonly DependencyProperty SourcesProperty =
            DependencyProperty.Register("Sources", typeof(IEnumerable<DocumentOrTemplatePresenter>),
                typeof(DuplicateDialogControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedSourceProperty =
            DependencyProperty.Register("SelectedSource", typeof(DocumentOrTemplatePresenter),
                typeof(DuplicateDialogControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Read by OnRefresh and by the static SelectedCategory callback through the dialog
        /// instance.
        /// </summary>
        private TxDocument document;

        public DuplicateDialogControl(TxDocument document, ModelCommand closeDialogCommand, bool closeAfter) : base(
            closeDialogCommand, closeAfter)
        {
            InitializeComponent();
            // Assigned before Refresh(null) runs, because OnRefresh and the category callback both
            // read document.
            this.document = document;
            // In template mode the category is fixed to the template's own preset list.
            IsCategoryListEnabled = this.document.RunningMode != RunningModeType.EditTemplate;
            // Relabels the base dialog's commands so that save acts as Ok and discard acts as
            // Cancel.
            SaveCommand.Name = "Ok";
            DiscardCommand.Name = "Cancel";
            Refresh(null);
        }

        /// <summary>
        /// A plain auto-property with no change notification. Only the constructor sets it.
        /// </summary>
        public bool IsCategoryListEnabled
        {
            get;
            private set;
        }

        /// <summary>
        /// Of these two names, only "Preset" matches the callback's check. "Previous" falls to its
        /// case-document branch.
        /// </summary>
        public IEnumerable<string> DocumentCategories
        {
            get;
            private set;
        } = new List<string>() {"Preset", "Previous"};

        /// <summary>
        /// The search argument is not used. The work runs in a task created cold and started below.
        /// A failure caught inside the task is copied into exception and returned, and the method
        /// returns null on success.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            Task task;
            if (document.RunningMode == RunningModeType.EditTemplate)
            {
                task = new Task(() =>
                {
                    try
                    {
                        using (var snDao = UniversalCPR.Open(Common.SelectedDbDescription.ServerName,
                            Common.SelectedDbDescription.DatabaseName))
                        {
                            // Takes every preset list whose PresetListRefDBName is
                            // "TxEditorPresets". This is the full set shown as categories.
                            var presetLists =
                                snDao.PresetLists.Where(item => item.PresetListRefDBName == "TxEditorPresets")
                                    .ToList();
                            // Uses raw SQL with positional parameters. It selects the presets of
                            // the template's PresetListId but leaves out the template's own
                            // preset. The aliases Id and Name match the presenter's properties by
                            // name.
                            var sources = snDao.Database.SqlQuery<DocumentOrTemplatePresenter>(
                                    "Select Cast(TxPresetID as int) as Id, TxPresetName as Name From TxEditorPresets Where PresetListID=@p0 And TxPresetID <> @p1",
                                    document.TemplateProperties.PresetListId, document.TemplateProperties.TxPresetId)
                                .ToList();

                            // The queries ran on a worker thread, but dependency properties must
                            // be set on the UI thread. BeginInvoke only queues this action, so an
                            // exception thrown inside it is not caught by the surrounding try.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Categories = presetLists.Select(item => item.PresetListName).ToList();
                                // This is null when no preset list matches the template's
                                // PresetListId. The changed-callback does nothing outside
                                // document mode.
                                SelectedCategory = presetLists
                                    .FirstOrDefault(item =>
                                        item.PresetListID == document.TemplateProperties.PresetListId)
                                    ?.PresetListName;
                                Sources = sources;
                                // If the query returned no rows, SelectedSource becomes null.
                                SelectedSource = Sources.FirstOrDefault();
                            }));
                        }
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                });
            }
            else
            {
                // This task only queues UI work. Nothing in it touches the database.
                task = new Task(() =>
                {
                    try
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Categories = DocumentCategories;
                            // Outside template mode this assignment fires the changed-callback.
                            // In document mode that callback loads the case's previous
                            // documents. In any other mode Sources stays null.
                            SelectedCategory = "Previous";
                        }));
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                });
            }

            // Start schedules the task on the default scheduler. The await resumes after its body
            // returns, which may be before the queued dispatcher actions have run.
            task.Start();
            await task;
            return exception;
        }

        /// <summary>
        /// currentState is not used. It sets DialogResult to true and executes the close command if
        /// one was given.
        /// </summary>
        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            DialogResult = true;
            CloseDialogCommand?.Execute(this);
        }

        /// <summary>
        /// Sets DialogResult to false, so the caller can tell Cancel apart from Ok. It then runs
        /// the same close command as OnSave.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            DialogResult = false;
            CloseDialogCommand?.Execute(this);
        }

        #region properties

        /// <summary>
        /// CLR wrapper over CategoriesProperty, so bindings and code share one stored value.
        /// </summary>
        public IEnumerable<string> Categories
        {
            get { return (IEnumerable<string>) GetValue(CategoriesProperty); }
            set { SetValue(CategoriesProperty, value); }
        }

        /// <summary>
        /// WPF runs the changed callback only when the value actually changes. For example, setting
        /// "Previous" while it is already selected does not reload Sources.
        /// </summary>
        public string SelectedCategory
        {
            get { return (string) GetValue(SelectedCategoryProperty); }
            set { SetValue(SelectedCategoryProperty, value); }
        }

        public IEnumerable<DocumentOrTemplatePresenter> Sources
        {
            get { return (IEnumerable<DocumentOrTemplatePresenter>) GetValue(SourcesProperty); }
            set { SetValue(SourcesProperty, value); }
        }

        /// <summary>
        /// Set to the first source in EditTemplate mode. Otherwise it is left to the user's choice.
        /// </summary>
        public DocumentOrTemplatePresenter SelectedSource
        {
            get { return (DocumentOrTemplatePresenter) GetValue(SelectedSourceProperty); }
            set { SetValue(SelectedSourceProperty, value); }
        }

        #endregion
    }
}
