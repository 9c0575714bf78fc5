/*
 * Keeps a recycle bin of deleted files split across part files of under 100 MB each, with one XML
 * index recording which part holds which file of which source container. An in-memory list mirrors
 * that index, and at most one part is open at a time in WorkRecycleContainer; LoadContainer
 * switches parts, saving the previous one through Save. List reads only the index, while Get,
 * Delete and Put open parts as needed. A legacy single recycle file found at construction is split
 * into parts once and then removed. Public methods take one lock, which nested calls re-enter on
 * the same thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FileTransfer.Utils;
using NLog;
using NLog.Common;
using ElteBex.Xml;

namespace FileTransfer.Recycle
{
    public class RecyclingWrapper : IDisposable
    {
        private const string NodePartFileName = "Part";
        private const string NodeUnitFileName = "Unit";
        private const string AttrName = "Name";
        /// <summary>
        /// Put compares a part's summed FileSize plus the new file against this: a part holding 60
        /// MB cannot take a 50 MB file, since 110 MB is not below 104,857,600 bytes.
        /// </summary>
        private const int MaxRecyclePartSize = 100 * 1024 * 1024; // 100 Megabytes

        /// <summary>
        /// One entry per deleted file, keyed by bare part file name and source container; SaveXml
        /// writes it out only when Modified is set.
        /// </summary>
        private readonly List<RecyclingFileUnit> _recycleFiles = new List<RecyclingFileUnit>();
        /// <summary>
        /// A Monitor lock, so chains such as LoadContainer to UnloadContainer to Save re-enter it
        /// on the same thread without blocking.
        /// </summary>
        private readonly object _recyclerLocker = new object();
        private readonly Logger _logger;
        
        private DateTime _lastAccessTime;

        /// <summary>
        /// Reports the later of the wrapper's own time and the open part's time, when a part is
        /// open.
        /// </summary>
        public DateTime LastAccessTime
        {
            get
            {
                if (WorkRecycleContainer == null)
                    return _lastAccessTime;

                return WorkRecycleContainer.LastAccessTime > _lastAccessTime
                    ? WorkRecycleContainer.LastAccessTime
                    : _lastAccessTime;
            }
            set { _lastAccessTime = value; }
        }

        /// <summary>
        /// For a recycler path such as "bin\trash.dat" the index is "bin\trash.recyclers" and the
        /// parts are "bin\trash_N.precycler".
        /// </summary>
        private string RecycleFileName { get; }
        private string RecyclePathName => System.IO.Path.GetDirectoryName(RecycleFileName);
        private string RecycleRootName => System.IO.Path.GetFileNameWithoutExtension(RecycleFileName);
        private string RecycleWrapperFileName => System.IO.Path.ChangeExtension(RecycleFileName, ".recyclers");

        /// <summary>
        /// The single open part, or null; WorkRecycleFileName holds its full path so Save can write
        /// it back.
        /// </summary>
        private RecyclingContainer WorkRecycleContainer { get; set; }
        private string WorkRecycleFileName { get; set; }
        /// <summary>
        /// Set when the index list changes; Save writes the XML index only while this is true.
        /// </summary>
        private bool Modified { get; set; }

        /// <summary>
        /// Recomputed on every access, so inside Put's loop it already includes entries added for
        /// earlier files.
        /// </summary>
        private IGrouping<string, RecyclingFileUnit>[] DeletedFilesGroupedByParts
        {
            get
            {
                lock (_recyclerLocker)
                    return _recycleFiles.GroupBy(f => f.ContainerRecycleFileName).ToArray();
            }
        }

        /// <summary>
        /// Snapshot copy, so callers can filter it while the list changes.
        /// </summary>
        private RecyclingFileUnit[] DeletedFiles
        {
            get
            {
                lock (_recyclerLocker)
                    return _recycleFiles.ToArray();
            }
        }

        /// <summary>
        /// Loading runs in the constructor, so a malformed index makes construction throw
        /// FormatException.
        /// </summary>
        public RecyclingWrapper(string recyclerPath, Logger logger)
        {
            RecycleFileName = recyclerPath;
            LastAccessTime = DateTime.Now;
            _logger = logger;
            Read();
        }

        /// <summary>
        /// Persists the open part and, if changed, the index; exceptions from Save propagate out of
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            Save();
        }

        /// <summary>
        /// The open part is written only if it reports Modified but is dropped either way, so the
        /// next access reloads it from disk. A failed part save throws before the index is written.
        /// </summary>
        public void Save()
        {
            lock (_recyclerLocker)
            {
                if (WorkRecycleContainer != null && WorkRecycleContainer.Modified)
                {
                    Exception exception = RecyclingContainer.Save(WorkRecycleContainer, WorkRecycleFileName, _logger);
                    if (exception != null)
                        throw exception;
                }

                WorkRecycleContainer = null;
                WorkRecycleFileName = string.Empty;

                if (!Modified)
                    return;

                // Modified is cleared only after SaveXml returns, so a failed index write is
                // attempted again on the next Save.
                SaveXml();
                Modified = false;
                LastAccessTime = DateTime.Now;
            }
        }

        #region LoadSave

        /// <summary>
        /// The index file takes precedence, and a legacy recycle file is opened only when no index
        /// exists. If loading the legacy file yields null, the wrapper starts empty.
        /// </summary>
        private void Read()
        {
            lock (_recyclerLocker)
            {
                if (System.IO.File.Exists(RecycleWrapperFileName))
                {
                    LoadXml();
                    return;
                }

                if (!System.IO.File.Exists(RecycleFileName))
                    return;

                WorkRecycleContainer = RecyclingContainer.Load(RecycleFileName, _logger);
                if (WorkRecycleContainer == null)
                    return;

                WorkRecycleFileName = RecycleFileName;
                LastAccessTime = DateTime.Now;
                Separate();
            }
        }

        /// <summary>
        /// Order matters: the contents are read into memory, then written back through Put as
        /// parts and the index is saved, and only then is the legacy file deleted. If the
        /// free-space check or Put throws, the error goes to the caller and the legacy file stays,
        /// so the next read splits it again.
        /// </summary>
        private void Separate()
        {
            var filesUnits = WorkRecycleContainer.DeletedFiles.OrderBy(f => f.FileUnit.RelativePath).ToList();

            // The legacy container is detached before Put, so a part switch or Save during Put
            // never writes it back to the legacy path.
            WorkRecycleContainer = null;
            WorkRecycleFileName = string.Empty;
            Modified = true;

            // Each file is estimated as its content length plus 256 bytes, plus 1024 overall:
            // files of 1000 and 2000 bytes give 1256 + 2256 + 1024 = 4536.
            var estimatedSize = filesUnits.Sum(f => (long)f.FileUnit.Content.Length + 256) + 1024;
            Host.CheckFreeSpace(RecycleFileName, estimatedSize);
            Put(filesUnits.ToArray());

            Modified = true;
            Save();
            FileService.DeleteFile(RecycleFileName, _logger);
            // This second read finds the index just saved and reloads the list through LoadXml.
            Read();
        }

        /// <summary>
        /// Nesting is root, then Part named by bare part file name, then Unit named by source
        /// container, then File. The names from the enclosing nodes overwrite whatever Read
        /// restored. Any error becomes a FormatException carrying only the inner message, and since
        /// the list is cleared first it can be left partly filled.
        /// </summary>
        private void LoadXml()
        {
            _recycleFiles.Clear();
            try
            {
                XElement root = XmlReadingService.LoadFromFile(RecycleWrapperFileName);
                foreach (XElement part in root.ElementsByLocalName(NodePartFileName))
                {
                    foreach (XElement unit in part.ElementsByLocalName(NodeUnitFileName))
                    {
                        var elements = unit.ElementsByLocalName(RecyclingFileUnit.NodeFileName).ToArray();

                        foreach (XElement element in elements)
                        {
                            RecyclingFileUnit recyclingFileUnit = RecyclingFileUnit.Read(element);
                            if (recyclingFileUnit == null)
                                continue;

                            recyclingFileUnit.ContainerRecycleFileName = part.AttributeByLocalName(AttrName, true).Value;
                            recyclingFileUnit.ContainerSourceFileName = unit.AttributeByLocalName(AttrName, true).Value;

                            _recycleFiles.Add(recyclingFileUnit);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new FormatException($"{RecycleWrapperFileName} file has the wrong format:{Environment.NewLine}{e.Message}");
            }

            LastAccessTime = DateTime.Now;
        }

        /// <summary>
        /// Output mirrors LoadXml: parts in grouping order, and inside each part the containers and
        /// relative paths are sorted, with each file written by RecyclingFileUnit.Save.
        /// </summary>
        private void SaveXml()
        {
            LastAccessTime = DateTime.Now;
            
            lock (_recyclerLocker)
            {
                var root = new XElement("root");
                foreach (var parts in DeletedFilesGroupedByParts)
                {
                    var partNode = new XElement(NodePartFileName,
                        new XAttribute(AttrName, parts.Key));
                    root.Add(partNode);

                    foreach (var filesGroupedByContainer in parts.GroupBy(f => f.ContainerSourceFileName)
                        .OrderBy(c => c.Key).ToArray())
                    {
                        XElement unitNode = new XElement(NodeUnitFileName,
                            new XAttribute(AttrName, filesGroupedByContainer.Key));
                        partNode.Add(unitNode);

                        foreach (RecyclingFileUnit f in filesGroupedByContainer.OrderBy(u => u.FileUnit.RelativePath)
                            .ToArray())
                            unitNode.Add(f.Save());
                    }
                }

                try
                {
                    // FileService.MaxAttemptOnSave is passed to the lock check before the index is
                    // overwritten. On failure the error is logged and rethrown, and Save leaves
                    // Modified set.
                    FileService.CheckFileNotLocked(RecycleWrapperFileName, FileService.MaxAttemptOnSave);
                    XmlWritingService.SaveXml2File(root, RecycleWrapperFileName);
                }
                catch (Exception exp)
                {
                    _logger?.Error($@"Save {RecycleWrapperFileName} failed: {exp.InnerException}");
                    throw;
                }
            }
        }

        #endregion

        #region DataInterface

        /// <summary>
        /// Answers from the index alone without opening any part, so a returned FileUnit may have
        /// null content when it came from LoadXml.
        /// </summary>
        public DeletedFileWrapper[] List(string containerFileName, string relativePath, DateTime[] deleteTimes)
        {
            lock (_recyclerLocker)
            {
                return Find(containerFileName, relativePath, deleteTimes)
                    .Select(item => new DeletedFileWrapper(item.ContainerSourceFileName, item.FileUnit,
                        item.UserName, item.DeletedTime)).ToArray();
            }
        }


        /// <summary>
        /// Each match may switch the open part, which saves the one before it. The index entry
        /// removed is the one of the match's container, relative path (ignoring case) and delete
        /// time.
        /// </summary>
        public int Delete(string containerFileName, string relativePath, DateTime[] deleteTimes)
        {
            lock (_recyclerLocker)
            {
                var deletedUnits = Find(containerFileName, relativePath, deleteTimes);
                if (!deletedUnits.Any())
                    return 0;

                var deletedFilesCount = 0;
                foreach (RecyclingFileUnit deletedUnit in deletedUnits)
                {
                    // False means the entry is missing from the index or its part failed to load,
                    // which also drops that part's entries; either way the match is skipped.
                    if (LoadContainer(deletedUnit.ContainerSourceFileName, deletedUnit.FileUnit.RelativePath))
                    {
                        var deletedFile = WorkRecycleContainer.DeletedFiles.FirstOrDefault(f =>
                            f.FileUnit.RelativePath.Equals(deletedUnit.FileUnit.RelativePath,
                                StringComparison.InvariantCultureIgnoreCase));
                        if (deletedFile != null)
                        {
                            // Matching also on the exact delete time means that, of several
                            // deletions of the same path, only the matched one leaves the index.
                            RecyclingFileUnit recyclingFileUnit = _recycleFiles.FirstOrDefault(f =>
                                f.ContainerSourceFileName.Equals(deletedUnit.ContainerSourceFileName,
                                    StringComparison.InvariantCultureIgnoreCase) &&
                                f.DeletedTime == deletedUnit.DeletedTime &&
                                f.FileUnit.RelativePath.Equals(deletedUnit.FileUnit.RelativePath,
                                    StringComparison.InvariantCultureIgnoreCase));
                            if (recyclingFileUnit != null)
                            {
                                // The count adds whatever the part's own Delete reports for the
                                // caller's deleteTimes, not the number of index entries removed.
                                deletedFilesCount +=
                                    WorkRecycleContainer.Delete(deletedUnit.ContainerSourceFileName,
                                        recyclingFileUnit.FileUnit.RelativePath, deleteTimes);
                                _recycleFiles.Remove(recyclingFileUnit);
                                Modified = true;
                            }
                        }
                    }
                }

                if (deletedFilesCount > 0)
                    Modified = true;
                return deletedFilesCount;
            }
        }

        /// <summary>
        /// Same rules as the filter-based Delete, but entries come from wrappers returned by List
        /// or Get, and the index entry is matched by container and relative path.
        /// </summary>
        public int Delete(DeletedFileWrapper[] files)
        {
            if (files == null || !files.Any())
                return 0;

            var deletedFilesCount = 0;
            lock (_recyclerLocker)
            {
                foreach (DeletedFileWrapper deletedUnit in files)
                {
                    if (LoadContainer(deletedUnit.ContainerFileName, deletedUnit.FileUnit.RelativePath))
                    {
                        var deletedFile = WorkRecycleContainer.DeletedFiles.FirstOrDefault(f =>
                            f.FileUnit.RelativePath.Equals(deletedUnit.FileUnit.RelativePath,
                                StringComparison.InvariantCultureIgnoreCase));
                        if (deletedFile != null)
                        {
                            RecyclingFileUnit recyclingFileUnit = _recycleFiles.FirstOrDefault(f =>
                                f.ContainerSourceFileName.Equals(deletedUnit.ContainerFileName,
                                    StringComparison.InvariantCultureIgnoreCase) &&
                                f.FileUnit.RelativePath.Equals(deletedUnit.FileUnit.RelativePath,
                                    StringComparison.InvariantCultureIgnoreCase));
                            if (recyclingFileUnit != null)
                            {
                                deletedFilesCount += WorkRecycleContainer.Delete(deletedUnit);
                                _recycleFiles.Remove(recyclingFileUnit);
                                Modified = true;
                            }
                        }
                    }
                }

                if (deletedFilesCount > 0)
                    Modified = true;
                return deletedFilesCount;
            }
        }

        /// <summary>
        /// Unlike List, this opens each match's part and returns the stored wrapper with its
        /// content. Matches whose part cannot be loaded or lacks the path are left out. Opening the
        /// next part saves and drops the previous one, but wrappers already taken stay in the
        /// result.
        /// </summary>
        public DeletedFileWrapper[] Get(string containerFileName, string relativePath, DateTime[] deleteTimes)
        {
            lock (_recyclerLocker)
            {
                return Find(containerFileName, relativePath, deleteTimes)
                    .Select(fileUnit =>
                    {
                        if (!LoadContainer(fileUnit.ContainerSourceFileName, fileUnit.FileUnit.RelativePath))
                            return null;

                        return WorkRecycleContainer.DeletedFiles.FirstOrDefault(f =>
                            Path.GetFileName(f.ContainerFileName).Equals(
                                Path.GetFileName(fileUnit.ContainerSourceFileName),
                                StringComparison.InvariantCultureIgnoreCase) &&
                            f.FileUnit.RelativePath.Equals(fileUnit.FileUnit.RelativePath,
                                StringComparison.InvariantCultureIgnoreCase));
                    }).Where(u => u != null).ToArray();
            }
        }

        /// <summary>
        /// Files are placed in relative-path order. Each goes into the first part whose summed
        /// FileSize plus the new content length stays below the limit, otherwise into a new part.
        /// fileUnits and every Content must be non-null.
        /// </summary>
        public void Put(DeletedFileWrapper[] fileUnits)
        {
            var deletedFiles = fileUnits.OrderBy(f => f.FileUnit.RelativePath).ToList();

            lock (_recyclerLocker)
            {
                foreach (var deletedFile in deletedFiles)
                {
                    IGrouping<string, RecyclingFileUnit> freePartFile = DeletedFilesGroupedByParts.FirstOrDefault(u =>
                        u.Sum(f => f.FileSize) + deletedFile.FileUnit.Content.Length < MaxRecyclePartSize);

                    string partUnitFileName = freePartFile?.Key ?? GetFreeUnitFileName();

                    if (freePartFile != null)
                    {
                        // Any one entry of the part is enough to open it, since LoadContainer
                        // finds parts through container and path.
                        RecyclingFileUnit firstRecyclingUnitFile = freePartFile.First();
                        if (!LoadContainer(firstRecyclingUnitFile.ContainerSourceFileName,
                            firstRecyclingUnitFile.FileUnit.RelativePath))
                            throw new Exception(
                                $"Can`t load recycler-file (ContainerSourceFileName={firstRecyclingUnitFile.ContainerSourceFileName}, RelativePath={firstRecyclingUnitFile.FileUnit.RelativePath})!");

                        // The open part holds this change in memory until the next Save or part
                        // switch writes it.
                        WorkRecycleContainer.Put(new[] {deletedFile});
                    }
                    else
                    {
                        var recyclingContainer = new RecyclingContainer();
                        recyclingContainer.Put(new[] {deletedFile});
                        // A new part is written immediately and not kept open, so its file exists
                        // on disk before later lookups.
                        Exception exception = RecyclingContainer.Save(recyclingContainer, partUnitFileName, _logger);
                        if (exception != null)
                            throw exception;
                    }

                    // The constructor keeps only the file name, so a full path from
                    // GetFreeUnitFileName and a bare group key become the same kind of key.
                    _recycleFiles.Add(new RecyclingFileUnit(partUnitFileName, deletedFile.ContainerFileName,
                        deletedFile.FileUnit, deletedFile.UserName, deletedFile.DeletedTime));

                    Modified = true;
                    LastAccessTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Container names must match ignoring case, with null or empty meaning any. Relative paths
        /// must start with the given prefix, ignoring case. Delete times must equal one in
        /// deleteTimes: null skips that filter, while an empty array matches nothing. Sorting by
        /// part first keeps matches from one part together for Delete and Get.
        /// </summary>
        private RecyclingFileUnit[] Find(string containerFileName, string relativePath, DateTime[] deleteTimes)
        {
            LastAccessTime = DateTime.Now;

            lock (_recyclerLocker)
            {

                IEnumerable<RecyclingFileUnit> filtered = string.IsNullOrEmpty(containerFileName)
                    ? DeletedFiles
                    : DeletedFiles.Where(item =>
                        item.ContainerSourceFileName.Equals(containerFileName, StringComparison.InvariantCultureIgnoreCase));

                if (!string.IsNullOrEmpty(relativePath))
                {
                    filtered = filtered.Where(item =>
                        item.FileUnit.RelativePath.StartsWith(relativePath, StringComparison.InvariantCultureIgnoreCase));
                }

                if (deleteTimes != null)
                {
                    filtered = filtered.Where(item => deleteTimes.Any(timeItem => timeItem == item.DeletedTime));
                }

                return filtered
                    .OrderBy(f => f.ContainerRecycleFileName)
                    .ThenBy(f => f.ContainerSourceFileName)
                    .ThenBy(f => f.FileUnit.RelativePath)
                    .ToArray();
            }
        }

        #endregion

        #region Containers

        /// <summary>
        /// Save writes the index too when it has changed, so unloading flushes both the part and
        /// the index.
        /// </summary>
        private void UnloadContainer()
        {
            lock (_recyclerLocker)
            {
                LastAccessTime = DateTime.Now;
                if (WorkRecycleContainer != null)
                    Save();
            }
        }

        /// <summary>
        /// The open part is kept when it already holds the path for a container with the same file
        /// name; otherwise it is saved and dropped. Containers are compared by file name only,
        /// ignoring folders.
        /// </summary>
        private bool LoadContainer(string containerFileName, string relativePath)
        {
            lock (_recyclerLocker)
            {
                LastAccessTime = DateTime.Now;

                if (WorkRecycleContainer != null)
                {
                    var exists = WorkRecycleContainer.DeletedFiles.Any(f =>
                        Path.GetFileName(f.ContainerFileName)
                            .Equals(Path.GetFileName(containerFileName), StringComparison.InvariantCultureIgnoreCase) &&
                        f.FileUnit.RelativePath.Equals(relativePath, StringComparison.InvariantCultureIgnoreCase));

                    if (exists)
                        return true;

                    UnloadContainer();
                }

                RecyclingFileUnit recycleFileUnit = _recycleFiles.FirstOrDefault(f =>
                    Path.GetFileName(f.ContainerSourceFileName)
                        .Equals(Path.GetFileName(containerFileName), StringComparison.InvariantCultureIgnoreCase) &&
                    f.FileUnit.RelativePath.Equals(relativePath, StringComparison.InvariantCultureIgnoreCase));

                if (recycleFileUnit == null)
                    return false;

                string containerRecyclerFileName = System.IO.Path.Combine(RecyclePathName,
                    recycleFileUnit.ContainerRecycleFileName);
                WorkRecycleContainer = RecyclingContainer.Load(containerRecyclerFileName, _logger);
                // A part that fails to load loses all its index entries in memory, so later
                // lookups stop trying it.
                if (WorkRecycleContainer == null)
                {
                    IGrouping<string, RecyclingFileUnit> partOfRecycling = DeletedFilesGroupedByParts.FirstOrDefault(
                        p => p.Key == recycleFileUnit.ContainerRecycleFileName);
                    if (partOfRecycling != null)
                    {
                        foreach (RecyclingFileUnit fileUnit in partOfRecycling)
                            _recycleFiles.Remove(fileUnit);
                    }

                    return false;
                }

                WorkRecycleFileName = containerRecyclerFileName;

                return true;
            }
        }

        /// <summary>
        /// Returns a full path. With trash_0 and trash_1 in use, the next result is
        /// "trash_2.precycler" in the recycler folder; if the index range runs out, the result is
        /// an empty string.
        /// </summary>
        private string GetFreeUnitFileName()
        {
            lock (_recyclerLocker)
            {
                var fileIndex = 0;
                var fileName = string.Empty;
                while (fileIndex < int.MaxValue)
                {
                    var newFileName = $"{RecycleRootName}_{fileIndex++}{".precycler"}";
                    string newFilePath = System.IO.Path.Combine(RecyclePathName, newFileName);

                    // A name is taken only when the index does not use it and no file with that
                    // name exists on disk.
                    if (!_recycleFiles.Any(f => f.ContainerRecycleFileName.Equals(newFileName,
                            StringComparison.InvariantCultureIgnoreCase)) &&
                        !System.IO.File.Exists(newFilePath))
                    {
                        fileName = newFilePath;
                        break;
                    }
                }

                return fileName;
            }
        }

        #endregion
    }
}
