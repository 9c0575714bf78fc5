/*
 * HostFixture starts a file store Host on a root folder taken from the app config, first removing
 * anything left there, and deletes that folder when the class is done. DeletedFilesTests put files
 * through a LanCommunicator on loopback, delete them into the recycle bin under a user name, and
 * then list, restore or delete forever. ListPatientFiles groups the host's deleted entries into
 * presenter rows, so a document's files share one row. Call runs each request on a task with a
 * time limit and fails on any channel or command error.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FileTransfer;
using FileTransfer.AbstractLayer;
using FileTransfer.Log;
using UO_Recycle_Bin.Models;
using UO_Recycle_Bin.Resources;
using Veldenia.Models;
using Xunit;

namespace UO_Recycle_Bin.Tests
{
    public class HostFixture : IDisposable
    {
        /// <summary>
        /// GetFullPath resolves a relative setting against the current working folder.
        /// </summary>
        public readonly string Root = Path.GetFullPath(ConfigurationManager.AppSettings["FileTransferRootPath"]);
        private readonly Host _host = new Host { Log = new NLogWrapper() };

        public HostFixture()
        {
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            _host.Start();
        }

        public void Dispose()
        {
            _host.Stop();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// The recycle bin's list, restore and delete forever, as DeletedFilesViewModel runs them: LanCommunicator
    /// against the file store host on loopback, rows built by DeletedFileWrapperPresenter.
    /// </summary>
    public class DeletedFilesTests : IClassFixture<HostFixture>
    {
        private readonly LanCommunicator _client = new LanCommunicator("127.0.0.1");
        /// <summary>
        /// Client id 77 is the one used in the test paths; row.ClientName is expected to be built
        /// from this entry's first and last name.
        /// </summary>
        private static readonly Veldenia.Models.Client[] Clients = { new Veldenia.Models.Client { client_id = 77, first_name = "Ann", last_name = "Lee" } };

        /// <summary>
        /// The 60-second wait keeps a silent host from hanging the run. Both error fields must be
        /// null before the result is used.
        /// </summary>
        private static T Call<T>(Func<T> call) where T : AbstractResponseCommand
        {
            var task = Task.Run(call);
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "no answer from the host");
            Assert.Null(task.Result.ChannelError);
            Assert.Null(task.Result.Error);
            return task.Result;
        }

        private void Put(string relativePath, string text)
        {
            // The source is always written as a file named f in a new temp folder; where it is
            // stored comes from relativePath.
            var folder = Path.Combine(Path.GetTempPath(), "rb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var source = Path.Combine(folder, "f");
            File.WriteAllText(source, text);
            // An AddingCount of 1 confirms the host took this one file.
            Assert.Equal(1, Call(() => _client.Put(relativePath, source)).AddingCount);
        }

        /// <summary>
        /// The grouping of DeletedFilesViewModel.OnRefresh for the PatientManager area.
        /// </summary>
        private DeletedFileWrapperPresenter[] ListPatientFiles()
        {
            // The listing is limited to the selected database's PatientManager folder.
            var list = Call(() => _client.RecyclerList(Path.Combine(CommonData.SelectedDbDescription.DatabaseName, CommonData.PatientManagerDirectoryName)));
            return list.DeletedFiles.GroupBy(item =>
            {
                var param = AbstractFileTransferCommunicator.GetFileNameParameters(item.FileUnit.RelativePath);
                // An entry whose third name part is empty and whose extension is .tx or .xml
                // counts as a document; every other entry is an external file.
                var docType = string.IsNullOrEmpty(param.Item3) && (param.Item6 == ".tx" || param.Item6 == ".xml") ? DocumentType.document : DocumentType.externalFile;
                // The comparer merges presenters it treats as equal, and Key keeps the first of
                // each group. That is how the two files of one document end up as a single row.
                return new DeletedFileWrapperPresenter(item.UserName, item.ContainerFileName, param.Item2, param.Item3, param.Item4,
                    docType, item.DeletedTime, item.FileUnit.LastWriteTime, Clients);
            }, new DeletedFileWrapperPresenterEqualityComparer()).Select(item => item.Key).ToArray();
        }

        [Fact]
        public void DeletedDocument_IsOneRow_AndRestoreBringsBackBothFiles()
        {
            // The document is a folder holding the .tx file and its _custom.xml companion.
            // Deleting the folder path puts both into the bin.
            var document = Path.Combine("UniversalCPR", "PatientManager", "77", "C1", "Notes", "5", "Letter");
            Put(Path.Combine(document, "Letter.tx"), "text");
            Put(Path.Combine(document, "Letter_custom.xml"), "<custom />");
            Call(() => _client.Delete(document, "alice"));

            var row = ListPatientFiles().Single(item => item.FileName == "Letter");
            Assert.Equal(DocumentType.document, row.DocumentType);
            Assert.Equal("Ann Lee", row.ClientName);
            Assert.Equal("C1", row.Case);
            Assert.Equal("alice", row.UserName);
            // The row's path is the document folder, not either file, and Restore below takes that
            // path.
            Assert.Equal(document, row.DocumentFileRelativePath);

            // Restore gets the row's path, user and deletion time. Two restored files means both
            // parts came back, and the row then leaves the list.
            var restored = Call(() => _client.Restore(row.DocumentFileRelativePath, row.UserName, new[] { row.DeletedTime }));
            Assert.Equal(2, restored.RestoredFiles.Length);
            Assert.DoesNotContain(ListPatientFiles(), item => item.FileName == "Letter");
        }

        [Fact]
        public void ExternalFile_DeleteForever_RemovesOnlyItsRow()
        {
            // Each external file sits in a numbered folder named after it, and Put places the file
            // inside that folder.
            var scan = Path.Combine("UniversalCPR", "PatientManager", "77", "C2", "Files", "9", "scan.pdf");
            var photo = Path.Combine("UniversalCPR", "PatientManager", "77", "C2", "Files", "10", "photo.png");
            Put(Path.Combine(scan, "scan.pdf"), "pdf");
            Put(Path.Combine(photo, "photo.png"), "png");
            Call(() => _client.Delete(scan, "bob"));
            Call(() => _client.Delete(photo, "bob"));

            var rows = ListPatientFiles().Where(item => item.Case == "C2").ToArray();
            var scanRow = rows.Single(item => item.Type == "pdf");
            Assert.Equal(DocumentType.externalFile, scanRow.DocumentType);
            Assert.Equal(scan, scanRow.DocumentFileRelativePath);

            // A DeletingCount of 1 means only the scan was removed, so the photo's row must still
            // be listed afterwards.
            Assert.Equal(1, Call(() => _client.DeleteForever(scanRow.DocumentFileRelativePath, scanRow.UserName, new[] { scanRow.DeletedTime })).DeletingCount);
            Assert.Equal(new[] { "png" }, ListPatientFiles().Where(item => item.Case == "C2").Select(item => item.Type));
        }
    }
}
