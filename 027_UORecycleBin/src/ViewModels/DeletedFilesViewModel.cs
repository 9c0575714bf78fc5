/*
 * Shows the server-side recycle bin for the selected database as a WPF view model: it lists
 * deleted files from the PatientManager and PresetManager roots, filters them by a search string,
 * and opens, restores or permanently deletes single entries or the whole bin. Each operation
 * builds a LanCommunicator for the selected server machine and turns a response's ChannelError or
 * Error into a thrown exception shown through CommonData.ErrorMessage. Restoring also writes a new
 * database record and renames the restored files so their path carries the new record's id.
 * Reviewed files are downloaded into a per-server, per-user temporary folder, which Dispose
 * removes when it holds no files.
 */
using CustomElements.TemplateSet;
using CustomElements.Commands;
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using UO_Recycle_Bin.Resources;
using UO_Recycle_Bin.ViewModels.AbstractLayer;
using UO_Recycle_Bin.Models;
using FileTransfer;
using Veldenia.Models;
using BaseCommunications.Commands.AbstractLayer;
using FileTransfer.AbstractLayer;
using UO_Recycle_Bin.Dialogs;
using System.Diagnostics;
using UO_Recycle_Bin.DbContext;

namespace UO_Recycle_Bin.ViewModels
{
    /// <summary>
    /// Runs every server call synchronously inside the command handlers, setting State to busy
    /// around restore, delete and empty operations and back to idle in finally blocks, so idle is
    /// restored even on early returns and errors.
    /// </summary>
    public class DeletedFilesViewModel : AbstractAssociatedContentViewModel
    {
        /// <summary>
        /// Holds the list bound to the view; OnRefresh replaces the whole collection instead of
        /// editing it, so the view sees one change per refresh.
        /// </summary>
        public static readonly DependencyProperty DeletedFilesProperty = DependencyProperty.Register("DeletedFiles",
            typeof(ObservableCollection<DeletedFileWrapperPresenter>), typeof(DeletedFilesViewModel), null);

        public static readonly DependencyProperty SelectedDeletedFileProperty = DependencyProperty.Register("SelectedDeletedFile",
            typeof(DeletedFileWrapperPresenter), typeof(DeletedFilesViewModel), null);

