/*
 * Serves file-transfer requests over TCP and in process. Each request maps either to a directory
 * under a configured root or to a ContainerManager that handles containers inside one of those
 * directories. Start launches an accept loop that gives every connection its own task, which reads
 * one request command, runs it through CommandProcessing and writes back one response. The
 * ICommunicator members build the same command objects and call CommandProcessing directly, so
 * local and remote callers share one dispatch path. Managers are cached per containers path in a
 * locked list and disposed by Stop, and handler paths are checked by EnsureInsideRoot.
 */
using FileTransfer.AbstractLayer;
using FileTransfer.Interfaces;
using BaseCommunications.TCP.AbstractLayer;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BaseInfrastructure.Configuration;
using NLog;
using FileTransfer.Log;
using System.Collections.Generic;

namespace FileTransfer
{
    public class Host : AbstractFileTransferCommunicator, ICommunicator
    {
        /// <summary>
        /// Error text returned when a relative path lacks a part that a command needs.
        /// </summary>
        private const string InvalidFormatMessage = "RelativePath contains invalid format";

        /// <summary>
        /// Used when configuration has no ContainerUnitLifetime entry; the value is only passed on
        /// to each ContainerManager this host creates.
        /// </summary>
        private const int DefaultContainerUnitLifetime = 5000;
        private const string ContainerUnitLifetimeConfigurationName = "ContainerUnitLifetime";

        /// <summary>
        /// Used when configuration has no flush-interval entry; like the lifetime, it is only
        /// handed to each new ContainerManager.
        /// </summary>
        private const int DefaultCacheFlushInterval = 2000;
        private const string CacheFlushIntervalConfigurationName = "ContainerManagerCacheFlushInterval";

        /// <summary>
        /// Absolute root folder; served directories and container folders are resolved below it.
        /// </summary>
        private readonly string _rootPath;
        private readonly int _port;
        private readonly int _containerUnitLifetime;
        private readonly int _cacheFlushInterval;

        /// <summary>
        /// Read by the accept loop after each accepted connection; Stop clears it so the loop ends.
        /// </summary>
        private bool _isListening;
        private TcpListener _tcpListener;
        /// <summary>
        /// Null unless Log is an NLogWrapper, in which case the handlers' Logger?.Error calls do
        /// nothing.
        /// </summary>
        private Logger Logger => (Log as NLogWrapper)?.Logger;
        /// <summary>
        /// One manager per containers path string; searched and extended under a lock in
        /// GetContainerManager and emptied by Stop.
        /// </summary>
        private readonly List<ContainerManager> _containerManagers = new List<ContainerManager>();

        /// <summary>
        /// Settings come from configuration with fallbacks. The root is made a full path so that
        /// EnsureInsideRoot compares absolute forms.
        /// </summary>
        public Host()
        {
            _rootPath = Path.GetFullPath(ConfigurationHelper.GetString(RootPathConfigurationName) ?? DefaultFileTransferRootPath);
            _port = ConfigurationHelper.GetInt(ServerPortConfigurationName) ?? DefaultServerPort;
            _containerUnitLifetime = ConfigurationHelper.GetInt(ContainerUnitLifetimeConfigurationName) ?? DefaultContainerUnitLifetime;
            _cacheFlushInterval = ConfigurationHelper.GetInt(CacheFlushIntervalConfigurationName) ?? DefaultCacheFlushInterval;
        }

        public void Start()
        {
            // The flag must be set before the loop starts, because the loop exits as soon as it
            // reads false.
            _isListening = true;

            // The returned task is not awaited: Start returns once the listener is bound and
            // waiting for its first client.
            StartAsyncTcpListener();
        }

        /// <summary>
        /// Stops accepting, then disposes and forgets every cached ContainerManager; a later
        /// GetContainerManager call creates fresh ones.
        /// </summary>
        public void Stop()
        {
            _isListening = false;

            _tcpListener.Stop();

            foreach (var containerManager in _containerManagers)
            {
                containerManager.Dispose();
            }

            _containerManagers.Clear();

            _tcpListener = null;
        }

