/*
 * Represents one editor document or template and moves it between the database, an SVN working
 * copy under Settings.SVN.RootDir, and the text control the caller passes in. The two property
 * sets, TemplateProperties and DocumentProperties, drive everything here: their ids and names
 * build the relative and full SVN paths, and RunningMode is worked out from them again on every
 * read. Open and LoadFromFileTransfer load metadata by id, check the original path out of SVN and
 * then load the .tx file. FileSaveTemplate and FileSaveDocument write the database row inside a
 * transaction, save the file, and add it to or commit it in SVN before committing. Close and the
 * private delete helpers remove local checkout folders afterwards.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using TextEditorPlus;
using FileAttributes = System.IO.FileAttributes;

namespace TextEditorPlus
{
    /// <summary>
    /// Holds both property sets at once; which one is in use is decided by RunningMode and
    /// IsTemplate, not by the type.
    /// </summary>
    [Serializable]
    public class TxDocument : IDisposable
    {
        /// <summary>
        /// Catalog names become the second folder segment of the SVN paths built below, which keeps
        /// templates and patient documents apart under the database folder.
        /// </summary>
        public const string TemplateCatalog = "PresetManager";
        public const string DocumentCatalog = "PatientManager";
        /// <summary>
        /// Category values compared by DuplicateFrom; only PresetDocumentCategory selects the
        /// template branch, and any other value is treated as a document id.
        /// </summary>
        public const string PresetDocumentCategory = "Preset";
        public const string PreviousDocumentCategory = "Previous";
        /// <summary>
        /// Setters are internal so code in this assembly can replace a whole property set;
        /// LoadTemplate, LoadDocument and Open also replace these objects, so a reference held
        /// elsewhere keeps pointing at the old instance.
        /// </summary>
        public TxEditorPreset TemplateProperties { get; internal set; }
        public TxCaseDocument DocumentProperties { get; internal set; }

        /// <summary>
        /// A document with no case id counts as a template; ConvertToPdf and DefaultPrint use this
        /// to pick which path and name to load.
        /// </summary>
        public bool IsTemplate => string.IsNullOrEmpty(DocumentProperties.CaseId);

        public string Title
        {
            get
            {
                // Template titles read like "Forms -  Intake - Universal Text Editor" for category
                // Forms and preset Intake; with no matching category the prefix shrinks to a
                // single leading space.
                if (RunningMode == RunningModeType.EditTemplate)
                {
                    var category =
                        Common.CategoryList.FirstOrDefault(a => a.CategoryId == TemplateProperties.PresetListId)
                            ?.CategoryName ?? string.Empty;
                    return (!string.IsNullOrEmpty(category) ? category + " - " : "") + " " +
                           TemplateProperties.TxPresetName + " - Universal Text Editor";
                }
                // A patient name lookup that yields null is shown as an empty segment.
                string patient = Common.LoadPatientName(DocumentProperties.ClientId) ?? string.Empty;
                string documentName = DocumentProperties.TxDocName;
                string presetListType = DocumentProperties.PresetListType;
                // Only the part of the case id before the first underscore is shown, so "C100_2"
                // appears as "C100".
                string caseId = DocumentProperties.CaseId.Split('_')[0];
                return patient + " - " + caseId + " - " + presetListType + " - " + documentName +
                       " - Universal Text Editor";
            }
        }


        /// <summary>
        /// Set by DuplicateFrom around its call to Open; Open reads it to decide whether to delete
        /// the local checkout of the source and reset its id so the content is saved as a new
        /// record.
        /// </summary>
        public bool OpenAsNew { get; set; }

        public string FullSvnPathTemplate
        {
            get => Settings.SVN.RootDir + "\\" + SvnPathTemplate;
        }
        /// <summary>
        /// TrimEnd strips trailing dots from the whole relative path, which here means from the end
        /// of the original name: a name "Intake." gives a folder ending in "Intake".
        /// </summary>
        public string FullSvnPathTemplateOriginal => Settings.SVN.RootDir + "\\" + SvnPathTemplateOriginal.TrimEnd('.');
        public string FullSvnPathPatient
        {
            get => Settings.SVN.RootDir + "\\" + SvnPathPatient;
        }
        public string FullSvnPathPatientOriginal => Settings.SVN.RootDir + "\\" + SvnPathPatientOriginal.TrimEnd('.');

        /// <summary>
        /// Relative path of a template: database, catalog, list id, preset id, then the current
        /// name, e.g. "Db1\PresetManager\3\17\Intake". Because it uses the current name, it differs
        /// from SvnPathTemplateOriginal after a rename.
        /// </summary>
        public string SvnPathTemplate
        {
            get => Settings.DBName + "\\" + TemplateCatalog + "\\" + TemplateProperties.PresetListId + "\\" +
                   string.Format("{0}\\{1}",
                       TemplateProperties.TxPresetId, TemplateProperties.TxPresetName);
        }

        /// <summary>
        /// Same layout, but with the name the template had when it was loaded or last saved;
        /// checkouts and the remove-on-server step of a rename use this path.
        /// </summary>
        public string SvnPathTemplateOriginal
        {
            get => Settings.DBName + "\\" + TemplateCatalog + "\\" + TemplateProperties.PresetListId + "\\" +
                   string.Format("{0}\\{1}",
                       TemplateProperties.TxPresetId, TemplateProperties.TxPresetOriginalName);
        }
        /// <summary>
        /// The patient document path adds client, case and preset list type levels, e.g.
        /// "Db1\PatientManager\42\C100\Previous\9\Visit" for client 42, case C100, document 9 named
        /// Visit.
        /// </summary>
        public string SvnPathPatient
        {
            get => Settings.DBName + "\\" + DocumentCatalog + "\\" + DocumentProperties.ClientId + "\\" +
                   DocumentProperties.CaseId + "\\" +
                   DocumentProperties.PresetListType + "\\" +
                   string.Format("{0}\\{1}", DocumentProperties.TxDocId,
                       DocumentProperties.TxDocName);
        }

        /// <summary>
        /// Built from TxDocOriginalName, which LoadDocument and FileSaveDocument set to the name
        /// the document is stored under.
        /// </summary>
        public string SvnPathPatientOriginal
        {
            get => Settings.DBName + "\\" + DocumentCatalog + "\\" + DocumentProperties.ClientId + "\\" +
                   DocumentProperties.CaseId + "\\" +
                   DocumentProperties.PresetListType + "\\" +
                   string.Format("{0}\\{1}", DocumentProperties.TxDocId,
                       DocumentProperties.TxDocOriginalName);
        }

        /// <summary>
        /// Worked out again on each read, so the mode changes as soon as ids or names are reset.
        /// Document mode wins: a client id above zero together with a non-empty case id gives
        /// ViewTemplate. Otherwise a template is being edited if its list id or preset id is
        /// positive, or if it has a name other than "New Template"; &amp;&amp; binds tighter than
        /// || in that test. Anything else is Standalone.
        /// </summary>
        public RunningModeType RunningMode
        {
            get
            {
                if (!string.IsNullOrEmpty(SvnPathPatient) && DocumentProperties.ClientId > 0 &&
                    !string.IsNullOrEmpty(DocumentProperties.CaseId))
                    return RunningModeType.ViewTemplate;
                if (!string.IsNullOrEmpty(SvnPathTemplate) && (TemplateProperties.PresetListId > 0 ||
                                                               TemplateProperties.TxPresetId > 0 ||
                                                               !string.IsNullOrEmpty(TemplateProperties.TxPresetName) &&
                                                               TemplateProperties.TxPresetName != "New Template"))
                    return RunningModeType.EditTemplate;
                return RunningModeType.Standalone;
            }
        }

        /// <summary>
        /// Last path segment, which is TxPresetName unless the name itself contains a backslash.
        /// </summary>
        public string TemplateName
        {
            get
            {
                if (string.IsNullOrEmpty(SvnPathTemplate)) return "";
                var idx = SvnPathTemplate.LastIndexOf('\\');
                return SvnPathTemplate.Substring(idx + 1);
            }
        }

        /// <summary>
        /// Same extraction for the patient path, normally giving TxDocName.
        /// </summary>
        public string DocumentName
        {
            get
            {
                var idx = SvnPathPatient.LastIndexOf('\\');
                return SvnPathPatient.Substring(idx + 1);
            }
        }

        /// <summary>
        /// Both property sets are created up front so the path, title and mode getters can reach
        /// their members without null checks.
        /// </summary>
        public TxDocument()
        {
            TemplateProperties = new TxEditorPreset();
            DocumentProperties = new TxCaseDocument();
        }

        /// <summary>
        /// Two objects match when they share the same non-zero document id within the same case, or
        /// else the same non-zero preset id; two objects whose ids are all zero never match.
        /// </summary>
        public bool Compare(TxDocument document)
        {
            if (DocumentProperties.TxDocId != 0 &&
                DocumentProperties.TxDocId == document.DocumentProperties.TxDocId &&
                DocumentProperties.CaseId == document.DocumentProperties.CaseId)
                return true;
            if (TemplateProperties.TxPresetId != 0 &&
                TemplateProperties.TxPresetId == document.TemplateProperties.TxPresetId)
                return true;
            return false;
        }

        /// <summary>
        /// A zero id is ignored. The row is read with a raw query whose columns are cast to int and
        /// mapped onto TxEditorPreset by name; if nothing matches, TemplateProperties stays
        /// unchanged. TxPresetOriginalName is set to the loaded name so the Original path getters
        /// point at the folder that name was stored under. Errors are shown to the user and not
        /// rethrown.
        /// </summary>
        public void LoadTemplate(int templateId)
        {
            if (templateId == 0) return;
            using (var context = Veldenia.Models.UniversalCPR.Open(Common.SelectedDbDescription.ServerName,
                Common.SelectedDbDescription.DatabaseName))
                try
                {
                    var sqlQuery = "SELECT Cast(TxPresetID as int) AS TxPresetID, TxPresetName, TxDescription, Cast(PresetListID as int) AS PresetListID " +
                                   string.Format("FROM TxEditorPresets WHERE TxPresetID={0}", templateId);
                    var foundTixTemplates = context.Database.SqlQuery<TxEditorPreset>(sqlQuery);
                    if (!foundTixTemplates.Any()) return;

                    TemplateProperties = foundTixTemplates.First();
                    TemplateProperties.TxPresetOriginalName = TemplateProperties.TxPresetName;
                }
                catch (Exception exception)
                {
                    Common.ShowError(exception.Message, "Error");
                }
        }

        public void LoadDocument(int documentId)
        {
            if (documentId == 0) return;
            using (var context = Veldenia.Models.UniversalCPR.Open(Common.SelectedDbDescription.ServerName,
                Common.SelectedDbDescription.DatabaseName))
                try
                {
                    // Looks the entity up by id; a missing row leaves DocumentProperties as it
                    // was.
                    var tixCaseDocument = context.TxCaseDocuments.FirstOrDefault(item => item.TxDocID == documentId);
                    if (tixCaseDocument == null) return;

                    // Null created date, staff id and book id in the row fall back to today, zero
                    // and zero.
                    var loadedDocument = new TxCaseDocument
                    {
                        TxDocId = Convert.ToInt32(tixCaseDocument.TxDocID),
                        CaseId = tixCaseDocument.CaseID,
                        TxDocName = tixCaseDocument.TxDocName,
                        TxDocMemo = tixCaseDocument.TxDocMemo,
                        TxDocCreated = tixCaseDocument.TxDocCreatedDate ?? DateTime.Now.Date,
                        TxStaffId = tixCaseDocument.TxStaffID ?? 0,
                        TxBookID = Convert.ToInt32(tixCaseDocument.TxBookID ?? 0),
                        PresetListType = tixCaseDocument.PresetListType,
                        TxVisitNo = tixCaseDocument.TxVisitNo,
                    };

                    // The current book id, case id, client id and created date replace the values
                    // just read, so the loaded record keeps the context it was opened in; ClientId
                    // comes only from the current properties.
                    loadedDocument.TxBookID = DocumentProperties.TxBookID;
                    loadedDocument.CaseId = DocumentProperties.CaseId;
                    loadedDocument.ClientId = DocumentProperties.ClientId;
                    // Recording the stored name here lets FullSvnPathPatientOriginal find the
                    // checkout even if TxDocName is edited later.
                    loadedDocument.TxDocOriginalName = loadedDocument.TxDocName;
                    loadedDocument.TxDocCreated = DocumentProperties.TxDocCreated;
                    DocumentProperties = loadedDocument;
                }
                catch (Exception exception)
                {
                    Common.ShowError(exception.Message, "Error");
                }
        }

        /// <summary>
        /// Loads an existing template or document into the control as content for a new record. The
        /// ids are set so Open takes the wanted branch, OpenAsNew is raised for that call, and
        /// afterwards the source id and visit number are cleared so the next save inserts a new
        /// row. On success the control is marked dirty so the copy counts as unsaved.
        /// </summary>
        public void DuplicateFrom(SolnoVel.ITextControlManager textControlManager, string category,
            int documentOrTemplateId)
        {
            bool doOpen;
            string error;
            // In ViewTemplate mode the copy becomes a patient document; a Preset category means
            // the source is a template, and any other category means an existing document.
            if (RunningMode == RunningModeType.ViewTemplate)
            {
                if (category == PresetDocumentCategory)
                {
                    DocumentProperties.TxDocId = 0;
                    TemplateProperties.TxPresetId = documentOrTemplateId;
                }
                else
                {
                    TemplateProperties.TxPresetId = 0;
                    DocumentProperties.TxDocId = documentOrTemplateId;
                }

                OpenAsNew = true;
                doOpen = Open(textControlManager, out error);
                OpenAsNew = false;
                // Cleared only after Open, which still needed the source id to load and check out
                // the file.
                DocumentProperties.TxDocId = 0;
                DocumentProperties.TxVisitNo = string.Empty;
            }
            else
            {
                // Outside ViewTemplate the source is always a template, and the copy becomes a new
                // template once TxPresetId is zero.
                TemplateProperties.TxPresetId = documentOrTemplateId;
                OpenAsNew = true;
                doOpen = Open(textControlManager, out error);
                TemplateProperties.TxPresetId = 0;
                DocumentProperties.TxVisitNo = string.Empty;
            }

            // Any SVN or file error text is appended after a line break; an empty error gives only
            // the short message.
            if (!doOpen)
                Common.ShowError("Unable to retrieve document" +
                                 (string.IsNullOrEmpty(error) ? "" : ":" + Environment.NewLine + error),
                    "UO Text Editor");
            else
                textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
        }

        /// <summary>
        /// Falls back to the file already open in the control when neither id is set. A positive
        /// preset id is handled before a document id, so with both set the template is opened. Each
        /// branch reloads metadata, builds "&lt;original folder&gt;\&lt;name&gt;.tx" and checks the
        /// original path out of SVN; getFromSvn can skip the checkout only for documents. Returns
        /// false with the error text on failure, and true with an empty string otherwise.
        /// </summary>
        public bool Open(SolnoVel.ITextControlManager textControlManager, out string error, bool getFromSvn = true)
        {
            var filename = textControlManager.InnerTextControlStandart.HandlingController.FileHandler.DocumentFileName;

            if (TemplateProperties.TxPresetId > 0)
            {
                LoadTemplate(TemplateProperties.TxPresetId);
                // Built after LoadTemplate so the name and the original folder come from the
                // database row when one is found.
                filename = FullSvnPathTemplateOriginal + "\\" + TemplateProperties.TxPresetName + ".tx";
                if (!Settings.SVN.CheckoutFile(SvnPathTemplateOriginal))
                {
                    error = Settings.SVN.LastError;
                    return false;
                }
            }
            else if (DocumentProperties.TxDocId > 0)
            {
                LoadDocument(DocumentProperties.TxDocId);
                filename = FullSvnPathPatientOriginal + "\\" + DocumentProperties.TxDocName + ".tx";
                if (getFromSvn && !Settings.SVN.CheckoutFile(SvnPathPatientOriginal))
                {
                    error = Settings.SVN.LastError;
                    return false;
                }
            }

            // When the expected file is missing, the first .tx file in the same folder is used
            // instead, which covers a file whose name differs from the current name; only if no
            // such file exists is an error returned, with SVN's last error attached.
            if (!string.IsNullOrEmpty(filename) && !File.Exists(filename))
            {
                var dir = Path.GetDirectoryName(filename);
                if (Directory.Exists(dir))
                {
                    var docFile = Directory.GetFiles(dir, "*.tx").FirstOrDefault();
                    if (docFile != null) filename = docFile;
                }

                if (!File.Exists(filename))
                {
                    error = "File " + filename + " not exists." +
                            (!string.IsNullOrEmpty(Settings.SVN.LastError)
                                ? Environment.NewLine + "Error: " + Settings.SVN.LastError
                                : "");
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(filename))
            {
                // Errors from the companion custom file are shown but do not stop the open.
                textControlManager.InnerTextControlStandart.HandlingController.FileHandler.Open(filename, false);
                var loadingError = textControlManager.LoadCustomFile();
                if (loadingError != null) Common.ShowError(Common.CreateErrorMessage(loadingError), "Error loading document");
                // For patient documents the client and case are passed in before merge fields are
                // bound.
                if (RunningMode == RunningModeType.ViewTemplate)
                {
                    textControlManager.SetClientInfo(DocumentProperties.ClientId, DocumentProperties.CaseId);
                    textControlManager.BindMergeFields(false, false);
                }
            }

            // After a ViewTemplate open, the local checkout of any template used as the source is
            // removed and the template properties are reset, so the object afterwards describes
            // only the document. The control is marked dirty when no document id is left, so a
            // document created from a template has to be saved.
            if (RunningMode == RunningModeType.ViewTemplate)
            {
                try
                {
                    DeleteTemplate();
                }
                catch (Exception ex)
                {
                    Common.ShowError(ex.Message);
                }

                // When opening as new, the copied document's own checkout is deleted and its id
                // zeroed; OpenAsNew is cleared first so it applies to one open only.
                if (OpenAsNew && DocumentProperties.TxDocId > 0)
                {
                    OpenAsNew = false;
                    DeleteDocument();
                    DocumentProperties.TxDocId = 0;
                }

                // A document without an id gets its name blanked so it carries no name over from
                // the source.
                if (DocumentProperties.TxDocId <= 0) DocumentProperties.TxDocName = string.Empty;
                TemplateProperties = new TxEditorPreset();
                textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty =
                    DocumentProperties.TxDocId == 0;
            }
            else
            {
                // Template mode mirrors this: opening as new deletes the template checkout, zeroes
                // the id and blanks the name, and the control always starts clean.
                if (OpenAsNew && TemplateProperties.TxPresetId > 0)
                {
                    OpenAsNew = false;
                    DeleteTemplate();
                    TemplateProperties.TxPresetId = 0;
                }

                if (TemplateProperties.TxPresetId <= 0) TemplateProperties.TxPresetName = string.Empty;
                textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = false;
            }

            error = string.Empty;
            return true;
        }


        /// <summary>
        /// Checks out the current template or document without touching a text control, which is
        /// what ConvertToPdf and DefaultPrint need. Returns SVN's last error when a checkout fails,
        /// and null on success or when neither id is set.
        /// </summary>
        public string LoadFromFileTransfer()
        {
            if (TemplateProperties.TxPresetId > 0)
            {
                LoadTemplate(TemplateProperties.TxPresetId);
                if (!Settings.SVN.CheckoutFile(SvnPathTemplateOriginal))
                    return Settings.SVN.LastError;
            }
            else if (DocumentProperties.TxDocId > 0)
            {
                LoadDocument(DocumentProperties.TxDocId);
                if (!Settings.SVN.CheckoutFile(SvnPathPatientOriginal))
                    return Settings.SVN.LastError;
            }

            return null;
        }


        /// <summary>
        /// Removes the local working folder when SVN is enabled. For a template it deletes the
        /// preset id folder, the parent of the name folder; for a document it strips DocumentName
        /// from the full path, e.g. "...\Previous\9\Visit" becomes "...\Previous\9\", and deletes
        /// that. Attributes are reset first because Directory.Delete fails on read-only files.
        /// Every exception is swallowed, so closing never reports errors.
        /// </summary>
        public void Close()
        {
            if (!Settings.SvnEnabled) return;

            try
            {
                var dir = "";
                if (Directory.Exists(FullSvnPathTemplate) && !string.IsNullOrEmpty(TemplateName))
                    dir = FullSvnPathTemplate.Substring(0, FullSvnPathTemplate.LastIndexOf("\\"));
                else if (Directory.Exists(FullSvnPathPatient) && !string.IsNullOrEmpty(DocumentName))
                    dir = FullSvnPathPatient.Replace(DocumentName, "");

                if (string.IsNullOrEmpty(dir)) return;
                Common.SetFileAttributes(dir, FileAttributes.Normal);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Does nothing; local folders are removed only by Close.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Deletes the parent of the document's name folder, i.e. the document id folder, with all
        /// its contents; a non-positive id does nothing. Exceptions propagate to Open.
        /// </summary>
        private void DeleteDocument()
        {
            if (DocumentProperties.TxDocId <= 0) return;
            var path = FullSvnPathPatient.Substring(0, FullSvnPathPatient.LastIndexOf("\\"));
            Common.SetFileAttributes(path, FileAttributes.Normal);
            Directory.Delete(path, true);
        }

        /// <summary>
        /// Same for templates, removing the preset id folder. Open catches its errors on the
        /// ViewTemplate path but not on the template-mode path.
        /// </summary>
        private void DeleteTemplate()
        {
            if (TemplateProperties.TxPresetId <= 0) return;
            var path = FullSvnPathTemplate.Substring(0, FullSvnPathTemplate.LastIndexOf("\\"));
            Common.SetFileAttributes(path, FileAttributes.Normal);
            Directory.Delete(path, true);
        }

        /// <summary>
        /// Returns the next visit number for a case as a string. Both queries take the largest
        /// visit number that ISNUMERIC accepts, or 0 when there is none; the result is the larger
        /// of the two plus one. For example, SOAP notes up to 4 and documents up to 6 give "7", and
        /// a case with neither gives "1". A null case id is sent as an empty string, and any
        /// database error returns an empty string.
        /// </summary>
        public string GetNextVisitNo4TxCaseDocuments(string caseId)
        {
            using (var context = Veldenia.Models.UniversalCPR.Open(Common.SelectedDbDescription.ServerName,
                       Common.SelectedDbDescription.DatabaseName))
            {
                try
                {
                    var sqlQuerySoap = @"SELECT isnull(max(cast(Tcd.VisitNo as int)),0)
                             FROM SOAPNotes Tcd
                             WHERE Tcd.CaseID = @caseId and ISNUMERIC(Tcd.VisitNo)=1";

                    var sqlQueryOthers = @"SELECT isnull(max(cast(Tcd.TxVisitNo as int)),0)
                             FROM TxCaseDocuments Tcd
                             WHERE Tcd.CaseID = @caseId and ISNUMERIC(Tcd.TxVisitNo)=1";

                    var visitSoap =
                        context.Database.SqlQuery<int>(sqlQuerySoap,
                            new System.Data.SqlClient.SqlParameter("@caseId", (object)caseId ?? string.Empty)).FirstOrDefault();
                    var visitOthers =
                        context.Database.SqlQuery<int>(sqlQueryOthers,
                            new System.Data.SqlClient.SqlParameter("@caseId", (object)caseId ?? string.Empty)).FirstOrDefault();
                    return $"{Math.Max(visitSoap, visitOthers) + 1}";
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Saves the template row, file and SVN entry as one unit. The database transaction is
        /// committed only after the file is written and the SVN add or commit succeeds; any
        /// exception rolls it back, resets the id of a new template, shows the message and leaves
        /// the control dirty. Returns true on success.
        /// </summary>
        public bool FileSaveTemplate(SolnoVel.ITextControlManager textControlManager)
        {
            var isNew = TemplateProperties.TxPresetId == 0;
            using (var context = Veldenia.Models.UniversalCPR.Open(Common.SelectedDbDescription.ServerName,
                       Common.SelectedDbDescription.DatabaseName))
            {
                var transaction = context.Database.BeginTransaction();
                try
                {
                    // Existing templates are fetched by id, while new ones skip the lookup.
                    var template = isNew
                        ? null
                        : context.TxEditorPresets.FirstOrDefault(item =>
                            item.TxPresetID == TemplateProperties.TxPresetId);

                    // An id with no row left in the database is treated as a new template.
                    if (!isNew && template == null)
                    {
                        TemplateProperties.TxPresetId = 0;
                        isNew = true;
                    }
                    var presetName = TemplateProperties.TxPresetName;
                    // Names must be unique within a preset list, compared without case, so
                    // "intake" clashes with "Intake". The rows are pulled into memory before
                    // comparing, and the check runs only when inserting.
                    if (isNew)
                    {
                        if (context.TxEditorPresets.Where(item => item.PresetListID == TemplateProperties.PresetListId)
                            .ToList().Any(item => string.Equals(item.TxPresetName, presetName,
                                StringComparison.InvariantCultureIgnoreCase)))
                            throw new ArgumentException($"The template {presetName} already exists!{Environment.NewLine}Please save changes with a different name.");

                        template = new Veldenia.Models.TxEditorPreset
                        {
                            Status = 1,
                            TxPresetName = TemplateProperties.TxPresetName,
                            PresetListID = TemplateProperties.PresetListId,
                            TxDescription = TemplateProperties.TxDescription
                        };
                        context.TxEditorPresets.Add(template);
                    }
                    else
                    {
                        template.TxPresetName = TemplateProperties.TxPresetName;
                        template.TxDescription = TemplateProperties.TxDescription;
                        template.PresetListID = TemplateProperties.PresetListId;
                    }

                    // SaveChanges must run before the path is built, because the generated preset
                    // id is part of FullSvnPathTemplate.
                    context.SaveChanges();
                    if (isNew) TemplateProperties.TxPresetId = Convert.ToInt32(template.TxPresetID);

                    var templateSvnPath = FullSvnPathTemplate;
                    // Uses presetName captured before saving, which matches the current name
                    // folder.
                    var filename = $"{templateSvnPath}\\{presetName}.tx";
                    // A new id or name has no folder yet, so one is created on demand.
                    if (!Directory.Exists(templateSvnPath))
                        Directory.CreateDirectory(templateSvnPath);

                    textControlManager.InnerTextControlStandart.HandlingController.FileHandler.SaveAs(filename,
                        TXTextControl.StreamType.InternalUnicodeFormat);
                    textControlManager.SaveCustomFile();

                    // For a new template, a failed SVN add deletes the folder just written, so no
                    // file stays behind for the rolled-back row.
                    if (isNew)
                    {
                        if (Settings.SvnEnabled && !Settings.SVN.AddFile(SvnPathTemplate))
                        {
                            if (Directory.Exists(templateSvnPath))
                            {
                                Common.SetFileAttributes(templateSvnPath, FileAttributes.Normal);
                                Directory.Delete(templateSvnPath, true);
                            }

                            throw new IOException("Failed to add file " + SvnPathTemplate +
                                                  (!string.IsNullOrEmpty(Settings.SVN.LastError)
                                                      ? ":" + Environment.NewLine + Settings.SVN.LastError
                                                      : ""));
                        }
                    }
                    else if (Settings.SvnEnabled)
                    {
                        // A renamed template is removed on the server under its original path,
                        // added under the new one, and its old local folder deleted; otherwise the
                        // existing path is just committed. Each failure throws, which rolls the
                        // row back.
                        if (TemplateProperties.Renamed)
                        {
                            if (!Settings.SVN.RemoveFile_server(SvnPathTemplateOriginal))
                                throw new IOException("Failed to remove directory from server " +
                                                      SvnPathTemplateOriginal +
                                                      (!string.IsNullOrEmpty(Settings.SVN.LastError)
                                                          ? ":" + Environment.NewLine + Settings.SVN.LastError
                                                          : ""));

                            if (!Settings.SVN.AddFile(SvnPathTemplate))
                                throw new IOException("Failed to add directory " + SvnPathTemplate +
                                                      (!string.IsNullOrEmpty(Settings.SVN.LastError)
                                                          ? ":" + Environment.NewLine + Settings.SVN.LastError
                                                          : ""));

                            if (Directory.Exists(FullSvnPathTemplateOriginal) &&
                                !Settings.SVN.DeleteFolderAndItsContent(FullSvnPathTemplateOriginal))
                                throw new IOException("Failed to delete local directory " +
                                                      FullSvnPathTemplateOriginal);
                        }
                        else if (!Settings.SVN.Commit(SvnPathTemplate))
                        {
                            throw new IOException("Failed to commit file " + SvnPathTemplate +
                                                  (!string.IsNullOrEmpty(Settings.SVN.LastError)
                                                      ? ":" + Environment.NewLine + Settings.SVN.LastError
                                                      : ""));
                        }
                    }

                    // Updating the original name only after the commit keeps the Original paths
                    // pointing at the stored name until the save has really succeeded.
                    transaction.Commit();
                    TemplateProperties.TxPresetOriginalName = presetName;
                    textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = false;
                    return true;
                }
                catch (Exception exception)
                {
                    if (isNew) TemplateProperties.TxPresetId = 0;
                    transaction.Rollback();
                    Common.ShowError(exception.Message);
                    textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
                    return false;
                }
            }
        }

        /// <summary>
        /// Works like FileSaveTemplate for patient documents, with the row stored in
        /// TxCaseDocuments and the file under the patient path.
        /// </summary>
        public bool FileSaveDocument(SolnoVel.ITextControlManager textControlManager)
        {
            var isNew = DocumentProperties.TxDocId == 0;
            using (var context = Veldenia.Models.UniversalCPR.Open(Common.SelectedDbDescription.ServerName,
                       Common.SelectedDbDescription.DatabaseName))
            {
                var transaction = context.Database.BeginTransaction();
                try
                {
                    var document = isNew
                        ? null
                        : context.TxCaseDocuments.FirstOrDefault(item =>
                            item.TxDocID == DocumentProperties.TxDocId);
                    // A row that no longer exists turns the save into an insert, as for templates.
                    if (!isNew && document == null)
                    {
                        DocumentProperties.TxDocId = 0;
                        isNew = true;
                    }

                    var docName = DocumentProperties.TxDocName;
                    // Names must be unique per case and preset list type, compared without case.
                    if (document == null)
                    {
                        if (context.TxCaseDocuments.Where(item =>
                                    item.CaseID == DocumentProperties.CaseId &&
                                    item.PresetListType == DocumentProperties.PresetListType)
                                .ToList().Any(item => string.Equals(item.TxDocName, docName,
                                    StringComparison.InvariantCultureIgnoreCase)))
                            throw new ArgumentException($"The document {docName} already exists!{Environment.NewLine}Please save changes with a different name.");

                        // New rows start with status 0 and record the current user and machine;
                        // updates refresh those two fields as well.
                        document = new Veldenia.Models.TxCaseDocument
                        {
                            TxStatus = 0,
                            TxDocName = docName,
                            TxDocMemo = DocumentProperties.TxDocMemo,
                            CaseID = DocumentProperties.CaseId,
                            PresetListType = DocumentProperties.PresetListType,
                            TxStaffID = DocumentProperties.TxStaffId,
                            TxDocCreatedDate = DocumentProperties.TxDocCreated,
                            TxVisitNo = DocumentProperties.TxVisitNo,
                            TxBookID = DocumentProperties.TxBookID,
                            UserName = Settings.UserName,
                            ComputerName = Environment.MachineName
                        };
                        context.TxCaseDocuments.Add(document);
                    }
                    else
                    {
                        document.TxDocName = docName;
                        document.TxDocMemo = DocumentProperties.TxDocMemo;
                        document.CaseID = DocumentProperties.CaseId;
                        document.PresetListType = DocumentProperties.PresetListType;
                        document.TxStaffID = DocumentProperties.TxStaffId;
                        document.TxDocCreatedDate = DocumentProperties.TxDocCreated;
                        document.TxVisitNo = DocumentProperties.TxVisitNo;
                        document.TxBookID = DocumentProperties.TxBookID;
                        document.UserName = Settings.UserName;
                        document.ComputerName = Environment.MachineName;
                    }

                    // The generated document id is needed before FullSvnPathPatient is read.
                    context.SaveChanges();
                    if (isNew) DocumentProperties.TxDocId = Convert.ToInt32(document.TxDocID);

                    var documentSvnPath = FullSvnPathPatient;
                    var filename = $"{documentSvnPath}\\{docName}.tx";
                    if (!Directory.Exists(documentSvnPath))
                        Directory.CreateDirectory(documentSvnPath);

                    textControlManager.InnerTextControlStandart.HandlingController.FileHandler.SaveAs(filename,
                        TXTextControl.StreamType.InternalUnicodeFormat);
                    textControlManager.SaveCustomFile();

                    // SVN handling matches the template save: a failed add removes the new folder,
                    // and an update either moves a renamed entry or commits it.
                    if (isNew)
                    {
                        if (Settings.SvnEnabled && !Settings.SVN.AddFile(SvnPathPatient))
                        {
                            if (Directory.Exists(documentSvnPath))
                            {
                                Common.SetFileAttributes(documentSvnPath, FileAttributes.Normal);
                                Directory.Delete(documentSvnPath, true);
                            }

                            throw new IOException("Failed to add file " + SvnPathPatient +
                                                  (!string.IsNullOrEmpty(Settings.SVN.LastError)
                                                      ? ":" + Environment.NewLine + Settings.SVN.LastError
                                                      : ""));
                        }
                    }
                    else if (Settings.SvnEnabled)
                    {
                        if (DocumentProperties.Renamed)
                        {
                            if (!Settings.SVN.RemoveFile_server(SvnPathPatientOriginal))
                                throw new IOException("Failed to remove directory from server " +
                                                      SvnPathPatientOriginal +
                                                      (!string.IsNullOrEmpty(Settings.SVN.LastError)
                                                          ? ":" + Environment.NewLine + Settings.SVN.LastError
                                                          : ""));

                            if (!Settings.SVN.AddFile(SvnPathPatient))
                                throw new IOException("Failed to add directory " + SvnPathPatient +
                                                      (!string.IsNullOrEmpty(Settings.SVN.LastError)
                                                          ? ":" + Environment.NewLine + Settings.SVN.LastError
                                                          : ""));

                            if (Directory.Exists(FullSvnPathPatientOriginal) &&
                                !Settings.SVN.DeleteFolderAndItsContent(FullSvnPathPatientOriginal))
                                throw new IOException("Failed to delete local directory " +
                                                      FullSvnPathPatientOriginal);
                        }
                        else if (!Settings.SVN.Commit(SvnPathPatient))
                        {
                            throw new IOException("Failed to commit file " + SvnPathPatient +
                                                  (!string.IsNullOrEmpty(Settings.SVN.LastError)
                                                      ? ":" + Environment.NewLine + Settings.SVN.LastError
                                                      : ""));
                        }
                    }

                    transaction.Commit();
                    textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = false;
                    // Set after the commit so later saves find the stored name through
                    // SvnPathPatientOriginal.
                    DocumentProperties.TxDocOriginalName = docName;
                    return true;
                }
                catch (Exception exception)
                {
                    transaction.Rollback();
                    Common.ShowError(exception.Message);
                    textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
                    return false;
                }
            }
        }

        /// <summary>
        /// Imports a .tx file together with its companion "&lt;name&gt;_custom.xml" from the same
        /// folder. A template without an id opens the file directly. An existing template has both
        /// files copied, overwriting, into its checked-out original folder under its current
        /// template name, and that copy is opened. A missing companion file makes File.Copy throw;
        /// every exception is returned instead of thrown, and null means success.
        /// </summary>
        public Exception ImportTemplate(SolnoVel.ITextControlManager textControlManager, string fileName)
        {
            // Cleared at the start, so a failed import leaves the document marked unchanged.
            textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = false;
            try
            {
                var dir = Path.GetDirectoryName(fileName);
                var fileNameCustom = Path.GetFileNameWithoutExtension(fileName) + "_custom.xml";
                if (TemplateProperties.TxPresetId == 0)
                {
                    textControlManager.InnerTextControlStandart.HandlingController.FileHandler.Open(fileName,
                        verifyReadPermission: false);
                    textControlManager.LoadCustomFile(Path.Combine(dir, fileNameCustom));
                }
                else
                {
                    var customFilePath = TemplateName + "_custom.xml";
                    var docFilePath = Path.Combine(FullSvnPathTemplateOriginal, TemplateName + ".tx");
                    File.Copy(Path.Combine(dir, fileNameCustom), Path.Combine(FullSvnPathTemplateOriginal, customFilePath),
                        true);
                    File.Copy(fileName, docFilePath, true);
                    textControlManager.InnerTextControlStandart.HandlingController.FileHandler.Open(docFilePath,
                        verifyReadPermission: false);
                    textControlManager.LoadCustomFile();
                }

                // Queued at Loaded priority, so the flag is set to true only after the dispatcher
                // has run the higher-priority work already queued by the open.
                textControlManager.InnerTextControlStandart.Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                    new Action(() => { textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true; }));
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }

        /// <summary>
        /// Writes the content into a new folder named after the chosen file: exporting to
        /// "C:\Out\Intake.tx" creates "C:\Out\Intake\Intake.tx" and
        /// "C:\Out\Intake\Intake_custom.xml". Returns the exception on failure and null on success.
        /// </summary>
        public Exception ExportTemplate(SolnoVel.ITextControlManager textControlManager, string fileName)
        {
            try
            {
                var name = Path.GetFileNameWithoutExtension(fileName);
                var ext = Path.GetExtension(fileName);
                var dir = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(fileName), name));
                if (!dir.Exists) dir.Create();
                textControlManager.InnerTextControl.Save(Path.Combine(dir.FullName, name + ext),
                    TXTextControl.StreamType.InternalUnicodeFormat);
                textControlManager.GenerateXmlDefinition().Save(Path.Combine(dir.FullName, name + "_custom.xml"));
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }

        /// <summary>
        /// Opens a file through the file handler with no name given, and treats an unchanged file
        /// name as nothing imported. Otherwise the imported content is saved over the previously
        /// open file, and for .tx files the companion custom file is loaded and copied next to that
        /// previous file under the current template or document name.
        /// </summary>
        public Exception ImportDocument(SolnoVel.ITextControlManager textControlManager)
        {
            textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = false;
            try
            {
                var curm = textControlManager.InnerTextControlStandart.HandlingController.FileHandler.DocumentFileName;
                textControlManager.InnerTextControlStandart.HandlingController.FileHandler.Open(verifyReadPermission: false);
                var current = textControlManager.InnerTextControlStandart.HandlingController.FileHandler.DocumentFileName;
                if (current == curm) return null;

                if (!string.IsNullOrEmpty(curm))
                    textControlManager.InnerTextControlStandart.HandlingController.FileHandler.SaveAs(curm, TXTextControl.StreamType.InternalUnicodeFormat);
                
                if (Path.GetExtension(current) == ".tx")
                {
                    var filePath = Path.Combine(Path.GetDirectoryName(current),
                        Path.GetFileNameWithoutExtension(current) + "_custom.xml");
                    if (File.Exists(filePath) )
                    {
                        var customFileLoadError = textControlManager.LoadCustomFile(filePath);
                        if (customFileLoadError != null)
                            return customFileLoadError;
                        // The copy takes the template name while a template is edited and the
                        // document name otherwise.
                        var docName = RunningMode == RunningModeType.EditTemplate ? TemplateName : DocumentName;
                        if (!string.IsNullOrEmpty(curm))
                        {
                            var currentXml = Path.Combine(Path.GetDirectoryName(curm), docName + "_custom.xml");
                            File.Copy(filePath, currentXml, true);
                        }

                        // Merge fields are bound for documents only.
                        if (RunningMode != RunningModeType.EditTemplate)
                            textControlManager.BindMergeFields(false, false);
                    }
                }

                // Marked dirty after pending dispatcher work, as in ImportTemplate.
                textControlManager.InnerTextControlStandart.Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                    new Action(() => { textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true; }));
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }

        /// <summary>
        /// Saves through the file handler's own SaveAs. If the name changed and the new file is
        /// .tx, it copies the custom file from beside the old file to beside the new one under the
        /// new name. Returns the exception or null.
        /// </summary>
        public Exception ExportDocument(SolnoVel.ITextControlManager textControlManager)
        {
            textControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = false;
            try
            {
                var curm = textControlManager.InnerTextControlStandart.HandlingController.FileHandler.DocumentFileName;
                textControlManager.InnerTextControlStandart.HandlingController.FileHandler.SaveAs();
                var current = textControlManager.InnerTextControlStandart.HandlingController.FileHandler.DocumentFileName;
                if (current == curm) return null;
                if (Path.GetExtension(current) == ".tx")
                {
                    var filePath = Path.Combine(Path.GetDirectoryName(curm),
                        Path.GetFileNameWithoutExtension(curm) + "_custom.xml");
                    if (File.Exists(filePath))
                    {
                        var currentXml = Path.Combine(Path.GetDirectoryName(current),
                            Path.GetFileNameWithoutExtension(current) + "_custom.xml");
                        File.Copy(filePath, currentXml, true);
                    }
                }
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }

        /// <summary>
        /// Checks the file out, then renders it with a ServerTextControl, which needs no visible
        /// window, and saves it as PDF. The default output name is the template or document name
        /// plus ".pdf", e.g. "Visit.pdf".
        /// </summary>
        public Exception ConvertToPdf(string destinationPath, string destinationFileName = null)
        {
            var error = LoadFromFileTransfer();
            if (error != null) return new Exception(error);

            try
            {
                if (string.IsNullOrEmpty(destinationFileName))
                    destinationFileName = (IsTemplate ? TemplateName : DocumentName) + ".pdf";
                var filePath = IsTemplate
                    ? Path.Combine(FullSvnPathTemplate, TemplateProperties.TxPresetName + ".tx")
                    : Path.Combine(FullSvnPathPatient, DocumentProperties.TxDocName + ".tx");
                // The using block disposes the server control after each conversion.
                using (var textControlManager = new TXTextControl.ServerTextControl())
                {
                    textControlManager.Create();
                    textControlManager.Load(filePath, TXTextControl.StreamType.InternalUnicodeFormat);
                    textControlManager.Save(Path.Combine(destinationPath, destinationFileName),
                        TXTextControl.StreamType.AdobePDF);
                }
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }

        /// <summary>
        /// Prints the stored file the same way, through a System.Drawing PrintDocument. A file name
        /// sends the output to that file instead of the printer, and StandardPrintController prints
        /// without a status dialog. Errors are returned, not thrown.
        /// </summary>
        public Exception DefaultPrint(string printFileName = null)
        {
            var error = LoadFromFileTransfer();
            if (error != null) return new Exception(error);

            try
            {
                var printer = new PrintDocument();
                if (!string.IsNullOrEmpty(printFileName))
                {
                    printer.PrinterSettings.PrintToFile = true;
                    printer.PrinterSettings.PrintFileName = printFileName;
                }

                printer.PrintController = new StandardPrintController();
                var filePath = IsTemplate
                    ? Path.Combine(FullSvnPathTemplate, TemplateProperties.TxPresetName + ".tx")
                    : Path.Combine(FullSvnPathPatient, DocumentProperties.TxDocName + ".tx");
                using (var textControlPrinter = new TXTextControl.ServerTextControl())
                {
                    textControlPrinter.Create();
                    textControlPrinter.Load(filePath, TXTextControl.StreamType.InternalUnicodeFormat);
                    textControlPrinter.Print(printer);
                }
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }
    }
}
