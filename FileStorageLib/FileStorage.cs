using System;
using System.IO;
using FileTransfer;

namespace FileStorageLib
{
    /// <summary>
    /// Working copy of the document store: files are checked out of the file transfer server (017) into RootDir,
    /// added, and committed back; paths are relative to RootDir and to the store. Each call returns false on
    /// failure and leaves the reason in LastError.
    /// </summary>
    public class FileStorage
    {
        public string RootDir { get; set; }
        public string Server { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        /// <summary>Kept for the callers; the connection uses the file transfer client's TcpFileTransferPort setting.</summary>
        public string Port { get; set; }
        public string LastError { get; private set; }

        private LanCommunicator Communicator => new LanCommunicator(Server);

        private bool Result(Exception error)
        {
            LastError = error?.Message;
            return error == null;
        }

        private bool Run(Func<Exception> action)
        {
            try { return Result(action()); }
            catch (Exception ex) { return Result(ex); }
        }

        public bool PingFileTransfer(out string errorMessage)
        {
            var ok = Run(() => Communicator.Ping().Error);
            errorMessage = LastError;
            return ok;
        }

        /// <summary>Copies the store's file (or folder) at relativePath to the same path under RootDir.</summary>
        public bool CheckoutFile(string relativePath) => Run(() => Communicator.Get(relativePath, RootDir, false).Error);

        /// <summary>Adds the local file (or folder) at relativePath to the store: its callers commit nothing after it.</summary>
        public bool AddFile(string relativePath) => Commit(relativePath);

        /// <summary>Sends the local file (or folder) at relativePath to the same path in the store.</summary>
        public bool Commit(string relativePath) => Run(() => Communicator.Put(relativePath, Path.Combine(RootDir, relativePath)).Error);

        /// <summary>Deletes the file at relativePath in the store, in the name of Login.</summary>
        public bool RemoveFile_server(string relativePath) => Run(() => Communicator.Delete(relativePath, Login).Error);

        /// <summary>Deletes a local folder of the working copy with all it holds.</summary>
        public bool DeleteFolderAndItsContent(string fullPath) => Run(() =>
        {
            if (Directory.Exists(fullPath)) Directory.Delete(fullPath, true);
            return null;
        });
    }
}