        /// <summary>
        /// Starts as Collapsed, so the restored message stays hidden until a restore succeeds.
        /// </summary>
        public static readonly DependencyProperty SuccessfullyRestoredMessageVisibilityProperty = DependencyProperty.Register("SuccessfullyRestoredMessageVisibility",
            typeof(Visibility), typeof(DeletedFilesViewModel), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Time in milliseconds the restored message stays visible before the delayed task tries to
        /// hide it.
        /// </summary>
        private readonly int successfullyRestoredMessageOpenDelay = 5000;
        /// <summary>
        /// Evaluated once at construction from CommonData, so a later change of server or user does
        /// not move the folder this instance downloads into and cleans up.
        /// </summary>
        private readonly string _textEditorSourcesDirectory = System.IO.Path.Combine(CommonData.RecycleBinTemporaryDirectory, CommonData.SelectedDbDescription.ServerMachineName, CommonData.User.UserName);
        /// <summary>
        /// Counts how many times the restored message has been shown; the hide task compares
        /// against it so only the latest showing can close the message.
        /// </summary>
        private uint _restoredMessageViewCounter = 0;


        protected override StandardTemplateSet TemplateSet
        {
            // Builds a new StandardTemplateSet on each access; the constructor reads its
            // ViewTemplate once.
            get { return new StandardTemplateSet(null, "DeletedFilesViewTemplate", null, null, "DeletedFilesView.xaml", Resources.ResourceHelper.GetViewModelTemplate); }
        }

        public ObservableCollection<DeletedFileWrapperPresenter> DeletedFiles
        {
            get { return (ObservableCollection<DeletedFileWrapperPresenter>)GetValue(DeletedFilesProperty); }
            set { SetValue(DeletedFilesProperty, value); }
        }

        public DeletedFileWrapperPresenter SelectedDeletedFile
        {
            get { return (DeletedFileWrapperPresenter)GetValue(SelectedDeletedFileProperty); }
            set { SetValue(SelectedDeletedFileProperty, value); }
        }

        public Visibility SuccessfullyRestoredMessageVisibility
        {
            get { return (Visibility)GetValue(SuccessfullyRestoredMessageVisibilityProperty); }
            set { SetValue(SuccessfullyRestoredMessageVisibilityProperty, value); }
        }

        public IconModelCommand RefreshCommand { get; } = new IconModelCommand() { Name = "Refresh", Icon = new BitmapImage(new Uri("/UO Recycle Bin;component/Resources/Images/refresh-dark-blue.png", UriKind.Relative)) };
        public NamedModelCommand EmptyRecycleBinCommand { get; } = new NamedModelCommand() { Name = "Empty Recycle Bin" };
        public IconModelCommand RestoreCommand { get; } = new IconModelCommand() { Name = "Restore", Icon = new BitmapImage(new Uri("/UO Recycle Bin;component/Resources/Images/restore_black.png", UriKind.Relative)) };
        public ModelCommand RestoredMessageCloseCommand { get; } = new ModelCommand();


        /// <summary>
        /// Wires each command to its handler before the first refresh, then starts loading the full
        /// list with no search filter.
        /// </summary>
        public DeletedFilesViewModel(IViewModelManager viewModelManager) : base(viewModelManager)
        {
            ExternalSearchWatermarkText = "Search recycle bin";
            RefreshCommand.Executed += RefreshCommand_Executed;
            EmptyRecycleBinCommand.Executed += EmptyRecycleBinCommand_Executed;
            RestoreCommand.Executed += RestoreCommand_Executed;
            RestoredMessageCloseCommand.Executed += RestoredMessageCloseCommand_Executed;

            CurrentTemplate = TemplateSet.ViewTemplate;
            Refresh(null);
        }


        /// <summary>
        /// Example: a restore at 0 s sets the counter to 1 and a second at 3 s sets it to 2; at 5 s
        /// the first task sees 1 ≠ 2 and leaves the message open, and at 8 s the second task hides
        /// it.
        /// </summary>
        private void ViewSuccessfullyRestoredMessage()
        {
            SuccessfullyRestoredMessageVisibility = Visibility.Visible;
            _restoredMessageViewCounter++;

            // The counter value is passed as the task state when the task is created, so each task
            // keeps the value from its own showing while the field moves on.
            new Task((counterObj) =>
            {
                System.Threading.Thread.Sleep(successfullyRestoredMessageOpenDelay);

                uint counter = (uint)counterObj;

                // The visibility is a dependency property, so the comparison and the hide are
                // marshalled back to the dispatcher thread instead of running on the sleeping
                // worker thread.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (counter == _restoredMessageViewCounter)
                    {
                        SuccessfullyRestoredMessageVisibility = Visibility.Collapsed;
                    }
                }));

            }, _restoredMessageViewCounter).Start();
        }

        /// <summary>
        /// Removes the temporary review folder only when no file remains anywhere beneath it; any
        /// failure, such as the folder never having been created, is swallowed so disposal always
        /// completes.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            try
            {
                if (!(Directory.GetFiles(_textEditorSourcesDirectory, "*", System.IO.SearchOption.AllDirectories).Any()))
                {
                    Directory.Delete(_textEditorSourcesDirectory, true);
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Repeats the refresh with the current SearchObject, so the search in force is kept,
        /// unlike the refreshes after restore, delete and empty, which pass null.
        /// </summary>
        private void RefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            Refresh(SearchObject);
        }

        /// <summary>
        /// Does nothing for an empty or unloaded list; the confirm dialog is told how many entries
        /// will go.
        /// </summary>
        private void EmptyRecycleBinCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if ((DeletedFiles == null) || (DeletedFiles.Count == 0))
            {
                return;
            }

            EmptyConfirmDialog dialog = new EmptyConfirmDialog(DeletedFiles.Count);
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            State = ViewModelState.busy;

            try
            {
                LanCommunicator lanCommunicator = new LanCommunicator(CommonData.SelectedDbDescription.ServerMachineName);

                // Passing null for user and times asks DeleteForever to act on the whole
                // PatientManager root rather than one entry; if this call fails, the exception
                // skips the PresetManager call below.
                DeleteResponseCommand deleteResponse = lanCommunicator.DeleteForever(Path.Combine(CommonData.SelectedDbDescription.DatabaseName, "PatientManager"), null, null);
                if (deleteResponse.ChannelError != null)
                {
                    throw deleteResponse.ChannelError;
                }
                if (deleteResponse.Error != null)
                {
                    throw deleteResponse.Error;
                }

                deleteResponse = lanCommunicator.DeleteForever(Path.Combine(CommonData.SelectedDbDescription.DatabaseName, "PresetManager"), null, null);
                if (deleteResponse.ChannelError != null)
                {
                    throw deleteResponse.ChannelError;
                }
                if (deleteResponse.Error != null)
                {
                    throw deleteResponse.Error;
                }

                // Reloaded only after both roots were emptied; on error the old list stays on
                // screen.
                Refresh(null);
            }
            catch (Exception er)
            {
                CommonData.ErrorMessage(er, "Restore Error", 5);
            }
            finally
            {
                State = ViewModelState.idle;
            }
        }

        /// <summary>
        /// Expects the entry to restore as the command argument; anything else is ignored without a
        /// dialog.
        /// </summary>
        private void RestoreCommand_Executed(object sender, DoWorkEventArgs e)
        {
            DeletedFileWrapperPresenter unit = e.Argument as DeletedFileWrapperPresenter;
            if (unit == null)
            {
                return;
            }

            RestoreOrDeleteConfirmDialog dialog = new RestoreOrDeleteConfirmDialog(unit, RestoreOrDeleteConfirmDialog.Action.restore);
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            State = ViewModelState.busy;

            try
            {
                LanCommunicator lanCommunicator = new LanCommunicator(CommonData.SelectedDbDescription.ServerMachineName);

                // Asks the server to restore just the version deleted by this user at this
                // DeletedTime; the response lists the relative paths of the files that came back.
                FileTransfer.RestoreResponseCommand restoreResponse = lanCommunicator.Restore(unit.DocumentFileRelativePath, unit.UserName, new DateTime[] { unit.DeletedTime });
                if (restoreResponse.ChannelError != null)
                {
                    throw restoreResponse.ChannelError;
                }
                if (restoreResponse.Error != null)
                {
                    throw restoreResponse.Error;
                }

                // Returning here skips the success message and the reload, but the finally block
                // still sets State back to idle.
                if (restoreResponse.RestoredFiles.Length == 0)
                {
                    return;
                }

                // Only the first restored path is parsed to fill the new record's fields; the
                // per-type branches below reparse each path when renaming.
                string s = restoreResponse.RestoredFiles.First();
                var param = AbstractFileTransferCommunicator.GetFileNameParameters(s);

                using (UniversalCPRContext cprContext = new UniversalCPRContext())
                {
                    switch (unit.DocumentType)
                    {
                        case DocumentType.document:
                            // Documents need at least four path segments, since the code reads
                            // indexes 0 and 1, overwrites index 2 and takes the last; shorter
                            // paths restore the files but create no record and rename nothing.
                            if (param.Item4.Length >= 4)
                            {
                                TxCaseDocument txCaseDocument = new TxCaseDocument()
                                {
                                    CaseID = param.Item4[0],
                                    PresetListType = param.Item4[1],
                                    TxDocName = param.Item4.Last(),
                                    TxDocCreatedDate = DateTime.Now,
                                    TxStatus = 0,
                                    TxDocMemo = $"Restored at {DateTime.Now}",
                                    CreatedBy = CommonData.User.UserName
                                };

                                cprContext.TxCaseDocuments.Add(txCaseDocument);
                                // Saved before the loop so TxDocID can be read from the saved
                                // entity and written into every renamed path.
                                cprContext.SaveChanges();

                                foreach (string defaultRelativeFilePath in restoreResponse.RestoredFiles)
                                {
                                    param = AbstractFileTransferCommunicator.GetFileNameParameters(defaultRelativeFilePath);

                                    // Segment 2 of every restored file's path is replaced by the
                                    // new document id, so the files end up under the new record
                                    // instead of their old location.
                                    param.Item4[2] = $"{txCaseDocument.TxDocID}";

                                    // The old path is rooted at the database's PatientManager
                                    // folder and the patient's container id, while the new path is
                                    // built from the segments alone.
                                    string oldRelPath = (Path.Combine(CommonData.SelectedDbDescription.DatabaseName, "PatientManager", $"{unit.ContainerId}", defaultRelativeFilePath) ?? "");
                                    string newRelPath = Path.Combine(param.Item4);
                                    newRelPath = Path.Combine(newRelPath, param.Item5 + param.Item6);
                                    lanCommunicator.Rename(oldRelPath, newRelPath);
                                }
                            }
                            break;

                        case DocumentType.externalFile:
                            // Same four-segment requirement as for documents; the record takes
                            // case id and tab from segments 0 and 1.
                            if (param.Item4.Length >= 4)
                            {
                                ExternalFile externalFile = new ExternalFile()
                                {
                                    ClientID = unit.ContainerId,
                                    CaseID = param.Item4[0],
                                    InTabLoaded = param.Item4[1],
                                    FileName = param.Item5 + param.Item6,
                                    FileType = unit.Type,
                                    FileCreatedDate = DateTime.Now,
                                    FileModifiedDate = unit.ModifiedTime,
                                    FileStatus = 0,
                                    FileMemo = $"Restored at {DateTime.Now}",
                                    UploadedBy = CommonData.User.UserName
                                };
                                cprContext.ExternalFiles.Add(externalFile);
                                // This first save makes FileID available; the id is then written
                                // into segment 2 and the stored SvnPath, which need a further
                                // save.
                                cprContext.SaveChanges();

                                param.Item4[2] = $"{externalFile.FileID}";

                                // The path segments are joined and Item3 is appended directly,
                                // with no separator, to form the folder part of SvnPath and the
                                // rename target.
                                string svnPath = Path.Combine(param.Item4) + param.Item3;
                                externalFile.SvnPath = Path.Combine("PatientManager", $"{unit.ContainerId}", svnPath);
                                cprContext.SaveChanges();

                                // Unlike the document branch, only the first restored file is
                                // renamed for an external file.
                                string oldRelPath = (Path.Combine(CommonData.SelectedDbDescription.DatabaseName, "PatientManager", $"{unit.ContainerId}", s) ?? "");

                                cprContext.SaveChanges();

                                string newRelPath = Path.Combine(svnPath, param.Item5 + param.Item6);
                                lanCommunicator.Rename(oldRelPath, newRelPath);
                            }
                            break;

                        // Templates have no segment-count check; the preset list id comes from the
                        // container id and the name from the last path segment.
                        case DocumentType.template:
                            TxEditorPreset txEditorPreset = new TxEditorPreset()
                            {
                                PresetListID = Convert.ToDecimal(unit.ContainerId),
                                TxPresetName = param.Item4.Last(),
                                TxDescription = $"Restored at {DateTime.Now}",
                                Status = 1
                            };

                            cprContext.TxEditorPresets.Add(txEditorPreset);
                            cprContext.SaveChanges();

                            foreach (string defaultRelativeFilePath in restoreResponse.RestoredFiles)
                            {
                                param = AbstractFileTransferCommunicator.GetFileNameParameters(defaultRelativeFilePath);

                                // For templates the new preset id replaces segment 0 rather than
                                // segment 2.
                                param.Item4[0] = $"{txEditorPreset.TxPresetID}";

                                // Old paths for templates are rooted at the PresetManager folder
                                // instead of PatientManager.
                                string oldRelPath = (Path.Combine(CommonData.SelectedDbDescription.DatabaseName, "PresetManager", $"{unit.ContainerId}", defaultRelativeFilePath) ?? "");
                                string newRelPath = Path.Combine(param.Item4);
                                newRelPath = Path.Combine(newRelPath, param.Item5 + param.Item6);
                                lanCommunicator.Rename(oldRelPath, newRelPath);
                            }
                            break;
                    }
                }

                // Reached for any document type once the server restore succeeded, including types
                // no case above handles and paths too short to create a record.
                ViewSuccessfullyRestoredMessage();

                Refresh(null);
            }
            catch (Exception er)
            {
                UO_Recycle_Bin.Resources.CommonData.ErrorMessage(er, "Restore Error", 5);
            }
            finally
            {
                State = ViewModelState.idle;
            }
        }

        private void RestoredMessageCloseCommand_Executed(object sender, DoWorkEventArgs e)
        {
            SuccessfullyRestoredMessageVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Downloads the deleted file into the temporary folder and opens it: documents and
        /// templates in the internal viewer, external files in the internal viewer or through
        /// Process.Start depending on their type.
        /// </summary>
        protected override void ReviewCommand_Execute(object sender, DoWorkEventArgs e)
        {
            DeletedFileWrapperPresenter deletedFileWrapperPresenter = e.Argument as DeletedFileWrapperPresenter;
            if (deletedFileWrapperPresenter == null)
            {
                return;
            }

            try
            {
                LanCommunicator lanCommunicator = new LanCommunicator(CommonData.SelectedDbDescription.ServerMachineName);

                // Downloads the deleted entry into _textEditorSourcesDirectory; the local file
                // path below is rebuilt from the same relative path.
                RecyclerGetResponseCommand recyclerGetResponse = lanCommunicator.RecyclerGet(deletedFileWrapperPresenter.DocumentFileRelativePath, _textEditorSourcesDirectory, false);
                if (recyclerGetResponse.ChannelError != null)
                {
                    throw recyclerGetResponse.ChannelError;
                }
                if (recyclerGetResponse.Error != null)
                {
                    throw recyclerGetResponse.Error;
                }

                // An empty download opens nothing and shows no error.
                if (recyclerGetResponse.DeletedFiles.Length == 0)
                {
                    return;
                }

                switch (deletedFileWrapperPresenter.DocumentType)
                {
                    case DocumentType.document:
                    case DocumentType.template:
                        {
                            // Documents and templates are both opened as the ".tx" file named
                            // after the entry.
                            string fileName = Path.Combine(_textEditorSourcesDirectory, deletedFileWrapperPresenter.DocumentFileRelativePath, deletedFileWrapperPresenter.FileName + ".tx");
                            OpenViewerWithCheck(deletedFileWrapperPresenter, fileName);
                        }
                        break;

                    case DocumentType.externalFile:
                        {
                            // Adds the extension only when Type is set, e.g. FileName "scan" with
                            // Type "pdf" gives "scan.pdf", and with no Type just "scan".
                            string fileName = Path.Combine(_textEditorSourcesDirectory, deletedFileWrapperPresenter.DocumentFileRelativePath, deletedFileWrapperPresenter.FileName + (string.IsNullOrEmpty(deletedFileWrapperPresenter.Type) ? String.Empty : "." + deletedFileWrapperPresenter.Type));

                            // The type is compared exactly against the list, so case differences
                            // send the file to the external branch.
                            if (CommonData.InternalViewerFileTypes.Any((item) => (item == deletedFileWrapperPresenter.Type)))
                            {
                                OpenViewerWithCheck(deletedFileWrapperPresenter, fileName);
                            }
                            else
                            {
                                // Disposing the Process object only releases its handle; the
                                // started program keeps running.
                                using (Process viewerProcess = new Process())
                                {
                                    viewerProcess.StartInfo.FileName = fileName;
                                    viewerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                                    viewerProcess.Start();
                                }
                            }

                        }
                        break;
                }
            }
            catch (Exception er)
            {
                CommonData.ErrorMessage(er, "File Viewer Error", 5);
            }
        }

        /// <summary>
        /// Keeps at most one viewer per local file path, compared without regard to case: an
        /// existing window is restored and brought forward, otherwise a new one is shown.
        /// </summary>
        private void OpenViewerWithCheck(DeletedFileWrapperPresenter deletedFileWrapperPresenter, string fileName)
        {
            ViewWindow result = ViewWindow.ViewWindows.FirstOrDefault((w => string.Equals(w.FullFileName, fileName, System.StringComparison.InvariantCultureIgnoreCase)));
            if (result != null)
            {
                result.WindowState = System.Windows.WindowState.Normal;
                result.Activate();
                // Setting Topmost on and straight off pulls the window in front of others without
                // leaving it pinned above them.
                result.Topmost = true;
                result.Topmost = false;
                result.Focus();
            }
            else
            {
                ViewWindow window = new ViewWindow(deletedFileWrapperPresenter, fileName)
                {
                    Owner = this.ViewModelManager?.OwnerWindow,
                };

                window.Show();
            }
        }


        /// <summary>
        /// Does all server and database work on a worker task and returns the first error found
        /// instead of throwing; the list itself is set later through the dispatcher, so the result
        /// may arrive after this method has returned.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception error = null;

            Task refreshTask = new Task(() =>
            {
                try
                {
                    LanCommunicator lanCommunicator = new LanCommunicator(CommonData.SelectedDbDescription.ServerMachineName);

                    string patientManagerPath = Path.Combine(CommonData.SelectedDbDescription.DatabaseName, "PatientManager");
                    string presetManagerPath = Path.Combine(CommonData.SelectedDbDescription.DatabaseName, "PresetManager");

                    RecyclerListResponseCommand patientManagerList = lanCommunicator.RecyclerList(patientManagerPath);
                    RecyclerListResponseCommand presetManagerList = lanCommunicator.RecyclerList(presetManagerPath);

                    // Channel errors from either list are reported before ordinary errors, so a
                    // transport failure on the preset list outranks a server error on the patient
                    // list.
                    error = (
                        patientManagerList?.ChannelError
                        ?? presetManagerList?.ChannelError
                        ?? patientManagerList?.Error
                        ?? presetManagerList?.Error);

                    if (error != null) return;

                    // Collects each distinct patient id from the container names, so the clients
                    // can be loaded in one query instead of once per file.
                    var patientIds = patientManagerList.DeletedFiles.Select((item) => FileTransfer.DeletedFileWrapper.GetContainerId(item.ContainerFileName)).Distinct().ToList();


                    IEnumerable<Veldenia.Models.Client> clients;

                    using (UniversalCPRContext cprContext = new UniversalCPRContext())
                    {
                        clients = cprContext.Clients.Where((item) => patientIds.Any((patientId) => patientId == item.client_id)).ToList();
                    }

                    // Grouping by the custom comparer merges files that compare equal into one
                    // presenter, and each group's key becomes the listed entry.
                    IEnumerable<DeletedFileWrapperPresenter> externalFilesAndDocuments = patientManagerList.DeletedFiles.GroupBy((groupItem) =>
                    {
                        // Every patient-root file counts as an external file unless Item3 is empty
                        // and its extension is ".tx" or ".xml", in which case it is a document.
                        DocumentType docType = DocumentType.externalFile;

                        var param = FileTransfer.AbstractLayer.AbstractFileTransferCommunicator.GetFileNameParameters(groupItem.FileUnit.RelativePath);
                        if (string.IsNullOrEmpty(param.Item3))
                        {
                            if ((param.Item6 == ".tx") || (param.Item6 == ".xml"))
                            {
                                docType = DocumentType.document;
                            }
                        }

                        return new DeletedFileWrapperPresenter(
                            groupItem.UserName,
                            groupItem.ContainerFileName,
                            param.Item2,
                            param.Item3,
                            param.Item4,
                            docType, groupItem.DeletedTime, groupItem.FileUnit.LastWriteTime, clients);
                    }, new DeletedFileWrapperPresenterEqualityComparer()).Select((item) => item.Key);

                    // Every preset-root file is listed as a template, with no extension check.
                    IEnumerable<DeletedFileWrapperPresenter> templates = presetManagerList.DeletedFiles.GroupBy((groupItem) =>
                    {
                        var param = FileTransfer.AbstractLayer.AbstractFileTransferCommunicator.GetFileNameParameters(groupItem.FileUnit.RelativePath);

                        return new DeletedFileWrapperPresenter(
                            groupItem.UserName,
                            groupItem.ContainerFileName,
                            param.Item2,
                            param.Item3,
                            param.Item4,
                            DocumentType.template, groupItem.DeletedTime, groupItem.FileUnit.LastWriteTime, clients);
                    }, new DeletedFileWrapperPresenterEqualityComparer()).Select((item) => item.Key);


                    // The queries above are deferred, so path parsing and grouping run here when
                    // the list is built.
                    var deletedFilePresenters = externalFilesAndDocuments.Union(templates).ToList();

                    string searchStr = search as string;

                    if (!string.IsNullOrEmpty(searchStr))
                    {
                        // Matching is a lowercase substring test on file name, client name or
                        // case, with null fields treated as empty; "smi" matches a client named
                        // "Smith".
                        searchStr = searchStr.ToLower();

                        deletedFilePresenters = deletedFilePresenters.Where(
                            (item) => ((item.FileName ?? string.Empty).ToLower().Contains(searchStr)
                                       || (item.ClientName ?? string.Empty).ToLower().Contains(searchStr)
                                       || (item.Case ?? string.Empty).ToLower().Contains(searchStr))).ToList();
                    }

                    // Dependency properties must be set on the dispatcher thread, so the new
                    // collection and the search header are applied there.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        DeletedFiles = new ObservableCollection<DeletedFileWrapperPresenter>(deletedFilePresenters);
                        // The header stays empty without a search and otherwise reports whether
                        // the filtered list has any entries.
                        SearchHeader = string.IsNullOrEmpty(searchStr) ? string.Empty : (DeletedFiles.Any() ? SearchResultText : SearchNoResultText);

                    }));
                }
                catch (Exception er)
                {
                    // Exceptions are caught in the task and returned through the captured
                    // variable, so awaiting the task never throws for them.
                    error = er;
                }
            });
            refreshTask.Start();
            await refreshTask;

            return error;
        }


        /// <summary>
        /// Permanently deletes one entry after confirmation; unlike emptying the bin, the user name
        /// and deleted time limit the call to that one version.
        /// </summary>
        protected override void OnRemove(object commandParameter)
        {
            DeletedFileWrapperPresenter unit = commandParameter as DeletedFileWrapperPresenter;
            if (unit == null)
            {
                return;
            }

            RestoreOrDeleteConfirmDialog dialog = new RestoreOrDeleteConfirmDialog(unit, RestoreOrDeleteConfirmDialog.Action.delete);
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            State = ViewModelState.busy;

            try
            {
                LanCommunicator lanCommunicator = new LanCommunicator(CommonData.SelectedDbDescription.ServerMachineName);

                DeleteResponseCommand deleteResponse = lanCommunicator.DeleteForever(unit.DocumentFileRelativePath, unit.UserName, new DateTime[] { unit.DeletedTime });
                if (deleteResponse.ChannelError != null)
                {
                    throw deleteResponse.ChannelError;
                }
                if (deleteResponse.Error != null)
                {
                    throw deleteResponse.Error;
                }

                Refresh(null);
            }
            catch (Exception er)
            {
                UO_Recycle_Bin.Resources.CommonData.ErrorMessage(er, "Restore Error", 5);
            }
            finally
            {
                State = ViewModelState.idle;
            }
        }


    }
}
