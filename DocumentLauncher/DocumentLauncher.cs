using System;
using System.IO;
using FileStorageLib;

namespace DocumentLauncher
{
    /// <summary>
    /// Fetches stored documents from the file store into a temporary folder of its own, for a viewer to open;
    /// Dispose removes that folder.
    /// </summary>
    public class DocumentLauncher : IDisposable
    {
        private readonly string _rootDir = Path.Combine(Path.GetTempPath(), "DocumentLauncher", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Checks out DbName\SvnPath from the document's server and returns the local path of the file: the
        /// checked-out file itself, or FileName inside the checked-out folder.
        /// </summary>
        public string GetFileFromSvn(FileControlData doc)
        {
            var relativePath = Path.Combine(doc.DbName, doc.SvnPath);
            var storage = new FileStorage { RootDir = _rootDir, Server = doc.ServerName, Login = doc.UserName, Password = doc.UserPassword };
            if (!storage.CheckoutFile(relativePath))
                throw new IOException($"Failed to get file {doc.FileName}: {storage.LastError}");

            var localPath = Path.Combine(_rootDir, relativePath);
            return File.Exists(localPath) ? localPath : Path.Combine(localPath, doc.FileName);
        }

        public void Dispose()
        {
            if (Directory.Exists(_rootDir)) Directory.Delete(_rootDir, true);
        }
    }
}
