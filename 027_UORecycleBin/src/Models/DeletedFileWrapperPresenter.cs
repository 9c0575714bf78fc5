/*
 * Turns the raw facts about one deleted file into display-ready values. The container id comes
 * from the container file name and the file name is the last path part. For non-template documents
 * the client, case and bare extension are also filled in. The relative path rebuilds where the
 * file lives under the selected database: the database name, the preset or patient manager folder,
 * the container id, then the name plus extension.
 */
namespace UO_Recycle_Bin.Models
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using FileTransfer;
    using Resources;
    using Veldenia.Models;

    public class DeletedFileWrapperPresenter
    {
        public string UserName { get; }

        public DocumentType DocumentType { get; }

        public Client Client { get; }

        public string FileName { get; }

        public string Type { get; }

        public string DeletedFrom { get; }

        public string Case { get; }

        public string DocumentFileRelativePath { get; }

        public string[] RelativePathParts { get; }

        /// <summary>
        /// With no client this yields a single space.
        /// </summary>
        public string ClientName => Client?.first_name + " " + Client?.last_name;

        public DateTime DeletedTime { get; }

        public DateTime ModifiedTime { get; }

        public double ContainerId { get; }

        public DeletedFileWrapperPresenter(
            string userName
            , string containerFileName
            , string directoryFileName
            , string directoryFileExtension
            , string[] directoryFileNameParts
            , DocumentType documentType
            , DateTime deletedTime
            , DateTime modifiedTime
            , IEnumerable<Client> clients
            )
        {
            UserName = userName;
            ContainerId = DeletedFileWrapper.GetContainerId(containerFileName);

            // directoryFileNameParts must hold at least one element, because Last throws on an
            // empty array.
            FileName = directoryFileNameParts.Last();
            RelativePathParts = directoryFileNameParts;
            DocumentType = documentType;

            if (DocumentType != DocumentType.template)
            {
                Client = clients.FirstOrDefault(item => item.client_id == ContainerId);
                // Case is set only when there are more than two parts: ["CaseA","Sub","report"]
                // gives "CaseA", while ["Sub","report"] leaves it null.
                if (RelativePathParts.Length > 2)
                {
                    Case = RelativePathParts.First();
                }

                Type = directoryFileExtension;
                if (!string.IsNullOrEmpty(Type))
                {
                    Type = Type.TrimStart('.');
                }
            }

            DeletedFrom = DocumentType == DocumentType.template ? "Templates" : "Patient case";

            DeletedTime = deletedTime;
            ModifiedTime = modifiedTime;

            // E.g. database "Main", a patient document with container id 42, "report" and ".docx"
            // gives Main\PatientManager\42\report.docx.
            DocumentFileRelativePath = Path.Combine(CommonData.SelectedDbDescription.DatabaseName
                , DocumentType == DocumentType.template ? CommonData.PresetManagerDirectoryName : CommonData.PatientManagerDirectoryName
                , $@"{ContainerId}"
                , directoryFileName + directoryFileExtension) ?? "";
        }
    }
}
