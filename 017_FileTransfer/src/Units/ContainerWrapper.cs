/*
 * Stores a set of files either as one container unit file or, once its content grows past 100 MB,
 * as several part files named root_n.punit plus an XML index (.units) that maps each relative path
 * to its part. IsSingleUnit picks the mode from the disk and the working file name, and most
 * public operations branch on it, handing single mode to the one loaded ContainerUnit. In split
 * mode only one part is held in memory at a time: LoadContainer saves the current part and loads
 * the part holding a requested path, _containerUnits keeps the index, and Modified marks the index
 * for rewriting on Save. Read must run before use, and Save or Dispose writes pending changes. An
 * instance lock guards the index and the loaded part, and a static lock makes the static Load,
 * Save and Restore helpers run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NLog;
using ElteBex.Xml;
using FileTransfer.Utils;

namespace FileTransfer.Units
{
    public class ContainerWrapper : IDisposable
    {
        #region - - - - - CONSTS - - - - -

        /// <summary>
        /// Shared by all instances, so the static Load, Save and Restore helpers run one at a time
        /// across every wrapper.
        /// </summary>
        private static readonly object StaticLocker = new object();

        /// <summary>
        /// Extension the whole container is moved to while Separate splits it; the backup is
        /// deleted on success and moved back on failure.
        /// </summary>
        private const string ContainerSaveExtension = ".saved";
        /// <summary>
        /// 104,857,600 bytes. Read and the instance Save split a single unit only when AllSize
        /// exceeds it, but the static Save splits when AllSize is not below it, so a unit of
        /// exactly this size is split only by the static Save. AddFileUnit uses it as the budget
        /// for each part.
        /// </summary>
        const int maxContainerPartSize = 1024 * 1024 * 100; // 100 Mb
        /// <summary>
        /// Element name of each index entry in the .units XML file, used both when writing and when
        /// reading it.
        /// </summary>
        const string xmlFileNode = "File";

        #endregion - - - - - CONSTS - - - - -

        #region - - - - - FIELDS - - - - -

        private DateTime _lastAccessTime;
        private readonly NLog.Logger _logger;
        /// <summary>
        /// Index used in split mode: one entry per stored file, naming the part file that holds it.
        /// It stays empty in single mode.
        /// </summary>
        private readonly List<ContainerFileUnit> _containerUnits = new List<ContainerFileUnit>();
        /// <summary>
        /// Guards the index, the loaded unit and the flags. Monitor locks are re-entrant, so the
        /// many methods that call each other while holding it do not deadlock.
        /// </summary>
        readonly object _containerLocker = new object();

        #endregion - - - - - FIELDS - - - - -

        #region - - - - - PROPERTIES - - - - -

        /// <summary>
        /// Index file beside the container, e.g. C:\d\box.unit gives C:\d\box.units. Read chooses
        /// split mode when this file exists.
        /// </summary>
        private string ContainerWrapperFileName
        {
            get { return Path.ChangeExtension(ContainerFileName, ".units"); }
        }

        /// <summary>
        /// File the loaded unit is written back to: the container itself in single mode, a part
        /// path in split mode, and empty after Separate or after Read of a split container.
        /// </summary>
        private string WorkContainerFileName { get; set; }

        /// <summary>
        /// Marks changes to the index only; content changes inside the loaded unit are tracked by
        /// that unit's own Modified flag.
        /// </summary>
        private bool Modified { get; set; }

        public string ContainerFileName { get; private set; }

        /// <summary>
        /// Directory holding the container, its index and all part files; part names from the index
        /// are combined with it.
        /// </summary>
        private string ContainerPathName
        {
            get { return Path.GetDirectoryName(ContainerFileName); }
        }

        /// <summary>
        /// Root used for part names, e.g. "box" for C:\d\box.unit, giving box_0.punit, box_1.punit
        /// and so on.
        /// </summary>
        private string ContainerRootName
        {
            get { return Path.GetFileNameWithoutExtension(ContainerFileName); }
        }

        public DateTime LastAccessTime
        {
            // Reports the later of this wrapper's own stamp and the loaded unit's stamp, so
            // activity inside the unit counts even when the wrapper itself was not touched.
            get 
            {
                return WorkContainerUnit != null && WorkContainerUnit.LastAccessTime > _lastAccessTime 
                    ? WorkContainerUnit.LastAccessTime 
                    : _lastAccessTime;
            }
            set
            {
                _lastAccessTime = value;
            }
        }

        public IGrouping<string, ContainerFileUnit>[] UnitFilesGroupedByParts
        {
            // Each key is a part file name and its items are the index entries stored in that
            // part. The array is a snapshot taken under the lock, so callers may change the index
            // while walking it.
            get
            {
                lock (_containerLocker)
                    return _containerUnits.GroupBy(f => f.ContainerFileName).ToArray();
            }
        }

        public FileUnit[] FileUnits
        {
            // In single mode these are the loaded unit's own FileUnit objects. In split mode they
            // are new copies built from the index with metadata only, so their Content is not
            // filled and changing them leaves the index as it is.
            get
            {
                lock (_containerLocker)
                    return IsSingleUnit
                        ? WorkContainerUnit?.FileUnits ?? new FileUnit[0]
                        : _containerUnits.Select(c => new FileUnit(c.RelativePath)
                        {
                            Attributes = c.Attributes,
                            CreationTime = c.CreationTime,
                            LastAccessTime = c.LastAccessTime,
                            LastWriteTime = c.LastWriteTime,
                        }).ToArray();
            }
        }

        private ContainerUnit WorkContainerUnit { get; set; }

        public bool IsSingleUnit
        {
            // True when the container file exists on disk or the working file is the container
            // file. Separate relies on this: it moves the file away and clears
            // WorkContainerFileName, which flips the mode to split so that Put routes the files
            // into parts.
            get
            {
                lock (_containerLocker)
                    return File.Exists(ContainerFileName) || string.Equals(ContainerFileName, WorkContainerFileName, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        #endregion - - - - - PROPERTIES - - - - -

        #region - - - - - Ctor(s) - - - - -

        /// <summary>
        /// Touches no files. Read must run before use, because the index of a split container is
        /// only loaded there and without it the wrapper lists no files. The logger may be null; the
        /// wrapper's own log calls use ?.
        /// </summary>
        public ContainerWrapper(string containerPath, Logger logger)
        {
            LastAccessTime = DateTime.Now;

            ContainerFileName = containerPath;
            _logger = logger;
        }

        /// <summary>
        /// Saves pending changes, so it can throw whatever Save throws and can split an oversized
        /// unit.
        /// </summary>
        public void Dispose()
        {
            Save();
        }

        #endregion - - - - - Ctor(s) - - - - -

        #region - - - - - Methods - - - - -

        /// <summary>
        /// An existing index file means split mode with no part loaded yet. Otherwise the container
        /// itself is loaded, or an empty unit is started when the container does not exist yet.
        /// </summary>
        public void Read()
        {
            lock (_containerLocker)
            {
                if (File.Exists(ContainerWrapperFileName))
                {
                    LoadXml();
                    WorkContainerUnit = null;
                    WorkContainerFileName = string.Empty;
                }
                else
                {
                    WorkContainerFileName = ContainerFileName;
                    LastAccessTime = DateTime.Now;

                    if (!File.Exists(ContainerFileName))
                    {
                        WorkContainerUnit = new ContainerUnit();
                        return;
                    }

                    WorkContainerUnit = ContainerUnit.Load(ContainerFileName, _logger);

                    // A single unit over the limit is split at once; Separate ends with Read,
                    // which then finds the new index and switches to split mode.
                    if (WorkContainerUnit.AllSize > maxContainerPartSize)
                    {
                        _logger?.Debug("! Separate '" + ContainerFileName + "' start.");
                        Separate();
                    }
                }
            }
        }

        /// <summary>
        /// The container is first moved to the .saved backup and the working state is cleared, so
        /// IsSingleUnit turns false and Put fills parts through AddFileUnit. On success the backup
        /// is deleted, and Save followed by Read writes and reloads the index. On an error in the
        /// try block the index is emptied, the index file deleted, and the old unit and container
        /// file restored, leaving the instance in single mode.
        /// </summary>
        private void Separate()
        {
            var list = WorkContainerUnit.FileUnits
                    .OrderBy(f => f.RelativePath)
                    .ToList();

            // The whole size is checked against free space before anything is written to parts.
            var capacity = WorkContainerUnit.AllSize;
            var saveFileName = Path.ChangeExtension(ContainerFileName, ContainerSaveExtension);

            if (File.Exists(ContainerFileName))
                FileService.FileMove(ContainerFileName, saveFileName, _logger);

            var oldContainer = WorkContainerUnit;
            WorkContainerUnit = null;
            WorkContainerFileName = string.Empty;

            // Set before Put so that the index written later counts as changed.
            Modified = true;

            try
            {
                Host.CheckFreeSpace(ContainerFileName, capacity);
                Put(list.ToArray());

                FileService.DeleteFile(saveFileName, _logger);
            }
            catch (Exception exc)
            {
                _logger?.Error("Separate: " + exc.Message);

                _containerUnits.Clear();
                if (File.Exists(ContainerWrapperFileName))
                    FileService.DeleteFile(ContainerWrapperFileName, _logger);
                WorkContainerUnit = oldContainer;
                WorkContainerFileName = ContainerFileName;

                if (File.Exists(saveFileName))
                    FileService.FileMove(saveFileName, ContainerFileName, _logger);

                Modified = false;
                LastAccessTime = DateTime.Now;

                return;
            }

            Modified = true;
            LastAccessTime = DateTime.Now;

            _logger?.Debug("! Separated " + ContainerFileName + ".");

            // Save writes the last loaded part and the index; Read then drops the loaded part and
            // reloads the index from the new file.
            Save();
            Read();
        }

        /// <summary>
        /// A failure of ContainerUnit.Save comes back as an exception object and is thrown here. In
        /// single mode an oversized unit is split instead of only being saved; in split mode the
        /// index is rewritten only when Modified. UnloadContainer calls this, so the index is also
        /// written whenever another part is loaded while index changes are pending.
        /// </summary>
        public void Save()
        {
            LastAccessTime = DateTime.Now;
            
            lock (_containerLocker)
            {
                if (WorkContainerUnit != null && WorkContainerUnit.Modified)
                {
                    var result = ContainerUnit.Save(WorkContainerUnit, WorkContainerFileName, _logger);
                    if (result != null)
                        throw result;
                }

                if (IsSingleUnit)
                {
                    if (WorkContainerUnit != null && WorkContainerUnit.AllSize > maxContainerPartSize)
                    {
                        _logger?.Debug("! Separate on saving '" + ContainerFileName + "' start.");
                        Separate();
                        // Separate ends by calling Save and Read itself, so the flag reset below
                        // is not needed on this path.
                        return;
                    }
                }
                else
                {
                    if (Modified)
                        SaveXml();
                }

                Modified = false;
                LastAccessTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Replaces the whole index with the given entries and writes it at once; the part files
        /// are neither checked nor touched.
        /// </summary>
        public void SetList(List<ContainerFileUnit> resultList)
        {
            lock (_containerLocker)
            {
                _containerUnits.Clear();
                _containerUnits.AddRange(resultList);
                SaveXml();
            }
        }

        /// <summary>
        /// Entries are written sorted by part name and then by path. An entry is skipped when
        /// XmlWritingService.WriteProperties returns false. A failure while writing the file is
        /// logged and rethrown unchanged.
        /// </summary>
        private void SaveXml()
        {
            LastAccessTime = DateTime.Now;
            lock (_containerLocker)
            {
                var root = new XElement("root");

                var fileList = _containerUnits
                    .OrderBy(u => u.ContainerFileName)
                    .ThenBy(u => u.RelativePath)
                    .ToArray();

                foreach (var f in fileList)
                {
                    var element = new XElement(xmlFileNode);
                    if (XmlWritingService.WriteProperties(f, element))
                        root.Add(element);
                }

                try
                {
                    FileService.CheckFileNotLocked(ContainerWrapperFileName, FileService.MaxAttemptOnSave);
                    XmlWritingService.SaveXml2File(root, ContainerWrapperFileName);
                }
                catch (Exception exc)
                {
                    _logger?.Error(string.Format("Save {0} failed: {1}", ContainerWrapperFileName, exc.InnerException));
                    throw;
                }
            }
        }

        /// <summary>
        /// The index is cleared first, so a failed read leaves it empty. Any error while checking,
        /// loading or parsing the file is rethrown as a FormatException that carries the original
        /// message.
        /// </summary>
        private void LoadXml()
        {
            lock (_containerLocker)
            {
                _containerUnits.Clear();
                try
                {
                    FileService.CheckFileNotLocked(ContainerWrapperFileName, FileService.MaxAttemptOnOpen);
                    var document = XmlReadingService.LoadFromFile(ContainerWrapperFileName);
                    foreach (var entityElement in XmlHelper.ElementsByLocalName(document, xmlFileNode))
                    {
                        var fileUnit = new ContainerFileUnit();
                        XmlReadingService.InitProperties(fileUnit, entityElement);
                        _containerUnits.Add(fileUnit);
                    }
                }
                catch (Exception exc)
                {
                    throw new FormatException(ContainerWrapperFileName + " file has the wrong format:" + Environment.NewLine + exc.Message);
                }

                LastAccessTime = DateTime.Now;
            }
        }

        #region - - - - - Static - - - - -

        /// <summary>
        /// Opens the container whose file is fileName with its extension changed to .unit, with no
        /// logger. Returns null only when Read ends in single mode with no unit loaded; a container
        /// file that does not exist still gives a wrapper over an empty unit.
        /// </summary>
        public static ContainerWrapper Load(string fileName)
        {
            lock (StaticLocker)
            {
                var wrapper = new ContainerWrapper(Path.ChangeExtension(fileName, ".unit"), null);
                wrapper.Read();
                return wrapper.IsSingleUnit && wrapper.WorkContainerUnit == null ? null : wrapper;
            }
        }

        /// <summary>
        /// Writes the unit under fileName with its extension changed to .unit and reports a failure
        /// as a returned exception instead of throwing it. A unit below the part limit is saved as
        /// one file; otherwise a temporary wrapper whose working file is that path runs Separate,
        /// which writes parts and an index beside it.
        /// </summary>
        public static Exception Save(ContainerUnit container, string fileName, object logger = null)
        {
            string containerWrapperFileName = Path.ChangeExtension(fileName, ".unit");
            lock (StaticLocker)
            {
                var wrapper = new ContainerWrapper(containerWrapperFileName, null)
                {
                    WorkContainerFileName = containerWrapperFileName,
                    WorkContainerUnit = container,
                };

                // E.g. a 50 MB unit is saved directly, while a 120 MB one goes through Separate.
                if (wrapper.WorkContainerUnit.AllSize < maxContainerPartSize)
                    return ContainerUnit.Save(container, containerWrapperFileName, logger as NLog.Logger);

                // Separate catches the errors of its own try block without rethrowing them; this
                // catch receives errors from its backup move and from its closing Save and Read.
                try
                {
                    wrapper.Separate();
                    return null;
                }
                catch (Exception exc)
                {
                    (logger as NLog.Logger)?.Error(string.Format("Wrapper Save: {0}", exc));
                    return exc;
                }
            }
        }

        /// <summary>
        /// Writes every listed file under directoryPath and then copies its times and attributes
        /// from the listing. Any exception ends the loop and is returned; files already written
        /// stay on disk.
        /// </summary>
        public static Exception Restore(ContainerWrapper containerWrapper, string directoryPath)
        {
            var directoryInfo = new DirectoryInfo(directoryPath);
            lock (StaticLocker)
            {
                try
                {
                    if (!directoryInfo.Exists)
                        directoryInfo.Create();

                    foreach (var fileUnit in containerWrapper.FileUnits)
                    {
                        // Each relative path is resolved against the target directory, and an
                        // entry that resolves outside it, e.g. "..\x.txt", is skipped.
                        string filePath = Path.GetFullPath(Path.Combine(directoryInfo.FullName, fileUnit.RelativePath));
                        if (!IsInsideDirectory(directoryInfo.FullName, filePath))
                            continue;

                        string fileDirectory = Path.GetDirectoryName(filePath);

                        if(!Directory.Exists(fileDirectory))
                            Directory.CreateDirectory(fileDirectory);

                        // In single mode the listed units come from the loaded unit and their
                        // Content is written. In split mode the listing holds metadata only, so
                        // the part holding the path is loaded and the content is taken from its
                        // stored unit. Files whose part or entry is missing are skipped.
                        if (containerWrapper.IsSingleUnit)
                        {
                            File.WriteAllBytes(filePath, fileUnit.Content);
                        }
                        else
                        {
                            if (!containerWrapper.LoadContainer(fileUnit.RelativePath))
                                continue;

                            var c = containerWrapper.WorkContainerUnit.FileUnits.FirstOrDefault(f =>
                                string.Equals(f.RelativePath, fileUnit.RelativePath, StringComparison.InvariantCultureIgnoreCase));
                            if (c == null)
                                continue;

                            File.WriteAllBytes(filePath, c.Content);
                        }
                       
                        File.SetCreationTime(filePath, fileUnit.CreationTime);
                        File.SetLastAccessTime(filePath, fileUnit.LastAccessTime);
                        File.SetLastWriteTime(filePath, fileUnit.LastWriteTime);
                        File.SetAttributes(filePath, fileUnit.Attributes);
                    }

                    return null;
                }
                catch (Exception exc)
                {
                    return exc;
                }
            }
        }

        /// <summary>
        /// A separator is appended to the root before the prefix test, so C:\out does not count
        /// C:\outer\a.txt as inside it. Case is ignored.
        /// </summary>
        private static bool IsInsideDirectory(string directoryPath, string filePath)
        {
            string root = directoryPath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? directoryPath
                : directoryPath + Path.DirectorySeparatorChar;
            return filePath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        #endregion - - - - - Static - - - - -

        #region - - - - - Service - - - - -

        /// <summary>
        /// Removes the container from disk: the single file, or else every part named in the index
        /// followed by the index file.
        /// </summary>
        public void Delete()
        {
            lock (_containerLocker)
            {
                // Unsaved changes are dropped too, so a later Save or Dispose does not write the
                // deleted container again.
                Modified = false;
                WorkContainerUnit = null;
                // Tested after the loaded unit is dropped, so here single mode depends only on the
                // file existing or on the working file name still equalling the container.
                if (IsSingleUnit)
                {
                    FileService.DeleteFile(ContainerFileName, _logger);
                    return;
                }

                foreach (var groupedFileUnits in UnitFilesGroupedByParts)
                {
                    FileService.DeleteFile(Path.Combine(ContainerPathName, groupedFileUnits.Key), _logger);
                }

                _containerUnits.Clear();

                FileService.DeleteFile(ContainerWrapperFileName, _logger);
            }
        }

        /// <summary>
        /// Moves the container to replaceRelativePath + ".unit" in the container directory. In
        /// split mode each part is moved to a fresh name built from the new root, its index entries
        /// are pointed at that name, and the index file is moved. Setting Modified makes the next
        /// Save rewrite the index with the new part names.
        /// </summary>
        public void Rename(string replaceRelativePath)
        {
            lock (_containerLocker)
            {
                string replaceContainerFileName = Path.Combine(ContainerPathName, replaceRelativePath + ".unit");

                if (IsSingleUnit)
                {
                    FileService.FileMove(ContainerFileName, replaceContainerFileName, _logger);
                    if (string.Equals(WorkContainerFileName, ContainerFileName, StringComparison.InvariantCultureIgnoreCase))
                        WorkContainerFileName = replaceContainerFileName;
                    ContainerFileName = replaceContainerFileName;
                    return;
                }

                // Taken before ContainerFileName changes, because ContainerWrapperFileName is
                // derived from it.
                string oldUnitsFileName = ContainerWrapperFileName;
                ContainerFileName = replaceContainerFileName;

                foreach (var groupedFileUnits in UnitFilesGroupedByParts)
                {
                    string sourceUnitFileName = Path.Combine(ContainerPathName, groupedFileUnits.Key);
                    // The new root differs from the old part names, so the names start at
                    // root_0.punit and count up as moved parts take them.
                    string destinationUnitFileName = GetFreeUnitFileName();

                    FileService.FileMove(sourceUnitFileName, destinationUnitFileName, _logger);

                    foreach (var file in groupedFileUnits)
                    {
                        file.ContainerFileName = Path.GetFileName(destinationUnitFileName);
                    }
                }

                FileService.FileMove(oldUnitsFileName, ContainerWrapperFileName, _logger);
                Modified = true;
            }
        }

        /// <summary>
        /// In single mode returns the loaded unit itself, reading it first when needed. In split
        /// mode builds a new unit bound to no file: each part is loaded in turn through one of its
        /// paths and its files are copied in.
        /// </summary>
        public ContainerUnit LoadAll()
        {
            lock (_containerLocker)
            {
                if (IsSingleUnit)
                {
                    if(WorkContainerUnit == null)
                        Read();

                    // Read may have split an oversized unit, in which case the split branch below
                    // runs instead.
                    if (IsSingleUnit)
                        return WorkContainerUnit;
                }

                var containerUnit = new ContainerUnit();
                foreach (var groupedFileUnits in UnitFilesGroupedByParts)
                {
                    if (!LoadContainer(groupedFileUnits.First().RelativePath))
                        continue;

                    containerUnit.PutRange(WorkContainerUnit.FileUnits);
                }

                return containerUnit;
            }
        }

        /// <summary>
        /// Uses Find without prefix matching, so the result is the named document and its related
        /// files, returned as metadata copies sorted by path.
        /// </summary>
        public FileUnit[] List(string relativePath)
        {
            lock (_containerLocker)
            {
                var result = Find(relativePath, false);
                if (result == null)
                    return new FileUnit[0];

                LastAccessTime = DateTime.Now;

                return result
                    .Select(item => new FileUnit(item.RelativePath)
                    {
                        Attributes = item.Attributes,
                        CreationTime = item.CreationTime,
                        LastAccessTime = item.LastAccessTime,
                        LastWriteTime = item.LastWriteTime,
                    })
                    .OrderBy(f => f.RelativePath)
                    .ToArray();
            }
        }

        /// <summary>
        /// Renames every file whose path starts with searchRelativePath; each new path is
        /// replaceRelativePath plus the rest of the old path, e.g. "a\" to "b\" turns "a\x.tx" into
        /// "b\x.tx". Returns -1 when a new path clashes with another file or with another new path,
        /// and otherwise the number of files renamed.
        /// </summary>
        public int Rename(string searchRelativePath, string replaceRelativePath)
        {
            lock (_containerLocker)
            {
                if (IsSingleUnit)
                {
                    if (WorkContainerUnit == null)
                        Read();

                    if (IsSingleUnit)
                        return WorkContainerUnit == null ? 0 : WorkContainerUnit.Rename(searchRelativePath, replaceRelativePath);
                }

                int count = 0;

                var renamedUnits = Find(searchRelativePath, true);
                var except = FileUnits.Except(renamedUnits).ToArray();

                var renamedRelativePaths = renamedUnits.Select(item => item.RelativePath).ToArray();
                for (int i = 0; i < renamedRelativePaths.Length; i++)
                {
                    renamedRelativePaths[i] = replaceRelativePath + renamedRelativePaths[i].Remove(0, searchRelativePath.Length);
                    // A clash with a path in except returns before any part is touched. The
                    // comparison here is case-sensitive.
                    if (!except.All(item => item.RelativePath != renamedRelativePaths[i]))
                    {
                        LastAccessTime = DateTime.Now;
                        return -1;
                    }
                }

                // Two matched files that map to the same new path also end the whole rename with
                // -1.
                if(renamedRelativePaths.GroupBy(item => item).Any(group => group.Count() > 1))
                {
                    LastAccessTime = DateTime.Now;
                    return -1;
                }

                for (int i = 0; i < renamedRelativePaths.Length; i++)
                {
                    // Paths that stay the same, e.g. when search and replace are equal, are
                    // skipped.
                    if(renamedUnits[i].RelativePath == renamedRelativePaths[i])
                        continue;

                    if(!LoadContainer(renamedUnits[i].RelativePath))
                        continue;

                    var fileInfo = _containerUnits.FirstOrDefault(f => string.Equals(f.RelativePath, renamedUnits[i].RelativePath, StringComparison.InvariantCultureIgnoreCase));
                    if(fileInfo == null)
                        continue;

                    // Only this file is renamed in its part, so the next file of the same part is
                    // still found under its old path and its index entry is updated too.
                    int result = WorkContainerUnit.Rename(renamedUnits[i].RelativePath, renamedRelativePaths[i]);

                    // The index entry is changed only when the part reports a rename, so the index
                    // and the part keep the same path.
                    if (result <= 0)
                        continue;

                    count += result;
                    fileInfo.ReplacePath(renamedRelativePaths[i]);
                    fileInfo.LastWriteTime = DateTime.Now;
                }

                if (count > 0)
                    Modified = true;

                return count;
            }
        }

        /// <summary>
        /// Deletes every file whose path starts with relativePath and returns the count the parts
        /// report. In single mode the loaded unit does this; in split mode each file's part is
        /// loaded, the file removed from it, and its index entry dropped.
        /// </summary>
        public int Delete(string relativePath)
        {
            if (IsSingleUnit)
            {
                lock (_containerLocker)
                {
                    if (WorkContainerUnit == null)
                        Read();
                    if (IsSingleUnit)
                        return WorkContainerUnit == null ? 0 : WorkContainerUnit.Delete(relativePath);
                }
            }

            lock (_containerLocker)
            {
                int result = 0;
                var deletedFiles = Find(relativePath, true);
                if (!deletedFiles.Any())
                    return 0;

                foreach (var deletedUnit in deletedFiles)
                {
                    if (!LoadContainer(deletedUnit.RelativePath))
                        continue;

                    var fileUnit = WorkContainerUnit.fileUnits.FirstOrDefault(f =>
                        string.Equals(f.RelativePath, deletedUnit.RelativePath, StringComparison.InvariantCultureIgnoreCase));
                    if(fileUnit == null)
                        continue;

                    var containerFileInfo = _containerUnits.FirstOrDefault(f =>
                        string.Equals(f.RelativePath, deletedUnit.RelativePath, StringComparison.InvariantCultureIgnoreCase));
                    if(containerFileInfo == null)
                        continue;

                    result += WorkContainerUnit.DeleteFileUnit(deletedUnit.RelativePath);
                    _containerUnits.Remove(containerFileInfo);
                    // The part's change is written when another part is loaded or on Save; this
                    // flag makes the index be rewritten as well.
                    Modified = true;
                }

                return result;
            }
        }

        /// <summary>
        /// Returns stored files with their content. In split mode every match loads its own part,
        /// so matches spread over several parts cause repeated saves and loads; matches whose part
        /// or entry is missing are left out.
        /// </summary>
        public FileUnit[] Get(string relativePath, bool startsWith)
        {
            lock (_containerLocker)
            {
                if (IsSingleUnit)
                {
                    if (WorkContainerUnit == null)
                        Read();

                    if (IsSingleUnit)
                        return WorkContainerUnit?.Get(relativePath, startsWith) ?? new FileUnit[0];
                }

                return Find(relativePath, startsWith)
                    .Select(fileUnit =>
                    {
                        var filePath = fileUnit.RelativePath;
                        return !LoadContainer(filePath)
                            ? null
                            : WorkContainerUnit.fileUnits.FirstOrDefault(f => string.Equals(f.RelativePath, filePath, StringComparison.InvariantCultureIgnoreCase));
                    })
                    .Where(u => u != null)
                    .ToArray();
            }
        }

        /// <summary>
        /// Adds or replaces files and returns the number passed in, not the number stored. In split
        /// mode a .tx file and its _custom.xml share a part: pairs in this batch are placed
        /// together, a lone _custom.xml joins the part of an already indexed .tx, and all other
        /// files go to the first part with room.
        /// </summary>
        public int Put(FileUnit[] aFileUnits)
        {
            lock (_containerLocker)
            {
                if (IsSingleUnit)
                {
                    if (WorkContainerUnit == null)
                        Read();

                    if (IsSingleUnit)
                        return WorkContainerUnit == null ? 0 : WorkContainerUnit.PutRange(aFileUnits);
                }

                var firstUnitFiles = aFileUnits
                    .Where(f => f.RelativePath.ToLower().EndsWith(".tx", StringComparison.InvariantCultureIgnoreCase) || 
                        f.RelativePath.ToLower().EndsWith("_custom.xml", StringComparison.InvariantCultureIgnoreCase))
                    .ToList();

                // _custom.xml files whose .tx is not in this batch; those whose .tx is in the
                // batch are placed by the .tx loop below.
                var customFiles = aFileUnits
                    .Where(f => firstUnitFiles.Any(u => u == f)
                        && f.RelativePath.EndsWith("_custom.xml", StringComparison.InvariantCultureIgnoreCase)
                        && firstUnitFiles.All(u => !u.RelativePath.Equals(f.RelativePath.Replace("_custom.xml", ".tx"))))
                    .OrderBy(f => f.RelativePath)
                    .ToList();
                // Everything that is neither a .tx nor a _custom.xml file.
                var otherFiles = aFileUnits
                    .Where(f => firstUnitFiles.All(u => u != f) && customFiles.All(u => u != f))
                    .OrderBy(f => f.RelativePath)
                    .ToList();

                // E.g. for the batch a\doc.tx and a\doc_custom.xml, doc.tx goes to the first part
                // with room, say box_0.punit, and the returned part name sends doc_custom.xml
                // there too.
                foreach (var fileUnit in firstUnitFiles.Where(f => f.RelativePath.ToLower().EndsWith(".tx", StringComparison.InvariantCultureIgnoreCase)).ToList())
                {
                    var txContainer = AddFileUnit(fileUnit, string.Empty);

                    var xmlRelativePath = Path.Combine(Path.GetDirectoryName(fileUnit.RelativePath), Path.GetFileNameWithoutExtension(fileUnit.RelativePath) + "_custom.xml");
                    var xmlFileUnit = firstUnitFiles.FirstOrDefault(f => f.RelativePath.ToLower().Equals(xmlRelativePath.ToLower(), StringComparison.InvariantCultureIgnoreCase));
                    if (xmlFileUnit != null)
                        AddFileUnit(xmlFileUnit, txContainer);
                }

                foreach (var fileUnit in customFiles)
                {
                    var txPath = fileUnit.RelativePath.Replace("_custom.xml", ".tx");
                    var txContainer = _containerUnits.FirstOrDefault(f => string.Equals(f.RelativePath, txPath, StringComparison.InvariantCultureIgnoreCase));
                    // Without an indexed .tx the part is chosen by size, like any other file.
                    AddFileUnit(fileUnit, txContainer == null ? string.Empty : Path.Combine(ContainerPathName, txContainer.ContainerFileName));
                }

                foreach (var fileUnit in otherFiles)
                {
                    AddFileUnit(fileUnit, string.Empty);
                }

                LastAccessTime = DateTime.Now;
                return aFileUnits.Length;
            }
        }

        /// <summary>
        /// Single mode hands the search to the loaded unit. In split mode an empty path lists all
        /// files, startsWith does a case-insensitive prefix match, and otherwise a file matches
        /// when its path starts with relativePath and its name starts with the last segment of that
        /// path.
        /// </summary>
        private FileUnit[] Find(string relativePath, bool startsWith)
        {
            LastAccessTime = DateTime.Now;
            lock (_containerLocker)
            {
                if (IsSingleUnit)
                {
                    if (WorkContainerUnit == null)
                        Read();

                    if (IsSingleUnit)
                        return WorkContainerUnit?.Find(relativePath, startsWith) ?? new FileUnit[0];
                }

                if (string.IsNullOrEmpty(relativePath))
                    return FileUnits.ToArray();

                if (startsWith)
                    return FileUnits.Where(item => item.RelativePath.StartsWith(relativePath, StringComparison.InvariantCultureIgnoreCase)).ToArray();

                // E.g. "a\doc" gives "doc", which matches a\doc.tx and a\doc_custom.xml but also
                // a\document.txt. A path made only of separators leaves no segment, and Last
                // throws InvalidOperationException.
                var documentName = relativePath.Split(new[] { Path.DirectorySeparatorChar, '/' }, StringSplitOptions.RemoveEmptyEntries)
                    .Last(p => !string.IsNullOrEmpty(p));

                return FileUnits.Where(item =>
                {
                    // Stored paths are changed to the platform separator before comparing;
                    // relativePath itself is left as given.
                    string itemRelativePath = item.RelativePath.Replace('/', Path.DirectorySeparatorChar);

                    string itemName = Path.GetFileName(itemRelativePath);

                    return itemRelativePath.StartsWith(relativePath, StringComparison.InvariantCultureIgnoreCase) && (itemName.StartsWith(documentName ?? "", StringComparison.InvariantCultureIgnoreCase) || itemName.StartsWith(documentName + "_custom.", StringComparison.InvariantCultureIgnoreCase));
                }).ToArray();
            }
        }

        /// <summary>
        /// Stores one file in split mode and returns the part name it went to. A file already
        /// indexed under the same path is first deleted from its part and its entry removed, so Put
        /// replaces it instead of adding a second copy.
        /// </summary>
        private string AddFileUnit(FileUnit fileUnit, string requiredUnitFileName)
        {
            lock (_containerLocker)
            {
                var oldContainerFileUnit = _containerUnits.FirstOrDefault(f => string.Equals(f.RelativePath, fileUnit.RelativePath, StringComparison.InvariantCultureIgnoreCase));
                if (oldContainerFileUnit != null)
                {
                    if (!LoadContainer(oldContainerFileUnit.RelativePath))
                        throw new Exception("Can`t load unit-file (" + oldContainerFileUnit.RelativePath + ")!");

                    var oldFileUnit = WorkContainerUnit.FileUnits.FirstOrDefault(f => string.Equals(f.RelativePath, fileUnit.RelativePath, StringComparison.InvariantCultureIgnoreCase));
                    if (oldFileUnit != null)
                        WorkContainerUnit.Delete(oldFileUnit.RelativePath);

                    _containerUnits.Remove(oldContainerFileUnit);
                    Modified = true;
                    LastAccessTime = DateTime.Now;
                }


                // Without a required part, the first part whose indexed sizes plus this content
                // stay under the limit is used, so 95 MB plus 10 MB is rejected. With one, the
                // part whose key equals its file name is used whatever its size, and First throws
                // if no such part exists.
                var grouped = string.IsNullOrEmpty(requiredUnitFileName)
                    ? UnitFilesGroupedByParts.FirstOrDefault(u => u.Sum(f => f.FileSize) + fileUnit.Content.Length < maxContainerPartSize)
                    : UnitFilesGroupedByParts.First(u => u.Key == Path.GetFileName(requiredUnitFileName));

                // When no part fits, a new part name is taken and the file is written there at
                // once as a one-file unit, so a file larger than the limit always gets a part of
                // its own.
                string containerFileName = grouped != null ? grouped.Key : GetFreeUnitFileName();
                if (grouped != null)
                {
                    // LoadContainer returns at once when the loaded part already holds the group's
                    // first path, so a part is only saved and swapped when a different one is
                    // needed.
                    if (WorkContainerUnit == null || !string.Equals(containerFileName, WorkContainerFileName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!LoadContainer(grouped.First().RelativePath))
                            throw new Exception("Can`t load unit-file (" + grouped.First().RelativePath + ")!");
                    }

                    // The loaded part changes in memory only; it is written when it is swapped out
                    // or on Save.
                    WorkContainerUnit.Put(new[] { fileUnit });
                }
                else
                {
                    var result = ContainerUnit.Save(ContainerUnit.Create(new[] { fileUnit }), containerFileName, _logger);
                    if (result != null)
                        throw result;
                }

                _containerUnits.Add(new ContainerFileUnit(containerFileName, fileUnit));
                Modified = true;
                LastAccessTime = DateTime.Now;

                return containerFileName;
            }
        }

        /// <summary>
        /// Saves the loaded unit, which in split mode also writes a modified index, and then drops
        /// it.
        /// </summary>
        private void UnloadContainer()
        {
            lock (_containerLocker)
            {
                LastAccessTime = DateTime.Now;
                if (WorkContainerUnit == null)
                    return;

                Save();
                WorkContainerUnit = null;
            }
        }

        /// <summary>
        /// Makes the part holding relativePath the loaded unit. When the loaded unit already
        /// contains the path nothing is read; otherwise the current unit is saved and dropped
        /// first, so after a false return no unit is loaded. Returns false when the path is not
        /// indexed or its part file is missing.
        /// </summary>
        public bool LoadContainer(string relativePath)
        {
            lock (_containerLocker)
            {
                LastAccessTime = DateTime.Now;

                if (WorkContainerUnit != null)
                {
                    if (WorkContainerUnit.FileUnits.Any(f => string.Equals(f.RelativePath, relativePath, StringComparison.InvariantCultureIgnoreCase)))
                        return true;

                    UnloadContainer();
                }

                var currentContainerUnit = _containerUnits.FirstOrDefault(f => string.Equals(f.RelativePath, relativePath, StringComparison.InvariantCultureIgnoreCase));
                if (currentContainerUnit == null)
                    return false;

                string containerFileName = Path.Combine(ContainerPathName, currentContainerUnit.ContainerFileName);
                if (!File.Exists(containerFileName))
                    return false;

                WorkContainerUnit = ContainerUnit.Load(containerFileName, _logger);
                WorkContainerFileName = containerFileName;
                LastAccessTime = DateTime.Now;

                return true;
            }
        }

        /// <summary>
        /// Returns the full path of the first root_n.punit name, counting n from 0, that no index
        /// entry uses or that is absent from disk; a name that is both listed and present is
        /// skipped. Returns an empty string if no name is found.
        /// </summary>
        private string GetFreeUnitFileName()
        {
            lock (_containerLocker)
            {
                int index = 0;
                string result = string.Empty;
                while (index < Int32.MaxValue)
                {
                    string partFileName = string.Format("{0}_{1}{2}", ContainerRootName, index++, ".punit");

                    string testPath = Path.Combine(ContainerPathName, partFileName);
                    if (!_containerUnits.Any(f => string.Equals(Path.GetFileName(f.ContainerFileName), partFileName, StringComparison.InvariantCultureIgnoreCase)) ||
                        !File.Exists(testPath))
                    {
                        result = testPath;
                        break;
                    }
                }

                return result;
            }
        }
        #endregion - - - - - Service - - - - -

        #endregion - - - - - Methods - - - - -
    }
}
