/*
 * Saves a new template preset inside one SQL transaction. It inserts the preset row, stores the
 * new identity as the preset id, unpacks the document's file bytes into a local folder and adds
 * that folder through the file storage client. The handler shares state with its owning
 * TxDocument: writing TxPresetId changes the paths the document computes, so the id must be set
 * before those paths are read. When a step fails, the transaction is rolled back, an already
 * assigned id is reset to zero and the reason is returned through errorMessage.
 */
using FileStorageLib;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using FileTransfer;
using TxTemplateLibrary.Utils;
using Veldenia.Models;

namespace TxTemplateLibrary.FileWork.Presets
{
    public class FileHandler
    {
        /// <summary>
        /// The owning document; its TemplateProperties are read for the insert and written with the
        /// new id.
        /// </summary>
        private readonly TxDocument _document;

        public FileHandler(TxDocument document)
        {
            _document = document;
        }

        /// <summary>
        /// Returns true only after Commit. The connection must already be open, because
        /// BeginTransaction is called on it directly.
        /// </summary>
        public bool FileSaveTemplate(SqlConnection sqlConnect, out string errorMessage)
        {
            using (var transaction = sqlConnect.BeginTransaction())
            {
                try
                {
                    // The insert and SCOPE_IDENTITY run in one batch, so the returned identity
                    // belongs to this insert; Status is always written as 1.
                    using (var command = new SqlCommand(
                        "INSERT TxEditorPresets (Status, TxPresetName, PresetListID, TxDescription)  " +
                        "VALUES(1, @TxPresetName, @PresetListID, @TxDescription);\r\n" +
                        "select SCOPE_IDENTITY() as Idnew", sqlConnect, transaction))
                    {
                        command.Parameters.Add(new SqlParameter("@TxPresetName", System.Data.SqlDbType.NVarChar)).Value = _document.TemplateProperties.TxPresetName.SafetySubstring(150);
                        command.Parameters.Add(new SqlParameter("@PresetListID", System.Data.SqlDbType.Int)).Value = _document.TemplateProperties.PresetListId;
                        command.Parameters.Add(new SqlParameter("@TxDescription", System.Data.SqlDbType.NVarChar)).Value = _document.TemplateProperties.TxDescription.SafetySubstring(256);

                        // GetInteger turns null or DBNull into 0, so a missing identity fails the
                        // check below; the numeric identity, for example 42, converts to 42.
                        var txPresetId = ServiceConvert.GetInteger(command.ExecuteScalar());
                        if (txPresetId <= 0)
                        {
                            transaction.Rollback();
                            errorMessage = $"txPresetId <= 0";
                            return false;
                        }

                        // Must come before FullSvnPathTemplate is read, because that path embeds
                        // the id; with DbName "Db", list 7 and id 42 the relative part starts
                        // "Db\PresetManager\7\42\".
                        _document.TemplateProperties.TxPresetId = txPresetId;

                        var directoryTemplate = _document.FullSvnPathTemplate;

                        if (!Directory.Exists(directoryTemplate))
                            Directory.CreateDirectory(directoryTemplate);
                        else
                        {
                            // An existing folder is accepted only when it has no files at its top
                            // level; GetFiles without options does not look into subfolders.
                            DirectoryInfo di = new DirectoryInfo(directoryTemplate);

                            if (di.GetFiles().Any())
                            {
                                _document.TemplateProperties.TxPresetId = 0;
                                transaction.Rollback();
                                errorMessage = $"Directory <{directoryTemplate}> exist & containing files!";
                                return false;
                            }
                        }

                        // A null container or one with no file units is rejected before anything
                        // is written to the folder.
                        var unit = ContainerUnit.FromByteArray(_document.TemplateProperties.FileBytes);
                        if (unit == null || !unit.FileUnits.Any())
                        {
                            _document.TemplateProperties.TxPresetId = 0;
                            transaction.Rollback();
                            errorMessage = "Bad FileBytes in document!";
                            return false;
                        }

                        foreach (var file in unit.FileUnits)
                        {
                            // Extensions are compared case-sensitively: "form.tx" with preset name
                            // "Intake" gets the path "Intake.tx", while any other file, including
                            // ".TX", gets "Intake_custom.xml".
                            file.ReplacePath(Path.GetExtension(file.RelativePath) == ".tx"
                                ? _document.TemplateProperties.TxPresetName + ".tx"
                                : _document.TemplateProperties.TxPresetName + "_custom.xml");
                        }

                        // Restore reports failure by returning an exception rather than throwing
                        // it, so a non-null result is the error.
                        var restoreException = ContainerUnit.Restore(unit, directoryTemplate);
                        if (restoreException != null)
                        {
                            _document.TemplateProperties.TxPresetId = 0;
                            transaction.Rollback();
                            errorMessage = restoreException.Message;
                            return false;
                        }

                        // The storage root is SvnRootDir\server\login, the same base the
                        // FullSvnPath properties use, so SvnPathTemplate is relative to it.
                        var fileStorage = new FileStorage()
                        {
                            RootDir = Path.Combine(TxDocument.SvnRootDir, _document.ServerName, _document.Login),
                            Server = _document.ServerName,
                            Login = _document.Login,
                            Port = TxDocument.SvnPort,
                            Password = "<password>"
                        };

                        var isAdded = fileStorage.AddFile(_document.SvnPathTemplate);

                        // The local preset-id folder is removed whether or not AddFile succeeded.
                        // Attributes are reset to Normal first, because Directory.Delete fails on
                        // read-only files.
                        var directoryPresetId = _document.FullSvnPathPresetId;
                        if (Directory.Exists(directoryPresetId))
                        {
                            Common.SetFileAttributes(directoryPresetId, System.IO.FileAttributes.Normal);
                            Directory.Delete(directoryPresetId, true);
                        }

                        if (!isAdded)
                        {
                            _document.TemplateProperties.TxPresetId = 0;
                            transaction.Rollback();
                            errorMessage = $"Failed to add file {_document.SvnPathTemplate}";
                            return false;
                        }

                        // Commit happens only after the storage add has succeeded.
                        transaction.Commit();
                        errorMessage = string.Empty;
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the steps above lands here; the id is cleared so the
                    // document does not keep an uncommitted identity.
                    errorMessage = e.Message;
                    _document.TemplateProperties.TxPresetId = 0;
                    transaction.Rollback();
                }
            }
            // Only the catch path reaches this return.
            return false;
        }
    }
}