        /// <summary>
        /// Binds on all interfaces at the configured port and accepts clients while _isListening is
        /// true. The flag is checked only between accepts, so Stop also stops the listener to end
        /// the pending accept.
        /// </summary>
        private async Task StartAsyncTcpListener()
        {
            _tcpListener = new TcpListener(IPAddress.Any, _port);

            _tcpListener.Start();

            while (_isListening)
            {
                var client = await _tcpListener.AcceptTcpClientAsync();

                // Each client runs on its own task with the client passed as state, so the loop
                // goes straight back to accepting. The task owns the client and disposes it and
                // its stream.
                var task = new Task(clientObj =>
                {
                    try
                    {
                        using (var tcpClient = (TcpClient)clientObj)
                        using (var stream = tcpClient.GetStream())
                        {
                            // One request per connection: a single command is read, answered, then
                            // the connection is closed.
                            var requestCommand = AbstractCommunicator.CommandFromChannel<AbstractRequestCommand>(stream);

                            if (requestCommand == null)
                            {
                                // Thrown so the catch below logs it; the client then receives no
                                // response before the connection closes.
                                throw new Exception("RequestCommand is not valid");
                            }

                            AbstractCommunicator.CommandToChannel(CommandProcessing(requestCommand), stream);
                        }
                    }
                    catch (Exception exception)
                    {
                        // An error ends only this connection; the accept loop keeps running.
                        Log?.WriteToLog(exception, "Error on TcpListener");
                    }
                }, client);

                task.Start();
            }
        }


