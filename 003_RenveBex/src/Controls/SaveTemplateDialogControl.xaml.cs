/*
 * Collects the name, description and related details for saving a TxDocument, either as a template
 * or as a case document depending on the document's RunningMode. The constructor picks the title
 * and the data template, builds two database-backed name-uniqueness validators, and then calls the
 * base Refresh. OnRefresh copies values from the document's properties and loads categories or
 * staff on a background task, which hands its results to the UI thread through the Dispatcher.
 * OnSave trims the name, decides whether the item counts as renamed, checks the name format for
 * new or renamed items, writes the values back into the document and closes with DialogResult
 * true. OnDiscard closes with false and leaves the document unchanged.
 */
using RenveBex.Controls.AbstractLayer;
using RenveBex.Model;
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TextEditorPlus;
using Veldenia.Models;

namespace RenveBex.Controls
{
    public partial class SaveTemplateDialogControl : AbstractDialogControl
    {

        /// <summary>
        /// The constructor sets this to either the "SaveTemplateTemplate" or the
        /// "SaveDocumentTemplate" resource.
        /// </summary>
        public static readonly DependencyProperty CurrentTemplateProperty =
           DependencyProperty.Register(nameof(CurrentTemplate), typeof(DataTemplate), typeof(SaveTemplateDialogControl));

        public static readonly DependencyProperty CreatedDateProperty =
           DependencyProperty.Register(nameof(CreatedDate), typeof(DateTime), typeof(SaveTemplateDialogControl));

        public static readonly DependencyProperty VisitNumberProperty =
           DependencyProperty.Register(nameof(VisitNumber), typeof(string), typeof(SaveTemplateDialogControl));

        public static readonly DependencyProperty ShowVisitNumberProperty =
           DependencyProperty.Register(nameof(ShowVisitNumber), typeof(bool), typeof(SaveTemplateDialogControl));

        public static readonly DependencyProperty TemplateOrDocumentNameProperty =
           DependencyProperty.Register(nameof(TemplateOrDocumentName), typeof(string), typeof(SaveTemplateDialogControl));

        public static readonly DependencyProperty CategoriesProperty =
           DependencyProperty.Register(nameof(Categories), typeof(IEnumerable<PresetList>), typeof(SaveTemplateDialogControl));

        public static readonly DependencyProperty SelectedCategoryProperty =
           DependencyProperty.Register(nameof(SelectedCategory), typeof(PresetList), typeof(SaveTemplateDialogControl));

        /// <summary>
        /// OnRefresh fills this list, which always starts with a blank entry that has no StaffId.
        /// </summary>
        public static readonly DependencyProperty StaffsProperty =
           DependencyProperty.Register(nameof(Staffs), typeof(IEnumerable<StaffInfo>), typeof(SaveTemplateDialogControl));

        public static readonly DependencyProperty SelectedStaffProperty =
           DependencyProperty.Register(nameof(SelectedStaff), typeof(StaffInfo), typeof(SaveTemplateDialogControl), new PropertyMetadata((d, e) =>
           {

           }));

        public static readonly DependencyProperty DescriptionProperty =
           DependencyProperty.Register(nameof(Description), typeof(string), typeof(SaveTemplateDialogControl));


        /// <summary>
        /// Read by every step, but only OnSave writes to its properties.
        /// </summary>
        private readonly TxDocument document;

        /// <summary>
        /// Returns null when the trimmed name is free, and an error message when the name is taken
        /// or the lookup fails. The lambda does not use its second argument.
        /// </summary>
        public Func<string, object, string> TemplateNameUniqueValidate { get; private set; }

        public Func<string, object, string> DocumentNameUniqueValidate { get; private set; }

