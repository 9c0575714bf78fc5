/*
 * Keeps a cache of container files stored under one folder, plus a single recycle-bin file beside
 * that folder, and serves list, get, put, rename, delete and restore requests against them. Every
 * public operation takes one shared lock, then loads or reuses the cached container named by the
 * caller and works on it. Put, Rename and Delete save the container straight away. Delete copies
 * removed entries into the bin first, unless the folder has the fixed broadcast name, which turns
 * the bin off. A one-shot timer, rearmed after each run, saves and drops any container or bin that
 * has been idle longer than the configured lifetime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using FileTransfer.AbstractLayer;
using FileTransfer.Recycle;
using FileTransfer.Units;
using FileTransfer.Utils;
using NLog;

namespace FileTransfer
{
    /// <summary>
    /// Must be disposed so the timer stops and the cached containers are released. The constructor
    /// is internal, so instances come from code inside this assembly.
    /// </summary>
    public class ContainerManager : IDisposable
    {
        private readonly Timer _cacheTimer;
        /// <summary>
        /// Guards both _containerCache and _recycler, and the timer thread and request threads all
        /// take it. A C# lock is reentrant, so helpers that lock again while a public method
        /// already holds the lock do not deadlock.
        /// </summary>
        private readonly object _containerLocker = new object();
        private readonly List<ContainerWrapper> _containerCache = new List<ContainerWrapper>();
        /// <summary>
        /// Idle time in milliseconds, counted from LastAccessTime, after which a cached container
        /// or the bin is saved and dropped.
        /// </summary>
        private readonly int _containerUnitLifetime;
        /// <summary>
        /// Timer period in milliseconds. It is also the back-off sleep after a failed save.
        /// </summary>
        private readonly int _cacheFlushInterval;
        public string ContainersPath { get; }
        private readonly string _recyclerPath;
        private readonly Logger _logger;
        private bool _isDisposed;
        /// <summary>
        /// Opened lazily by GetRecycler. The timer sets it back to null after saving it, so the
        /// next use reopens it from _recyclerPath.
        /// </summary>
        private RecyclingWrapper _recycler;
        /// <summary>
        /// True for the broadcast folder. The recycler methods then return empty results or 0, and
        /// deletes remove entries outright.
        /// </summary>
        private readonly bool _removeForever;
        internal ContainerManager(string containersPath, int containerUnitLifetime, int cacheFlushInterval, Logger logger)
        {
            ContainersPath = containersPath;

            var directory = new DirectoryInfo(ContainersPath);
            if (!directory.Exists)
                directory.Create();

            _removeForever = directory.Name == "eBroadcast";

            // The bin lives in a "Recyclers" folder next to the containers folder. For example,
            // containers at D:\data\Inbox give a bin at D:\data\Recyclers\Inbox.recycler.
            var recyclerDirectory = Path.Combine(directory.Parent.FullName, "Recyclers");
            if (!Directory.Exists(recyclerDirectory))
                Directory.CreateDirectory(recyclerDirectory);

            _recyclerPath = Path.Combine(recyclerDirectory, directory.Name + ".recycler");

            // A broadcast folder never uses a bin, so any leftover bin file is removed at
            // start-up.
            if (_removeForever && File.Exists(_recyclerPath))
                FileService.DeleteFile(_recyclerPath, logger, "Broadcast recycle file", false);

            _containerUnitLifetime = containerUnitLifetime;
            _cacheFlushInterval = cacheFlushInterval;
            _logger = logger;
            // AutoReset false makes the timer fire only once per Start. CacheTimer_Elapsed
            // restarts it at its end, so two flush runs never overlap even when a save is slow.
            _cacheTimer = new Timer(cacheFlushInterval) { AutoReset = false };
            _cacheTimer.Elapsed += CacheTimer_Elapsed;
            _cacheTimer.Start();
        }

        public void Dispose()
        {
            // The flag is set before taking the lock, so a second call returns at once. A timer
            // run that finishes later sees the flag and does not rearm.
            if (_isDisposed)
                return;
            _isDisposed = true;

            lock (_containerLocker)
            {
                _cacheTimer.Stop();
                _cacheTimer.Dispose();
                // Each container is disposed in its own try, so one failure is logged and the
                // remaining containers are still released.
                foreach (var containerItem in _containerCache)
                {
                    try
                    {
                        containerItem.Dispose();
                    }
                    catch (Exception e)
                    {
                        _logger.Error($"{nameof(ContainerManager)}.{nameof(Dispose)}: {e.InnerException}");
                    }
                }

                _containerCache.Clear();

                if (_recycler != null)
                {
                    _recycler.Dispose();
                    _recycler = null;
                }
            }
        }

        private void CacheTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var needToSleep = false;
            var currentTime = DateTime.Now;
            lock (_containerLocker)
            {
                //delete old items from cache
                foreach (var containerItem in _containerCache.Where(item => currentTime - item.LastAccessTime > TimeSpan.FromMilliseconds(_containerUnitLifetime)).ToList())
                {
                    try
                    {
                        // Save runs before Remove, so if the save fails the item stays cached and
                        // is tried again on a later run.
                        containerItem.Save();
                        _containerCache.Remove(containerItem);
                    }
                    catch (Exception ex)
                    {
                        // Any failure makes the thread wait one full flush interval before the
                        // timer is rearmed.
                        needToSleep = true;
                        _logger?.Error($"Error on CacheTimer of {(ContainersPath.Split(Path.DirectorySeparatorChar).Last())} manager. File: {containerItem.ContainerFileName}", ex);
                    }
                }

                // The bin follows the same idle rule. Setting it to null makes GetRecycler reopen
                // it from disk on the next use.
                if (_recycler != null && currentTime - _recycler.LastAccessTime > TimeSpan.FromMilliseconds(_containerUnitLifetime))
                {
                    try
                    {
                        _recycler.Save();
                        _recycler = null;
                    }
                    catch (Exception ex)
                    {
                        needToSleep = true;
                        _logger?.Error($"Error on CacheTimer of {(ContainersPath.Split(Path.DirectorySeparatorChar).Last())} manager. File: {_recyclerPath}", ex);
                    }
                }

            }

            // After a failure the thread sleeps first and then restarts the timer. Without a
            // failure, a disposed manager returns here and the timer stays stopped.
            if (needToSleep)
                System.Threading.Thread.Sleep(_cacheFlushInterval);
            else if (_isDisposed)
                return;
            _cacheTimer.Start();
        }

        /// <summary>
        /// Returns the container's entries under relativePath, reading the container into the cache
        /// first if it is not there.
        /// </summary>
        public FileUnit[] List(string fileName, string relativePath)
        {
            lock (_containerLocker)
            {
                var containerItem = GetContainerItem(fileName);
                return containerItem.List(relativePath);
            }
        }

        /// <summary>
        /// Lists bin entries of this container under relativePath, with any delete time.
        /// </summary>
        public DeletedFileWrapper[] RecyclerList(string fileName, string relativePath)
        {
            if (_removeForever)
                return new DeletedFileWrapper[0];

            lock (_containerLocker)
            {
                var recycler = GetRecycler();
                return recycler.List(fileName, relativePath, null);
            }
        }

        /// <summary>
        /// With a search path, renames the matching entries and returns the count the container
        /// reports. With an empty search path, calls the single-argument Rename with
        /// replaceRelativePath and reports 1. The container is saved in both cases.
        /// </summary>
        public int Rename(string fileName, string searchRelativePath, string replaceRelativePath)
        {
            lock (_containerLocker)
            {
                var containerItem = GetContainerItem(fileName);
                if (!string.IsNullOrEmpty(searchRelativePath))
                {
                    var count = containerItem.Rename(searchRelativePath, replaceRelativePath);
                    containerItem.Save();
                    return count;
                }
                
                containerItem.Rename(replaceRelativePath);
                containerItem.Save();
                return 1;

            }
        }

        /// <summary>
        /// Removes entries without copying them to the bin. An empty relativePath deletes the whole
        /// container file and drops it from the cache.
        /// </summary>
        public int DeleteAtAll(string fileName, string relativePath)
        {
            lock (_containerLocker)
            {
                var containerItem = GetContainerItem(fileName);
                if (!string.IsNullOrEmpty(relativePath))
                    return containerItem.Delete(relativePath);

                RemoveContainer(containerItem);
                return 1;
            }
        }

        /// <summary>
        /// An empty relativePath removes the whole container, also bypassing the bin. Otherwise
        /// matching entries go to the bin first, then are removed from the container, which is then
        /// saved.
        /// </summary>
        public int Delete(string fileName, string relativePath, string userName)
        {
            lock (_containerLocker)
            {
                var containerItem = GetContainerItem(fileName);
                if (string.IsNullOrEmpty(relativePath))
                {
                    RemoveContainer(containerItem);
                    return 1;
                }

                if (!_removeForever)
                {
                    // One timestamp for the whole call. Restore and DeleteForever select bin
                    // entries by exact delete times, and restore renumbering gives one number to
                    // each time, so a batch deleted together is handled together.
                    var deletedTime = DateTime.Now;
                    var deletedFiles = containerItem.Get(relativePath, true).Select(item => new DeletedFileWrapper(fileName, item, userName, deletedTime)).ToArray();
                    if(deletedFiles.Any())
                        GetRecycler().Put(deletedFiles);
                }
                var removedCount = containerItem.Delete(relativePath);
                containerItem.Save();
                return removedCount;
            }
        }

        /// <summary>
        /// Permanently removes bin entries of this container under relativePath whose delete time
        /// is in deleteTimes. A null deleteTimes matches any time, and an empty array matches none.
        /// </summary>
        public int DeleteForever(string fileName, string relativePath, DateTime[] deleteTimes)
        {
            if (_removeForever)
                return 0;

            lock (_containerLocker)
            {
                return GetRecycler().Delete(fileName, relativePath, deleteTimes);
            }
        }


        /// <summary>
        /// Moves bin entries back into the container and returns their final paths, which may carry
        /// a new number. An empty relativePath restores nothing.
        /// </summary>
        public string[] Restore(string fileName, string relativePath, DateTime[] deleteTimes)
        {
            if (_removeForever || string.IsNullOrEmpty(relativePath))
                return new string[0];

            lock (_containerLocker)
            {
                var containerItem = GetContainerItem(fileName);

                var recycler = GetRecycler();
                var files = recycler.Get(fileName, relativePath, deleteTimes);
                // Renumbers restored files that clash with names already in the container before
                // they are put back. That is done on copies, since the bin finds its own entries
                // by their old paths when they are taken out below.
                var restoring = files.Select(item => new DeletedFileWrapper(item.ContainerFileName,
                    new FileUnit(item.FileUnit.RelativePath, item.FileUnit.Content)
                    {
                        Attributes = item.FileUnit.Attributes,
                        CreationTime = item.FileUnit.CreationTime,
                        LastAccessTime = item.FileUnit.LastAccessTime,
                        LastWriteTime = item.FileUnit.LastWriteTime
                    }, item.UserName, item.DeletedTime)).ToArray();
                PrepareDeletedFilesWithoutFileId(containerItem, restoring);

                var restoreFiles = restoring.Select(item => item.FileUnit).ToArray();
                containerItem.Put(restoreFiles);
                // The bin removes entries by reference, since DeletedFileWrapper defines no
                // equality. That is why the original objects from Get are passed here, not the
                // renumbered copies.
                recycler.Delete(files);
                return restoreFiles.Select(item => item.RelativePath).ToArray();
            }
        }


        /// <summary>
        /// Returns the matching entries of the container, reading it into the cache if needed.
        /// </summary>
        public FileUnit[] Get(string fileName, string relativePath)
        {
            lock (_containerLocker)
            {
                var containerItem = GetContainerItem(fileName);
                return containerItem.Get(relativePath, false);
            }
        }

        /// <summary>
        /// Returns bin entries of this container under relativePath, with any delete time.
        /// </summary>
        public DeletedFileWrapper[] RecyclerGet(string fileName, string relativePath)
        {
            if (_removeForever)
                return new DeletedFileWrapper[0];

            lock (_containerLocker)
            {
                var recycler = GetRecycler();
                return recycler.Get(fileName, relativePath, null);
            }
        }

        /// <summary>
        /// Stores the units through the container's Put, saves at once, and returns the count that
        /// Put reports.
        /// </summary>
        public int Put(string fileName, FileUnit[] fileUnits)
        {
            lock (_containerLocker)
            {
                var containerItem = GetContainerItem(fileName);
                var count = containerItem.Put(fileUnits);
                containerItem.Save();
                return count;
            }
        }

        /// <summary>
        /// Deletes the container's file, drops it from the cache and disposes it. The next request
        /// for that name builds and reads a new wrapper.
        /// </summary>
        private void RemoveContainer(ContainerWrapper containerItem)
        {
            lock (_containerLocker)
            {
                containerItem.Delete();
                _containerCache.Remove(containerItem);
                containerItem.Dispose();
            }
        }

        /// <summary>
        /// when restore files we need to prepare files fileId number, because file can be restored in a folder where file with same name exists
        /// </summary>
        private void PrepareDeletedFiles(ContainerWrapper containerItem, DeletedFileWrapper[] deletedFiles)
        {
            // Groups files by Item2 and Item3 of their parsed path, then lists the container at
            // Item2 and keeps listed entries with the same Item3.
            foreach (var deletedFilesParameterGroup in deletedFiles.GroupBy(groupItem =>
            {
                var fileNameParameters = AbstractFileTransferCommunicator.GetFileNameParameters(groupItem.FileUnit.RelativePath);
                return Tuple.Create(fileNameParameters.Item2, fileNameParameters.Item3);
            }))
            {
                var containerFilesParameters = containerItem.List(deletedFilesParameterGroup.Key.Item1).Select(item => AbstractFileTransferCommunicator.GetFileNameParameters(item.RelativePath));

                containerFilesParameters = containerFilesParameters.Where(item => item.Item3 == deletedFilesParameterGroup.Key.Item2);
                if (containerFilesParameters.Any())
                {
                    // Starts from the highest GetRedefinableDirectoryFileNumber among those
                    // entries. Each delete-time batch then takes the next number.
                    var fileNumber = containerFilesParameters.Select(item => AbstractFileTransferCommunicator.GetRedefinableDirectoryFileNumber(deletedFilesParameterGroup.Key.Item1, item.Item2)).Max();
                    foreach (var deletedFilesParameterSubGroup in deletedFilesParameterGroup.GroupBy(groupItem => groupItem.DeletedTime))
                    {
                        fileNumber++;
                        foreach (var file in deletedFilesParameterSubGroup)
                        {
                            file.FileUnit.ReplacePath(AbstractFileTransferCommunicator.AddRelativePathFileNumber(file.FileUnit.RelativePath, fileNumber));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// when restore files we need to prepare files fileId number, because file can be restored in a folder where file with same name exists
        /// </summary>
        private void PrepareDeletedFilesWithoutFileId(ContainerWrapper containerItem, DeletedFileWrapper[] deletedFiles)
        {
            // Group key, built from the Item4 segments: all segments except the last two joined as
            // a folder, then the second-to-last segment, the last segment, and Item3. The folder
            // is what gets listed below; the last segment and Item3 are what listed entries must
            // match.
            foreach (var deletedFilesParameterGroup in deletedFiles.GroupBy(groupItem =>
                {
                    var fileNameParameters = AbstractFileTransferCommunicator.GetFileNameParameters(groupItem.FileUnit.RelativePath);
                    return Tuple.Create(fileNameParameters.Item4.Length < 3 ? string.Empty : Path.Combine(fileNameParameters.Item4.Take(fileNameParameters.Item4.Length - 2).ToArray()), 
                        fileNameParameters.Item4.Length < 2 ? string.Empty : fileNameParameters.Item4[fileNameParameters.Item4.Length - 2], fileNameParameters.Item4.Last(), fileNameParameters.Item3);
                }))
            {
                var containerFilesParameters = containerItem.List(deletedFilesParameterGroup.Key.Item1)
                    .Select(item =>
                    {
                        // Each listed entry gives its last segment with a trailing " (n)" token
                        // stripped, its Item3, and n, or 0 when no such token parses. Example:
                        // "report (2)" splits into "report" and "(2)", giving the name "report"
                        // and 2; plain "report" gives 0.
                        var number = 0;
                        var fileNameParameters = AbstractFileTransferCommunicator.GetFileNameParameters(item.RelativePath);
                        var fileName = fileNameParameters.Item4.Last();
                        var possibleFileNumber = fileName.Split(' ').ToList();
                        if (possibleFileNumber.Count > 1)
                        {
                            var possibleFileNumberItem = possibleFileNumber.Last(); // assume that fileNumber begeins with (EXAMPLE.txt or EXAMPLE (1).txt
                            if (possibleFileNumberItem.First() == '(' && possibleFileNumberItem.Last() == ')')
                            {
                                possibleFileNumberItem = possibleFileNumberItem.TrimStart(new[] {'('}).TrimEnd(new[] {')'});
                                if (int.TryParse(possibleFileNumberItem, out number))
                                {
                                    possibleFileNumber.Remove(possibleFileNumber.Last());
                                    fileName = string.Join(" ", possibleFileNumber);
                                }
                            }
                        }

                        var directoryExtension = fileNameParameters.Item3;
                        return Tuple.Create(fileName, directoryExtension, number);

                    })
                    .Where(validItem => validItem.Item1 == deletedFilesParameterGroup.Key.Item3 && validItem.Item2 == deletedFilesParameterGroup.Key.Item4)
                    .ToList();
                // Renumbering happens only when a same-named entry already exists. Otherwise the
                // files keep their paths.
                if (containerFilesParameters.Any())
                {
                    // Numbering continues above the highest number found. With "report" and
                    // "report (2)" present, two restored batches of "report" get 3 and 4, and all
                    // files in one batch share a number.
                    var fileNumber = containerFilesParameters.Max(item => item.Item3);
                    foreach (var deletedFilesParameterSubGroup in deletedFilesParameterGroup.GroupBy(groupItem => groupItem.DeletedTime))
                    {
                        fileNumber++;
                        foreach (var file in deletedFilesParameterSubGroup)
                        {
                            file.FileUnit.ReplacePath(AbstractFileTransferCommunicator.AddRelativePathFileNumber(file.FileUnit.RelativePath, fileNumber));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the cache by container path, ignoring case, and refreshes LastAccessTime so the
        /// timer keeps the item. On a miss it reads the file into a new wrapper and caches it.
        /// GetContainerPath runs first, so an invalid name throws before anything is cached.
        /// </summary>
        private ContainerWrapper GetContainerItem(string fileName)
        {
            var containerPath = GetContainerPath(fileName);
            lock (_containerLocker)
            {
                var containerItem = _containerCache.FirstOrDefault(item => item.ContainerFileName.Equals(containerPath, StringComparison.InvariantCultureIgnoreCase));
                if (containerItem != null)
                {
                    containerItem.LastAccessTime = DateTime.Now;
                    return containerItem;
                }

                containerItem = new ContainerWrapper(containerPath, _logger);
                containerItem.Read();
                _containerCache.Add(containerItem);
                return containerItem;
            }
        }

        /// <summary>
        /// Rejects names that resolve outside the containers folder, such as "..\Other\x" or an
        /// absolute path, by comparing full paths. The base path gets a trailing separator so that
        /// a sibling folder like "Inbox2" does not pass as a prefix of "Inbox".
        /// </summary>
        private string GetContainerPath(string fileName)
        {
            var containerPath = Path.Combine(ContainersPath, fileName);
            var basePath = Path.GetFullPath(ContainersPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(containerPath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException($"Container file name '{fileName}' is outside of the containers folder", nameof(fileName));
            return containerPath;
        }

        /// <summary>
        /// Takes no lock itself; its callers in this class hold _containerLocker. Reuses the open
        /// bin and refreshes its idle clock, or opens a new wrapper on _recyclerPath.
        /// </summary>
        private RecyclingWrapper GetRecycler()
        {
            if (_recycler != null)
            {
                _recycler.LastAccessTime = DateTime.Now;
                return _recycler;
            }
            _recycler = new RecyclingWrapper(_recyclerPath, _logger);
            return _recycler;
        }
    }
}