        /// <summary>
        /// Dispatches on the runtime type name of the request. Each handler catches its own
        /// exceptions, logs them and returns them inside its response, so callers get an error
        /// object rather than a thrown exception. An unrecognised name yields null.
        /// </summary>
        private AbstractResponseCommand CommandProcessing(AbstractRequestCommand command)
        {
            var commandName = command.GetType().Name;

            switch (commandName)
            {
                case "PingCommand":
                    {
                        var specCommand = (PingCommand)command;
                        // Free bytes on the root's drive in megabytes, capped to int. When no
                        // drive matches, GetTotalFreeSpace gives long.MaxValue; that divides to
                        // 8796093022207, which is clamped to 2147483647.
                        var freeMegaBytes = (int)Math.Min(GetTotalFreeSpace(_rootPath) / 1048576, int.MaxValue);
                        return specCommand.CreateResponse(freeMegaBytes, null);
                    }

                case "ListCommand":
                    {
                        var specCommand = (ListCommand)command;

                        try
                        {
                            // The branches below use the first part as a folder under the root,
                            // the second as a container file in that folder and the third as a
                            // path handed to that folder's ContainerManager.
                            var input = SplitRelativePath(specCommand.RelativePath);

                            // With no container part, the request is a plain listing of the
                            // folder's files and subfolders.
                            if (string.IsNullOrEmpty(input.Item2))
                            {
                                var directory = new DirectoryInfo(EnsureInsideRoot(
                                    $"{_rootPath.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}{input.Item1}"));

                                // A missing folder is reported as DirectoryNotFoundException in
                                // the response, not thrown.
                                return directory.Exists == false
                                    ? specCommand.CreateResponse(null, null,
                                        new DirectoryNotFoundException(
                                            $"Directory \"{specCommand.RelativePath}\" is not found"))
                                    : specCommand.CreateResponse(directory.GetFileSystemInfos(), null,
                                        null);
                            }
                            else
                            {
                                // Trailing separators on the folder part are trimmed so that the
                                // joined path has a single separator before the container name.
                                var filePath = EnsureInsideRoot($"{_rootPath.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}{input.Item1.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}{input.Item2}");

                                var file = new FileInfo(filePath);

                                if (file.Exists == false)
                                {
                                    // Falls back to the same path with its extension replaced by
                                    // ContainerWrapperExtension; ChangeExtension swaps any
                                    // extension the container part already carries.
                                    file = new FileInfo(Path.ChangeExtension(filePath, ContainerWrapperExtension));

                                    if (file.Exists == false)
                                        return specCommand.CreateResponse(null, null,
                                            new DirectoryNotFoundException(
                                                $"Container \"{Path.GetFileNameWithoutExtension(filePath)}\" is not found"));
                                }

                                // The entries come from the cached manager for the folder,
                                // filtered by the container and inner parts. The response also
                                // carries the file info found above.
                                var list = GetContainerManager(input.Item1)
                                    .List(input.Item2, input.Item3);

                                return specCommand.CreateResponse(new FileSystemInfo[] { file }, list,
                                    null);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Only the message is logged; the full exception goes back in the
                            // response.
                            Logger?.Error($"{commandName} error: {exception.Message}");

                            return specCommand.CreateResponse(null,
                                null, exception);
                        }
                    }

                case "RecyclerListCommand":
                    {
                        var specCommand = (RecyclerListCommand)command;

                        try
                        {
                            var input = SplitRelativePath(specCommand.RelativePath);

                            // Only the folder part is required here; empty container or inner
                            // parts are passed through to RecyclerList.
                            if (string.IsNullOrEmpty(input.Item1))
                            {
                                return specCommand.CreateResponse(null,
                                    new InvalidDataException(InvalidFormatMessage));
                            }

                            var list = GetContainerManager(input.Item1)
                                .RecyclerList(input.Item2, input.Item3);

                            return specCommand.CreateResponse(list, null);
                        }
                        catch (Exception exception)
                        {
                            Logger?.Error($"{commandName} error: {exception.Message}");

                            return specCommand.CreateResponse(null,
                                exception);
                        }
                    }

                case "RenameCommand":
                    {
                        var specCommand = (RenameCommand)command;

                        try
                        {
                            var input = SplitRelativePath(specCommand.SearchRelativePath);

                            // Directory rename: the new name is resolved in the source's parent
                            // folder and must also stay inside the root.
                            if (string.IsNullOrEmpty(input.Item2))
                            {
                                var directory = new DirectoryInfo(EnsureInsideRoot(
                                    $"{_rootPath.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}{input.Item1}"));

                                var parentDir = directory.Parent;

                                var destinationPath = EnsureInsideRoot($"{parentDir.FullName.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}{specCommand.ReplaceRelativePath}");

                                // A missing source is created first so that MoveTo has something
                                // to move; success always reports a count of 1.
                                if (directory.Exists == false)
                                {
                                    directory.Create();
                                }

                                directory.MoveTo(destinationPath);

                                return specCommand.CreateResponse(1, null);
                            }
                            else
                            {
                                // Container rename: the count reported by the manager is returned.
                                var count = GetContainerManager(input.Item1)
                                    .Rename(input.Item2, input.Item3, specCommand.ReplaceRelativePath);

                                return specCommand.CreateResponse(count,
                                    null);
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger?.Error($"{commandName} error: {exception.Message}");

                            // Any failure reports a count of 0 together with the exception.
                            return specCommand.CreateResponse(0,
                                exception);
                        }
                    }

                case "CreateCommand":
                    {
                        var specCommand = (CreateCommand)command;

                        try
                        {
                            // The name is checked whole, not through SplitRelativePath. For a name
                            // such as x followed by a separator and y, two segments pass only when
                            // x begins with RootRelativePattern; a single segment such as x always
                            // passes, and three segments never do.
                            var inputSplit = specCommand.RepositoryName.Split(Path.DirectorySeparatorChar);

                            if (inputSplit[0].IndexOf(RootRelativePattern) == 0)
                            {
                                if (inputSplit.Length > 2)
                                    return specCommand.CreateResponse(
                                        new InvalidOperationException(
                                            "The number of elements in the relative path of the standard storage cannot exceed 2"));
                            }
                            else
                            {
                                if (inputSplit.Length > 1)
                                    return specCommand.CreateResponse(
                                        new InvalidOperationException(
                                            "The number of elements in the relative path of the non-standard storage cannot exceed 1"));
                            }

                            // RepositoryName is appended as given, so a two-segment name creates a
                            // nested folder under the root.
                            var directory = new DirectoryInfo(EnsureInsideRoot(
                                $"{_rootPath.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}{specCommand.RepositoryName}"));

                            // Creating a folder that already exists is not an error; the response
                            // carries no exception either way.
                            if (directory.Exists == false)
                            {
                                directory.Create();
                            }

                            return specCommand.CreateResponse(null);
                        }
                        catch (Exception exception)
                        {
                            Logger?.Error($"{commandName} error: {exception.Message}");

                            return specCommand.CreateResponse(exception);
                        }
                    }

                case "DeleteCommand":
                    {
                        var specCommand = (DeleteCommand)command;

                        try
                        {
                            var input = SplitRelativePath(specCommand.RelativePath);

                            // A path without a container part is removed as a directory, except
                            // for Forever deletes, which always go to the container manager.
                            if (string.IsNullOrEmpty(input.Item2) &&
                                specCommand.Type != DeleteCommand.DeletingType.Forever)
                            {
                                // This branch joins the whole RelativePath, not only the folder
                                // part, onto the root.
                                var directory = new DirectoryInfo(EnsureInsideRoot(
                                    $"{_rootPath.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}{specCommand.RelativePath}"));

                                // Non-recursive: deleting a non-empty folder throws, and the catch
                                // turns that into an error response with count 0.
                                directory.Delete(false);

                                return specCommand.CreateResponse(1, null);
                            }
                            else
                            {
                                // The manager call depends on the deletion type: Usual passes the
                                // user name, Forever passes the given delete times, and AtAll
                                // passes neither. A type matching no case leaves count at 0.
                                var containerManager = GetContainerManager(input.Item1);

                                var count = 0;

                                switch (specCommand.Type)
                                {
                                    case DeleteCommand.DeletingType.Usual:
                                        {
                                            count = containerManager.Delete(input.Item2, input.Item3, specCommand.UserName);
                                            break;
                                        }
                                    case DeleteCommand.DeletingType.Forever:
                                        {
                                            count = containerManager.DeleteForever(input.Item2, input.Item3, specCommand.DeleteTimes);
                                            break;
                                        }
                                    case DeleteCommand.DeletingType.AtAll:
                                        {
                                            count = containerManager.DeleteAtAll(input.Item2, input.Item3);
                                            break;
                                        }
                                }

                                return specCommand.CreateResponse(count, null);
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger?.Error($"{commandName} error: {exception.Message}");

                            return specCommand.CreateResponse(0,
                                exception);
                        }
                    }

                case "RestoreCommand":
                    {
                        var specCommand = (RestoreCommand)command;

                        try
                        {
                            var input = SplitRelativePath(specCommand.RelativePath);

                            // Restore needs a container part; a folder part alone is refused with
                            // InvalidDataException.
                            if (string.IsNullOrEmpty(input.Item2))
                            {
                                return specCommand.CreateResponse(null,
                                    new InvalidDataException(InvalidFormatMessage));
                            }

                            var containerManager = GetContainerManager(input.Item1);

                            // Whatever the manager's Restore returns is forwarded unchanged in the
                            // response.
                            var maxDate = containerManager
                                .Restore(input.Item2, input.Item3, specCommand.DeleteTimes);

                            return specCommand.CreateResponse(maxDate,
                                null);
                        }
                        catch (Exception exception)
                        {
                            Logger?.Error($"{commandName} error: {exception.Message}");

                            return specCommand.CreateResponse(null,
                                exception);
                        }
                    }

                case "GetCommand":
                    {
                        var specCommand = (GetCommand)command;

                        try
                        {
                            var input = SplitRelativePath(specCommand.RelativePath);

                            // Get needs a container part; a folder part alone is refused.
                            if (string.IsNullOrEmpty(input.Item2))
                            {
                                return specCommand.CreateResponse(null,
                                    new InvalidDataException(InvalidFormatMessage));
                            }

                            var fileUnits = GetContainerManager(input.Item1)
                                .Get(input.Item2, input.Item3);

                            return specCommand.CreateResponse(fileUnits,
                                null);
                        }
                        catch (Exception exception)
                        {
                            Logger?.Error($"{commandName} error: {exception.Message}");

                            return specCommand.CreateResponse(null,
                                exception);
                        }
                    }

                case "RecyclerGetCommand":
                    {
                        var specCommand = (RecyclerGetCommand)command;

                        try
                        {
                            var input = SplitRelativePath(specCommand.RelativePath);

                            // As with RecyclerList, only the folder part is required.
                            if (string.IsNullOrEmpty(input.Item1))
                            {
                                return specCommand.CreateResponse(null,
                                    new InvalidDataException(InvalidFormatMessage));
                            }

                            var deletedFileWrappers = GetContainerManager(input.Item1)
                                .RecyclerGet(input.Item2, input.Item3);

                            return specCommand.CreateResponse(deletedFileWrappers,
                                null);
                        }
                        catch (Exception exception)
                        {
                            Logger?.Error($"{commandName} error: {exception.Message}");

                            return specCommand.CreateResponse(null,
                                exception);
                        }
                    }

                case "PutCommand":
                    {
                        var specCommand = (PutCommand)command;

                        try
                        {
                            var result = 0;

                            // Each unit is split and routed on its own, so one request may write
                            // into several folders or containers. The per-unit counts are summed.
                            foreach (var item in specCommand.FileUnits)
                            {
                                var input = SplitRelativePath(item.RelativePath);

                                // A unit needs both a container and an inner path. The first unit
                                // lacking either ends the request with count 0, although units
                                // before it have already been passed to their managers.
                                if (string.IsNullOrEmpty(input.Item2) || string.IsNullOrEmpty(input.Item3))
                                {
                                    return specCommand.CreateResponse(0,
                                        new InvalidDataException(InvalidFormatMessage));
                                }

                                var containerManager = GetContainerManager(input.Item1);

                                // The unit's path is cut down to the inner part before storing, so
                                // the manager receives paths relative to the container. This
                                // changes the FileUnit object held by the command.
                                item.ReplacePath(input.Item3);

                                result += containerManager.Put(input.Item2, new[] { item });
                            }

                            return specCommand.CreateResponse(result,
                                null);
                        }
                        catch (Exception exception)
                        {
                            Logger?.Error($"{commandName} error: {exception.Message}");

                            return specCommand.CreateResponse(0,
                                exception);
                        }
                    }

                // Unknown command types produce no response object.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the cached manager for a containers folder, creating it on first use. Managers
        /// are matched by exact path string. Path.Combine drops the root when the folder part is
        /// itself rooted; EnsureInsideRoot then refuses such a path unless it still lies under the
        /// root.
        /// </summary>
        private ContainerManager GetContainerManager(string beforeContainerRelativePath)
        {
            var containersPath = EnsureInsideRoot(Path.Combine(_rootPath, beforeContainerRelativePath));

            // The lock makes find-or-add atomic across concurrent client tasks, so each path
            // string gets a single manager.
            lock (_containerManagers)
            {
                var containerManager = _containerManagers.FirstOrDefault(item => item.ContainersPath == containersPath);

                if (containerManager != null)
                    return containerManager;

                containerManager = new ContainerManager(containersPath, _containerUnitLifetime, _cacheFlushInterval, Logger);

                _containerManagers.Add(containerManager);

                return containerManager;
            }
        }

        /// <summary>
        /// Throws UnauthorizedAccessException when the normalized path lies outside the root, and
        /// otherwise returns the path exactly as passed. GetFullPath first resolves any ..
        /// segments. Both sides then end with one separator before the case-insensitive prefix
        /// test. With root C:\data, the path C:\data2\x becomes C:\data2\x\ and fails, while
        /// C:\data itself becomes C:\data\ and passes.
        /// </summary>
        private string EnsureInsideRoot(string path)
        {
            var rootFullPath = Path.GetFullPath($"{_rootPath.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}");
            var fullPath = Path.GetFullPath(path);

            if (!$"{fullPath.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}".StartsWith(rootFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException($"Path \"{path}\" is outside the root folder");
            }

            return path;
        }

        /// <summary>
        /// The explicit ICommunicator members run commands in process through CommandProcessing,
        /// with no TCP channel involved.
        /// </summary>
        PingResponseCommand ICommunicator.Ping()
        {
            var command = new PingCommand();

            return CommandProcessing(command) as PingResponseCommand;
        }

        ListResponseCommand ICommunicator.List(string repositoryPath)
        {
            var command = new ListCommand(repositoryPath);

            return CommandProcessing(command) as ListResponseCommand;
        }

        RecyclerListResponseCommand ICommunicator.RecyclerList(string repositoryPath)
        {
            var command = new RecyclerListCommand(repositoryPath);

            return CommandProcessing(command) as RecyclerListResponseCommand;
        }

        RenameResponseCommand ICommunicator.Rename(string searchRelativePath, string replaceRelativePath)
        {
            var command = new RenameCommand(searchRelativePath, replaceRelativePath);

            return CommandProcessing(command) as RenameResponseCommand;
        }

        CreateResponseCommand ICommunicator.Create(string repositoryName)
        {
            var command = new CreateCommand(repositoryName);

            return CommandProcessing(command) as CreateResponseCommand;
        }


        DeleteResponseCommand ICommunicator.Delete(string relativePath, string userName)
        {
            var command = new DeleteCommand(relativePath, userName, DeleteCommand.DeletingType.Usual, null);

            return CommandProcessing(command) as DeleteResponseCommand;
        }

        DeleteResponseCommand ICommunicator.DeleteForever(string relativePath, string userName, DateTime[] deleteTimes)
        {
            var command = new DeleteCommand(relativePath, userName, DeleteCommand.DeletingType.Forever, deleteTimes);

            return CommandProcessing(command) as DeleteResponseCommand;
        }

        RestoreResponseCommand ICommunicator.Restore(string relativePath, string userName, DateTime[] deleteTimes)
        {
            var command = new RestoreCommand(relativePath, userName, deleteTimes);

            return CommandProcessing(command) as RestoreResponseCommand;
        }

        PutResponseCommand ICommunicator.Put(string relativePath, string sourcePath)
        {
            // Local files under sourcePath are read into units by ReadFileUnits and stored through
            // the same PutCommand handler that remote callers use.
            var units = ReadFileUnits(relativePath, sourcePath);
            
            var command = new PutCommand(units);

            return CommandProcessing(command) as PutResponseCommand;
        }

        /// <summary>
        /// Writes the returned units under destinationRootPath only when the command succeeded and
        /// a destination is given.
        /// </summary>
        GetResponseCommand ICommunicator.Get(string relativePath, string destinationRootPath, bool withoutRepositoryPath)
        {
            var command = new GetCommand(relativePath);

            var response = (GetResponseCommand)CommandProcessing(command);
            
            if (response.ChannelError != null || response.Error != null || response.FileUnits == null)
            {
                return response;
            }

            if (string.IsNullOrEmpty(destinationRootPath))
            {
                return response;
            }

            // A write failure is thrown to the caller rather than returned inside the response.
            var writeError = WriteFileUnits(response.FileUnits, relativePath, destinationRootPath, withoutRepositoryPath);

            if (writeError != null)
            {
                throw writeError;
            }

            return response;
        }

        RecyclerGetResponseCommand ICommunicator.RecyclerGet(string relativePath, string destinationRootPath, bool withoutRepositoryPath)
        {
            var command = new RecyclerGetCommand(relativePath);

            return CommandProcessing(command) as RecyclerGetResponseCommand;
        }

        /// <summary>
        /// Returns the space available to the current user on the ready fixed or RAM drive whose
        /// root matches the path's root, compared in upper case. Returns long.MaxValue when no such
        /// drive matches, for example for a path on a network drive.
        /// </summary>
        public static long GetTotalFreeSpace(string fileName)
        {
            var driveName = Path.GetPathRoot(fileName).ToUpper();

            var info = DriveInfo.GetDrives()
                .FirstOrDefault(d =>
                {
                    if (d.IsReady)
                    {
                        if (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Ram)
                        {
                            return d.Name.ToUpper() == driveName;
                        }
                    }

                    return false;
                });

            return info?.AvailableFreeSpace ?? long.MaxValue;
        }

        /// <summary>
        /// Demands 10% headroom: needing 1,000,000 bytes throws unless at least 1,100,000 are free.
        /// When no drive matches, free space is long.MaxValue, so the check passes.
        /// </summary>
        public static void CheckFreeSpace(string fileName, long needSpaceInBytes)
        {
            var freeSpace = GetTotalFreeSpace(fileName);

            if (freeSpace < (needSpaceInBytes * 1.1))
            {
                throw new Exception("There is not enough disk space on " + Environment.MachineName + "!");
            }
        }
    }
}