        public SaveTemplateDialogControl(TxDocument document, ModelCommand closeDialogCommand, bool closeAfter)
          : base(closeDialogCommand, closeAfter)
        {
            InitializeComponent();
            var temp = Effect;
            this.document = document;
            // For example, in EditTemplate mode the title gets " Template" appended; in any other
            // mode it gets " Document".
            this.Title += " " + (this.document.RunningMode == RunningModeType.EditTemplate ? "Template" : "Document");
            this.CurrentTemplate = (this.document.RunningMode == TextEditorPlus.RunningModeType.EditTemplate ? this.Resources["SaveTemplateTemplate"] : this.Resources["SaveDocumentTemplate"]) as DataTemplate;
            SaveCommand.Name = "Ok";
            DiscardCommand.Name = "Cancel";
            TemplateNameUniqueValidate = (text, validationObject) =>
            {
                try
                {
                    // Both sides are upper-cased, so "Intake" and "INTAKE" clash. The template's
                    // own row is excluded by TxPresetID, so keeping its current name is not
                    // reported as a conflict.
                    var name = text.Trim();
                    using (var context = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                    {
                        var isExistingName = context.TxEditorPresets.FirstOrDefault(item =>
                            item.TxPresetName.ToUpper() == name.ToUpper()
                            && item.TxPresetID != document.TemplateProperties.TxPresetId) != null;
                        return isExistingName ? $"The template \"{name}\" already exists." : null;
                    }
                }
                catch (Exception exc)
                {
                    // Any failure, such as a connection error, is returned as message text rather
                    // than thrown.
                    return $"Validation Error:{Environment.NewLine}{Common.CreateErrorMessage(exc)}";
                }
            };

            DocumentNameUniqueValidate = (text, validationObject) =>
            {
                try
                {
                    var name = text.Trim();
                    using (var context = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                    {
                        // Names only need to be unique among documents with the same CaseID and
                        // PresetListType. The document's own TxDocID is excluded.
                        var isExistingName = context.TxCaseDocuments.FirstOrDefault(item =>
                            item.CaseID == document.DocumentProperties.CaseId
                            && item.PresetListType == document.DocumentProperties.PresetListType
                            && item.TxDocName.ToUpper() == name.ToUpper()
                            && item.TxDocID != document.DocumentProperties.TxDocId) != null;
                        return isExistingName ? $"The document \"{name}\" already exists." : null;
                    }
                }
                catch (Exception exc)
                {
                    return $"Validation Error:{Environment.NewLine}{Common.CreateErrorMessage(exc)}";
                }
            };
            this.Refresh(null);
        }

        /// <summary>
        /// Returns the exception caught by whichever loader ran, or null if it succeeded.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // Runs on a thread-pool task and reads only the preset lists whose PresetListRefDBName
            // is "TxEditorPresets".
            void LoadTemplate()
            {
                try
                {
                    using (var context = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                    {
                        var presetLists = context.PresetLists.Where(item => item.PresetListRefDBName == "TxEditorPresets").ToList();
                        // Dependency properties must be set on the UI thread. BeginInvoke only
                        // queues this work, so the awaited task can finish before these
                        // assignments have run.
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            this.TemplateOrDocumentName = this.document.TemplateName;
                            this.Description = this.document.TemplateProperties.TxDescription;
                            this.Categories = presetLists;
                            // Matches on PresetListID converted to int. If no list has the
                            // document's PresetListId, SelectedCategory becomes null.
                            this.SelectedCategory = this.Categories?.FirstOrDefault(item => Convert.ToInt32(item.PresetListID) == this.document.TemplateProperties.PresetListId);

                        }));
                    }
                }
                catch (Exception exc)
                {
                    exception = exc;
                }
            }
            void LoadDocument()
            {
                try
                {
                    using (var context = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                    {
                        // Loads active staff (status 1) plus the staff member already on the
                        // document, even if that person is inactive. For example, a document with
                        // TxStaffId 7 still shows staff 7 after that person is deactivated.
                        var staffs = context.Staffs.Where(item => item.status == 1 || (this.document.DocumentProperties.TxStaffId > 0 && item.staff_id == this.document.DocumentProperties.TxStaffId)).ToList();

                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // This blank entry with no StaffId stands for "no staff". OnSave
                            // stores it as 0.
                            var staffList = new List<StaffInfo>() { new StaffInfo { StaffName = string.Empty } };
                            staffList.AddRange(from s in staffs.OrderBy(s => s.StaffName) select new StaffInfo { StaffId = s.staff_id, StaffName = s.StaffName });
                            this.Staffs = staffList;
                            // A TxStaffId of 0 or less selects the blank entry, which First can
                            // always find. Any other id uses FirstOrDefault, which gives null if
                            // that staff member was not loaded.
                            this.SelectedStaff = this.document.DocumentProperties.TxStaffId <= 0 ?
                                this.Staffs.First(s => !s.StaffId.HasValue)
                                : this.Staffs.FirstOrDefault(item => item.StaffId.GetValueOrDefault() == this.document.DocumentProperties.TxStaffId);

                        }));
                    }
                }
                catch (Exception exc)
                {
                    exception = exc;
                }
            }
            // A Task built with new and then started runs its delegate on the default scheduler,
            // off the UI thread.
            Task task;
            if (document.RunningMode == TextEditorPlus.RunningModeType.EditTemplate)
            {
                task = new Task(LoadTemplate);
            }
            else
            {
                // Only documents whose PresetListType is exactly "SOAP Document" show a visit
                // number.
                this.ShowVisitNumber = (this.document.DocumentProperties.PresetListType == "SOAP Document");
                if (this.ShowVisitNumber)
                {
                    // A saved document (TxDocId > 0) keeps its stored visit number. A new one asks
                    // the document for the next number for its case.
                    this.VisitNumber = this.document.DocumentProperties.TxDocId > 0 ?
                    this.document.DocumentProperties.TxVisitNo
                    : this.document.GetNextVisitNo4TxCaseDocuments(this.document.DocumentProperties.CaseId);
                }
                // These values are set right away on the calling thread; only the database lists
                // wait for the task.
                this.CreatedDate = this.document.DocumentProperties.TxDocCreated;
                this.TemplateOrDocumentName = this.document.DocumentName;
                this.Description = this.document.DocumentProperties.TxDocMemo;
                task = new Task(LoadDocument);
            }
            task.Start();
            // The exception variable is captured by the local functions and is set inside the
            // task, so it is read only after the await.
            await task;
            return exception;
        }
        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Strips leading whitespace and trailing dots and spaces. For example, "  Notes.. "
            // becomes "Notes".
            var name = this.TemplateOrDocumentName.TrimStart().TrimEnd('.', ' ');
            if (document.RunningMode == RunningModeType.EditTemplate)
            {

                // Only an existing template (TxPresetId > 0) can count as renamed: either its name
                // differs from the original with case-sensitive comparison, or its category has
                // changed. For example, "Intake" saved as "intake" counts as renamed.
                this.document.TemplateProperties.Renamed =
                    document.TemplateProperties.TxPresetId > 0
                    && (!string.Equals(document.TemplateProperties.TxPresetOriginalName, name, StringComparison.InvariantCulture)
                    || (document.TemplateProperties.PresetListId != Convert.ToInt32(SelectedCategory.PresetListID)));
                // New or renamed templates must pass CheckName. Returning here leaves the dialog
                // open without changing the document.
                if (document.TemplateProperties.TxPresetId == 0 || document.TemplateProperties.Renamed)
                {
                    if (!CheckName(name))
                        return;
                }

                document.TemplateProperties.TxPresetName = name;
                document.TemplateProperties.TxDescription = this.Description;
                // If no category is selected, PresetListId keeps its previous value.
                if (SelectedCategory != null)
                    document.TemplateProperties.PresetListId = Convert.ToInt32(SelectedCategory.PresetListID);
            }
            else
            {
                // For documents only a name change counts as a rename; there is no category to
                // compare.
                this.document.DocumentProperties.Renamed = document.DocumentProperties.TxDocId > 0 &&
                    !string.Equals(this.document.DocumentProperties.TxDocOriginalName, name, StringComparison.InvariantCulture);

                if (document.DocumentProperties.TxDocId == 0 || document.DocumentProperties.Renamed)
                {
                    if (!CheckName(name))
                        return;
                }
                this.document.DocumentProperties.TxDocName = name;
                this.document.DocumentProperties.TxDocMemo = Description;
                this.document.DocumentProperties.TxDocCreated = CreatedDate;
                this.document.DocumentProperties.TxVisitNo = VisitNumber;
                // Both the blank staff entry and a null selection are stored as 0, which OnRefresh
                // later treats as "no staff".
                this.document.DocumentProperties.TxStaffId = SelectedStaff?.StaffId ?? 0;
            }
            // Runs only after every check passed and all values were written back.
            DialogResult = true;
            CloseDialogCommand?.Execute(this);
        }
        /// <summary>
        /// Closes through the same command as OnSave but with DialogResult false, and writes
        /// nothing to the document.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            DialogResult = false;
            CloseDialogCommand?.Execute(this);
        }

        /// <summary>
        /// Shows an error and returns false if the name is too long or has characters outside the
        /// allowed set. It checks format only; uniqueness is handled by the validators.
        /// </summary>
        private bool CheckName(string name)
        {

            // For example, a 51-character name is rejected, while exactly 50 characters passes
            // this check.
            if (name.Length > 50)
            {
                Common.ShowError($"Invalid document name!{Environment.NewLine}Name must be less or equal 50 characters.");
                return false;
            }
            // The pattern is anchored and uses "+", so the whole name must be at least one
            // character from the class.
            Regex regex = new Regex(@"^[#.0-9 A-Za-z-_+=(),]+$", RegexOptions.CultureInvariant | RegexOptions.Singleline);
            // An empty name fails the match, so Last is never called on it. A name ending in "."
            // is rejected even though OnSave normally trims trailing dots.
            if (regex.Match(name).Success && name.Last() != '.') return true;

            Common.ShowError($"Invalid document name!{Environment.NewLine}Valid document name can only contain letters, spaces and the following special characters:{Environment.NewLine}- + = . , # _ ( )");
            return false;
        }

        /// <summary>
        /// Like the properties below, this is a plain wrapper over its registered dependency
        /// property.
        /// </summary>
        public DataTemplate CurrentTemplate
        {
            get => (DataTemplate)GetValue(CurrentTemplateProperty);
            set => SetValue(CurrentTemplateProperty, value);
        }

        /// <summary>
        /// In document mode this is copied from TxDocCreated on refresh and written back on save.
        /// </summary>
        public DateTime CreatedDate
        {
            get => (DateTime)GetValue(CreatedDateProperty);
            set => SetValue(CreatedDateProperty, value);
        }

        /// <summary>
        /// Kept as a string and stored as-is in TxVisitNo, even when the visit number field is
        /// hidden.
        /// </summary>
        public string VisitNumber
        {
            get => (string)GetValue(VisitNumberProperty);
            set => SetValue(VisitNumberProperty, value);
        }

        /// <summary>
        /// True only in document mode for "SOAP Document" types; template mode never sets it.
        /// </summary>
        public bool ShowVisitNumber
        {
            get => (bool)GetValue(ShowVisitNumberProperty);
            set => SetValue(ShowVisitNumberProperty, value);
        }

        /// <summary>
        /// Holds the raw text; it is trimmed only when OnSave runs.
        /// </summary>
        public string TemplateOrDocumentName
        {
            get => (string)GetValue(TemplateOrDocumentNameProperty);
            set => SetValue(TemplateOrDocumentNameProperty, value);
        }

        public IEnumerable<PresetList> Categories
        {
            get => (IEnumerable<PresetList>)GetValue(CategoriesProperty);
            set => SetValue(CategoriesProperty, value);
        }

        /// <summary>
        /// In template mode OnSave reads PresetListID from this to detect a category change for an
        /// existing template.
        /// </summary>
        public PresetList SelectedCategory
        {
            get => (PresetList)GetValue(SelectedCategoryProperty);
            set => SetValue(SelectedCategoryProperty, value);
        }

        public IEnumerable<StaffInfo> Staffs
        {
            get => (IEnumerable<StaffInfo>)GetValue(StaffsProperty);
            set => SetValue(StaffsProperty, value);
        }

        /// <summary>
        /// Its StaffId, or 0 when it has none, becomes TxStaffId on save.
        /// </summary>
        public StaffInfo SelectedStaff
        {
            get => (StaffInfo)GetValue(SelectedStaffProperty);
            set => SetValue(SelectedStaffProperty, value);
        }


        /// <summary>
        /// Shared by both modes: it maps to TxDescription for templates and TxDocMemo for
        /// documents.
        /// </summary>
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

    }
}
