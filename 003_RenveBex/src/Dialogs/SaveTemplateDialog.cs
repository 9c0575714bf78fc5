/*
 * Edits the name, description and related metadata of a TxDocument before it is saved, in one of
 * two modes chosen by the document's RunningMode. Template mode offers a category from the preset
 * lists; document mode offers a created date, an optional visit number and a staff member. The
 * constructor chooses the data template, builds two database-backed name-uniqueness validators and
 * requests a refresh. OnRefresh loads lookup data on a background task and sets the dependency
 * properties through the dispatcher. OnSave trims the name, works out whether it is a rename,
 * checks new or renamed names, then writes the values back into the document.
 */
namespace RenveBex.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;
    using RenveBex.Dialogs.AbstractLayer;
    using RenveBex.Model;
    using TextEditorPlus;
    using Veldenia.Models;

    [Obsolete("instead use SaveTemplateDialogControl")]
    public partial class SaveTemplateDialog : AbstractDialog
    {
        public static readonly DependencyProperty CurrentTemplateProperty = DependencyProperty.Register("CurrentTemplate", typeof(DataTemplate), typeof(SaveTemplateDialog), null);
        public static readonly DependencyProperty CreatedDateProperty = DependencyProperty.Register("CreatedDate", typeof(DateTime), typeof(SaveTemplateDialog), null);
        public static readonly DependencyProperty VisitNumberProperty = DependencyProperty.Register("VisitNumber", typeof(string), typeof(SaveTemplateDialog), null);

        public static readonly DependencyProperty ShowVisitNumberProperty = DependencyProperty.Register("ShowVisitNumber", typeof(bool), typeof(SaveTemplateDialog), null);

        public static readonly DependencyProperty TemplateOrDocumentNameProperty = DependencyProperty.Register("TemplateOrDocumentName", typeof(string), typeof(SaveTemplateDialog), null);
        public static readonly DependencyProperty CategoriesProperty = DependencyProperty.Register("Categories", typeof(IEnumerable<PresetList>), typeof(SaveTemplateDialog), null);
        public static readonly DependencyProperty SelectedCategoryProperty = DependencyProperty.Register("SelectedCategory", typeof(PresetList), typeof(SaveTemplateDialog), null);
        public static readonly DependencyProperty StaffsProperty = DependencyProperty.Register("Staffs", typeof(IEnumerable<StaffInfo>), typeof(SaveTemplateDialog), null);

        /// <summary>
        /// The change callback is empty, so setting SelectedStaff only stores the value and
        /// triggers nothing else.
        /// </summary>
        public static readonly DependencyProperty SelectedStaffProperty = DependencyProperty.Register
            (
                "SelectedStaff",
                typeof(StaffInfo),
                typeof(SaveTemplateDialog),
                new PropertyMetadata(
                    (d, e) => { }));

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(SaveTemplateDialog), null);
        /// <summary>
        /// Every method here reads RunningMode from this document to pick its branch, and OnSave
        /// writes the edited values into its TemplateProperties or DocumentProperties.
        /// </summary>
        private readonly TxDocument _document;

        /// <summary>
        /// Takes the entered text and a validation object, which this lambda ignores, and returns
        /// an error message, or null when the name is free.
        /// </summary>
        public Func<string, object, string> TemplateNameUniqueValidate { get; private set; }

        public Func<string, object, string> DocumentNameUniqueValidate { get; private set; }

        public SaveTemplateDialog(TxDocument document)
        {
            this.InitializeComponent();
            this._document = document;
            // Appends " Template" or " Document" to whatever title the markup set.
            this.Title = this.Title + " " + (this._document.RunningMode == RunningModeType.EditTemplate ? "Template" : "Document");
            // The resource key follows the mode. The "as" cast leaves CurrentTemplate null if the
            // resource is not a DataTemplate.
            this.CurrentTemplate = (this._document.RunningMode == RunningModeType.EditTemplate ? this.Resources["SaveTemplateTemplate"] : this.Resources["SaveDocumentTemplate"]) as DataTemplate;
            this.SaveCommand.Name = "Ok";
            this.DiscardCommand.Name = "Cancel";
            this.TemplateNameUniqueValidate = (text, validationObject) =>
                {
                    try
                    {
                        // Trimming first means " Intake " is compared as "Intake".
                        string name = text.Trim();

                        using (var dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                        {
                            // Both sides are upper-cased, so the match ignores case. The current
                            // preset's own id is excluded, so re-saving a template under its
                            // existing name is not reported as a clash.
                            var existedTemplate = dbContext.TxEditorPresets.FirstOrDefault(item => item.TxPresetName.ToUpper() == name.ToUpper() && item.TxPresetID != this._document.TemplateProperties.TxPresetId);

                            return existedTemplate != null ? string.Format("The template \"{0}\" already exists.", name) : null;
                        }
                    }
                    catch (Exception exception)
                    {
                        // A database or connection failure is returned as a message rather than
                        // thrown, so it surfaces as a validation error in the dialog.
                        return string.Format("Validation Error:{0}{1}", Environment.NewLine, Common.CreateErrorMessage(exception));
                    }
                };
            this.DocumentNameUniqueValidate = (text, validationObject) =>
                {
                    try
                    {
                        string name = text.Trim();

                        using (var dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                        {
                            // Uniqueness is scoped to the same case and preset list type. The same
                            // name may exist under another case, and the document's own record is
                            // excluded.
                            var existedDocument = dbContext.TxCaseDocuments.FirstOrDefault(item => item.CaseID == this._document.DocumentProperties.CaseId
                                && item.PresetListType == this._document.DocumentProperties.PresetListType
                                && item.TxDocName.ToUpper() == name.ToUpper()
                                && item.TxDocID != this._document.DocumentProperties.TxDocId);

                            return existedDocument != null ? string.Format("The document \"{0}\" already exists.", name) : null;
                        }
                    }
                    catch (Exception exception)
                    {
                        return string.Format("Validation Error:{0}{1}", Environment.NewLine, Common.CreateErrorMessage(exception));
                    }
                };
            this.Refresh(null);
        }

        /// <summary>
        /// Returns the exception caught on the background task, or null. The catch covers only
        /// opening the context, the query and queuing the UI work. The queued actions run later on
        /// the dispatcher, possibly after the awaited task has finished.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            // Captured by both lambdas, written on the worker thread, and read only after the
            // await.
            Exception exception = null;

            Task task;
            if (this._document.RunningMode == RunningModeType.EditTemplate)
                task = new Task(() =>
                {
                    try
                    {
                        using (var dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                        {
                            // Only preset lists whose PresetListRefDBName is "TxEditorPresets" are
                            // offered as template categories. The list is materialised before the
                            // context is disposed.
                            var presetLists = dbContext.PresetLists.Where(item => item.PresetListRefDBName == "TxEditorPresets").ToList();

                            // Dependency properties must be set on the dispatcher thread, so the
                            // results are handed over with BeginInvoke instead of being assigned
                            // from the task.
                            this.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    this.TemplateOrDocumentName = this._document.TemplateName;
                                    this.Description = this._document.TemplateProperties.TxDescription;
                                    this.Categories = presetLists;
                                    // PresetListID is converted to int to compare with the stored
                                    // id. If no list matches, SelectedCategory stays null.
                                    this.SelectedCategory = this.Categories.FirstOrDefault(item => Convert.ToInt32(item.PresetListID) == this._document.TemplateProperties.PresetListId);
                                }));
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                });
            else
                task = new Task(() =>
                {
                    try
                    {
                        using (var dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                        {
                            // Keeps active staff (status 1) plus the staff member already
                            // assigned, even if inactive. For example, with TxStaffId 7 and that
                            // staff member at status 0, both the actives and staff 7 load. With
                            // TxStaffId 0, only actives load.
                            var staffs = dbContext.Staffs.Where(item => item.status == 1 || (this._document.DocumentProperties.TxStaffId > 0 && item.staff_id == this._document.DocumentProperties.TxStaffId)).ToList();
                            
                            this.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    this.CreatedDate = this._document.DocumentProperties.TxDocCreated;
                                    // The visit number field is shown only when the preset list
                                    // type is exactly "SOAP Document".
                                    this.ShowVisitNumber = this._document.DocumentProperties.PresetListType == "SOAP Document";

                                    // A saved document (TxDocId > 0) keeps its stored visit
                                    // number. A new one asks the document for the next number
                                    // within its case.
                                    if (this.ShowVisitNumber)
                                        this.VisitNumber = this._document.DocumentProperties.TxDocId > 0 ? this._document.DocumentProperties.TxVisitNo : this._document.GetNextVisitNo4TxCaseDocuments(this._document.DocumentProperties.CaseId);

                                    this.TemplateOrDocumentName = this._document.DocumentName;
                                    this.Description = this._document.DocumentProperties.TxDocMemo;
                                    // The blank first entry has no StaffId and stands for "no
                                    // staff". The real staff follow, sorted by name.
                                    var items = new List<StaffInfo>() { new StaffInfo() { StaffName = string.Empty } };
                                    items.AddRange(staffs.OrderBy(s => s.StaffName).Select(s => new StaffInfo() { StaffId = s.staff_id, StaffName = s.StaffName }));
                                    this.Staffs = items;
                                    // A stored id of zero or less selects the blank entry.
                                    // Otherwise the matching staff is selected, or null if that id
                                    // did not load.
                                    this.SelectedStaff = this._document.DocumentProperties.TxStaffId <= 0 ? this.Staffs.First(s => !s.StaffId.HasValue) : this.Staffs.FirstOrDefault(item => item.StaffId == this._document.DocumentProperties.TxStaffId);
                                }));
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                });
            // The task is built cold with new Task, so it must be started explicitly before it is
            // awaited.
            task.Start();
            await task;

            return exception;
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Leading whitespace and trailing dots and spaces are removed. For example, " Note.. "
            // becomes "Note".
            string name = this.TemplateOrDocumentName.TrimStart(null).TrimEnd(new[] { '.', ' ' });

            if (this._document.RunningMode == RunningModeType.EditTemplate)
            {
                // Only an existing template (TxPresetId > 0) can count as renamed. That happens
                // when the name differs case-sensitively from the original, so "Intake" to
                // "intake" counts, or when the selected category differs from the stored one.
                this._document.TemplateProperties.Renamed = this._document.TemplateProperties.TxPresetId > 0
                                                                && (
                                                                        !string.Equals(this._document.TemplateProperties.TxPresetOriginalName, name, StringComparison.InvariantCulture)
                                                                        || !(this._document.TemplateProperties.PresetListId == Convert.ToInt32(this.SelectedCategory.PresetListID)));

                // Only new or renamed templates are checked. On failure the method returns before
                // anything is written and before DialogResult is set.
                if ((this._document.TemplateProperties.TxPresetId == 0 || this._document.TemplateProperties.Renamed) && !this.CheckName(name))
                    return;

                this._document.TemplateProperties.TxPresetName = name;
                this._document.TemplateProperties.TxDescription = this.Description;
                // With no category selected, the previous PresetListId is kept.
                if (this.SelectedCategory != null)
                    this._document.TemplateProperties.PresetListId = Convert.ToInt32(this.SelectedCategory.PresetListID);
            }
            else
            {
                // Unlike templates, a document counts as renamed only when its name changes. The
                // staff, date and visit number do not count.
                this._document.DocumentProperties.Renamed = this._document.DocumentProperties.TxDocId > 0
                                                                && !string.Equals(this._document.DocumentProperties.TxDocOriginalName, name, StringComparison.InvariantCulture);

                if ((this._document.DocumentProperties.TxDocId == 0 || this._document.DocumentProperties.Renamed) && !this.CheckName(name))
                    return;

                this._document.DocumentProperties.TxDocName = name;
                this._document.DocumentProperties.TxDocMemo = this.Description;
                this._document.DocumentProperties.TxDocCreated = this.CreatedDate;
                this._document.DocumentProperties.TxVisitNo = this.VisitNumber;
                // Both a null selection and the blank entry store 0, matching the "<= 0 means
                // none" rule used when loading.
                this._document.DocumentProperties.TxStaffId = this.SelectedStaff?.StaffId ?? 0;
            }

            // Reached only after all values are copied, so a true result means the document
            // properties are up to date.
            this.DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter)
        {
            this.DialogResult = false;
        }

        private bool CheckName(string name)
        {
            // The first check rejects names over 50 characters; a name of exactly 50 passes. The
            // same "document name" messages are shown in both modes.
            if (name.Length > 50)
            {
                Common.ShowError("Invalid document name!" + Environment.NewLine + "Name must be less or equal 50 characters.");

                return false;
            }

            // The pattern requires at least one character, all from the listed set of letters,
            // digits, space and punctuation.
            Regex regex = new Regex(@"^[#.0-9 A-Za-z-_+=(),]+$", RegexOptions.Singleline | RegexOptions.CultureInvariant);

            // An empty name fails the regex, so the && stops before Last() would throw on it. A
            // trailing dot is rejected separately.
            if (regex.Match(name).Success && name.Last() != '.')
                return true;

            Common.ShowError("Invalid document name!" + Environment.NewLine + "Valid document name can only contain letters, spaces and the following special characters:" + Environment.NewLine + "- + = . , # _ ( )");

            return false;
        }

        /// <summary>
        /// Each wrapper below only reads or writes its dependency property, so XAML bindings and
        /// this code share one stored value.
        /// </summary>
        public DataTemplate CurrentTemplate
        {
            get { return (DataTemplate)this.GetValue(CurrentTemplateProperty); }
            set { this.SetValue(CurrentTemplateProperty, value); }
        }

        /// <summary>
        /// Registered with no metadata, so it holds default(DateTime) until document-mode refresh
        /// copies TxDocCreated into it.
        /// </summary>
        public DateTime CreatedDate
        {
            get { return (DateTime)this.GetValue(CreatedDateProperty); }
            set { this.SetValue(CreatedDateProperty, value); }
        }

        public string VisitNumber
        {
            get { return (string)this.GetValue(VisitNumberProperty); }
            set { this.SetValue(VisitNumberProperty, value); }
        }

        /// <summary>
        /// Stays false in template mode, because only the document-mode refresh assigns it.
        /// </summary>
        public bool ShowVisitNumber
        {
            get { return (bool)this.GetValue(ShowVisitNumberProperty); }
            set { this.SetValue(ShowVisitNumberProperty, value); }
        }

        public string TemplateOrDocumentName
        {
            get { return (string)this.GetValue(TemplateOrDocumentNameProperty); }
            set { this.SetValue(TemplateOrDocumentNameProperty, value); }
        }

        public IEnumerable<PresetList> Categories
        {
            get { return (IEnumerable<PresetList>)this.GetValue(CategoriesProperty); }
            set { this.SetValue(CategoriesProperty, value); }
        }

        /// <summary>
        /// OnSave converts this selection's PresetListID to int, both for rename detection and for
        /// the stored PresetListId.
        /// </summary>
        public PresetList SelectedCategory
        {
            get { return (PresetList)this.GetValue(SelectedCategoryProperty); }
            set { this.SetValue(SelectedCategoryProperty, value); }
        }

        public IEnumerable<StaffInfo> Staffs
        {
            get { return (IEnumerable<StaffInfo>)this.GetValue(StaffsProperty); }
            set { this.SetValue(StaffsProperty, value); }
        }

        /// <summary>
        /// Its StaffId, or 0 when none, becomes TxStaffId on save.
        /// </summary>
        public StaffInfo SelectedStaff
        {
            get { return (StaffInfo)this.GetValue(SelectedStaffProperty); }
            set { this.SetValue(SelectedStaffProperty, value); }
        }

        /// <summary>
        /// Saved into TxDescription for templates and TxDocMemo for documents.
        /// </summary>
        public string Description
        {
            get { return (string)this.GetValue(DescriptionProperty); }
            set { this.SetValue(DescriptionProperty, value); }
        }
    }
}
