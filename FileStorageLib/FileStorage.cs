using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        private readonly List<string> added = new List<string>();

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

        /// <summary>Marks the local file at relativePath for the next Commit.</summary>
        public bool AddFile(string relativePath) => Run(() =>
        {
            if (!File.Exists(Path.Combine(RootDir, relativePath)) && !Directory.Exists(Path.Combine(RootDir, relativePath)))
                return new FileNotFoundException("File not found in the working copy", relativePath);
            if (!added.Contains(relativePath)) added.Add(relativePath);
            return null;
        });

        /// <summary>Sends the added files at or below relativePath to the store.</summary>
        public bool Commit(string relativePath) => Run(() =>
        {
            foreach (var path in added.Where(p => p.StartsWith(relativePath ?? string.Empty, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                var error = Communicator.Put(path, Path.Combine(RootDir, path)).Error;
                if (error != null) return error;
                added.Remove(path);
            }
            return null;
        });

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
