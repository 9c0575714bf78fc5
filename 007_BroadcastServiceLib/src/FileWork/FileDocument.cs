using System;
using System.IO;
using System.Linq;
using FileTransfer;
using Veldenia.Models;

namespace BroadcastServiceLib.FileWork
{
    /// <summary>
    /// A file of a broadcast, notification, e-mail or template kept in the service's file store
    /// (017 FileTransfer host on the database server), under "<database>/eBroadcast/<kind>/<id>/<file name>".
    /// </summary>
    public class FileDocument
    {
        public string SvnPathTemplate { get; }
        public FileStoreHandler FileHandler { get; }

        public FileDocument(UniversalCPR dbContext, FileTypeEnum fileType, int id, string fileName)
        {
            SvnPathTemplate = Path.Combine(dbContext.GetDatabaseName(), "eBroadcast", fileType.ToString(), id.ToString(), Path.GetFileName(fileName));
            FileHandler = new FileStoreHandler(dbContext.GetServerName().Split('\\')[0], SvnPathTemplate);
        }
    }

    public class FileStoreHandler
    {
        private readonly string _address;
        private readonly string _relativePath;

        public FileStoreHandler(string address, string relativePath)
        {
            _address = address;
            _relativePath = relativePath;
        }

        /// <summary>
        /// The file's bytes, or null with the error text.
        /// </summary>
        public byte[] FileLoad(out string error)
        {
            var response = new LanCommunicator(_address).Get(_relativePath, null, true);
            error = response.Error?.Message;
            return error == null ? response.FileUnits?.FirstOrDefault()?.Content : null;
        }

        /// <summary>
        /// Stores the bytes; an existing file is kept unless overwrite is set.
        /// </summary>
        public bool FileSave(byte[] content, bool overwrite, out string error)
        {
            var communicator = new LanCommunicator(_address);
            if (!overwrite && FileLoad(out _) != null)
            {
                error = null;
                return true;
            }
            error = communicator.PutUnits(new[] { new FileUnit(_relativePath, content ?? new byte[0]) }).Error?.Message;
            return error == null;
        }

        public bool FileDelete(out string error)
        {
            error = new LanCommunicator(_address).Delete(_relativePath, Environment.UserName).Error?.Message;
            return error == null;
        }
    }
}
