/*
 * Holds recycle-bin entries in memory and saves or loads them as a file through ContainerHelper.
 * Lookups filter by container name, path prefix and exact delete times. Put and Delete change the
 * list, set Modified and refresh LastAccessTime. Entries are removed by object reference, so
 * callers must pass back the instances returned by Get or Find, not copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FileTransfer.AbstractLayer;
using FileTransfer.Recycle;
using FileTransfer.Utils;
using NLog;

namespace FileTransfer
{
    [Serializable]
    public class RecyclingContainer : AbstractContainer
    {
        private readonly List<DeletedFileWrapper> deletedFiles = new List<DeletedFileWrapper>();
        /// <summary>
        /// Builds a fresh copy on each read, so callers can enumerate it while the list changes.
        /// Edits made to the array do not reach the container.
        /// </summary>
        public DeletedFileWrapper[] DeletedFiles => deletedFiles.ToArray();

        /// <summary>
        /// Content length plus a fixed 256 per entry. For two entries of 1000 and 0 bytes, the
        /// result is 1512.
        /// </summary>
        public override long AllSize => DeletedFiles.Sum(f => (long)f.FileUnit.Content.Length + 256);

        public RecyclingContainer()
        {
            LastAccessTime = DateTime.Now;
        }

        public static RecyclingContainer Load(string fileName, Logger logger)
        {
            // A file that loads as null is reported as a FormatException rather than treated as an
            // empty bin.
            return ContainerHelper.LoadUnitFromFile<RecyclingContainer>(fileName, logger) ?? throw new FormatException($"{fileName} file has the wrong format");
        }
        public static Exception Save(RecyclingContainer container, string fileName, Logger logger)
        {
            return ContainerHelper.Save(container, fileName, logger);
        }

        /// <summary>
        /// Uses the same filters as Find but returns copies with null content, so a listing carries
        /// paths, attributes and times without file data.
        /// </summary>
        public DeletedFileWrapper[] List(string containerFileName, string relativePath, DateTime[] deleteTimes)
        {
            return Find(containerFileName, relativePath, deleteTimes).Select(item => new DeletedFileWrapper(item.ContainerFileName,
                new FileUnit(relativePath = item.FileUnit.RelativePath, null)
                {
                    Attributes = item.FileUnit.Attributes,
                    CreationTime = item.FileUnit.CreationTime,
                    LastAccessTime = item.FileUnit.LastAccessTime,
                    LastWriteTime = item.FileUnit.LastWriteTime
                },
                item.UserName, item.DeletedTime)).ToArray();

        }

        public int Delete(string containerFileName, string relativePath, DateTime[] deleteTimes)
        {
            // Counts only entries actually removed. Modified stays unchanged when nothing matched.
            var removedCount = Find(containerFileName, relativePath, deleteTimes).Count(deletedFile => deletedFiles.Remove(deletedFile));
            if (removedCount > 0)
                Modified = true;

            LastAccessTime = DateTime.Now;
            return removedCount;
        }

        public int Delete(DeletedFileWrapper[] files)
        {
            var removedCount = files.Count(deletedFile => deletedFiles.Remove(deletedFile));
            if (removedCount > 0)
                Modified = true;

            LastAccessTime = DateTime.Now;
            return removedCount;
        }

        public int Delete(DeletedFileWrapper deletedFile)
        {
            var removedCount = 0;
            if(deletedFiles.Remove(deletedFile))
                removedCount++;

            if (removedCount > 0)
                Modified = true;

            LastAccessTime = DateTime.Now;
            return removedCount;
        }

        public DeletedFileWrapper[] Get(string containerFileName, string relativePath, DateTime[] deleteTimes)
        {
            return Find(containerFileName, relativePath, deleteTimes);
        }

        public int Put(DeletedFileWrapper[] fileUnits)
        {
            return PutRange(fileUnits);
        }

        public DeletedFileWrapper[] Find(string containerFileName, string relativePath, DateTime[] deleteTimes)
        {
            LastAccessTime = DateTime.Now;
            
            // An empty container name matches entries of every container. An empty path matches
            // all paths; otherwise RelativePath must start with it.
            var items = !string.IsNullOrEmpty(containerFileName)
                ? DeletedFiles.Where(item => item.ContainerFileName == containerFileName)
                : DeletedFiles;

            if (!string.IsNullOrEmpty(relativePath))
                items = items.Where(item => item.FileUnit.RelativePath.StartsWith(relativePath));

            // A null deleteTimes means any time, and an empty array matches nothing.
            if (deleteTimes != null)
                items = items.Where(item => deleteTimes.Any(timeItem => timeItem == item.DeletedTime));

            return items.ToArray();
        }

        /// <summary>
        /// Sets Modified even when the input is empty.
        /// </summary>
        public int PutRange(IEnumerable<DeletedFileWrapper> files)
        {
            deletedFiles.AddRange(files);
            Modified = true;
            LastAccessTime = DateTime.Now;
            return files.Count();
        }
    }
}
