/*
 * Client side of the file-transfer protocol: each method builds a request command, sends it to a
 * remote host over TCP and returns the reply. Every method follows one pattern.
 * SendCommandToTcpChannel sends the command and waits for the reply, and if it recorded a
 * ChannelError on the request command, a response is built locally instead, carrying the converted
 * error and zero or empty results. Put reads local files into units before sending, and Get and
 * RecyclerGet go on to write received file units to disk.
 */
using System;
using System.Configuration;
using System.Linq;
using BaseCommunications.TCP.AbstractLayer;
using FileTransfer.AbstractLayer;
using FileTransfer.Interfaces;

namespace FileTransfer
{
    public class LanCommunicator : AbstractFileTransferCommunicator, ICommunicator
    {
        /// <summary>
        /// Passed as the timeout to every send.
        /// </summary>
        private readonly int _timeout;

        private string Address { get; set; }

        /// <summary>
        /// Port 835 unless app settings hold a parsable value under ServerPortConfigurationName.
        /// </summary>
        private int Port { get; set; } = 835;

        public LanCommunicator(string address)
        {
            Address = address;
            // A missing or non-numeric setting keeps the default port; this reads
            // ConfigurationManager.AppSettings directly rather than going through
            // ConfigurationHelper.
            if (int.TryParse(ConfigurationManager.AppSettings[ServerPortConfigurationName], out var port))
            {
                Port = port;
            }
        }

        public PingResponseCommand Ping()
        {
            var command = new PingCommand();

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<PingCommand, PingResponseCommand>(command, Address, Port, _timeout);

            // A failed send is detected through ChannelError on the request command, not on the
            // response.
            if (command.ChannelError != null)
            {
                // int.MaxValue is reported as free space when the host cannot be reached.
                return new PingResponseCommand(int.MaxValue, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public ListResponseCommand List(string repositoryPath)
        {
            var command = new ListCommand(repositoryPath);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<ListCommand, ListResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                // The error response echoes the requested path and carries no entries.
                return new ListResponseCommand(command.RelativePath, null, null, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public RecyclerListResponseCommand RecyclerList(string repositoryPath)
        {
            var command = new RecyclerListCommand(repositoryPath);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<RecyclerListCommand, RecyclerListResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                return new RecyclerListResponseCommand(command.RelativePath, null, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public RenameResponseCommand Rename(string searchRelativePath, string replaceRelativePath)
        {
            var command = new RenameCommand(searchRelativePath, replaceRelativePath);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<RenameCommand, RenameResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                // An unreachable host is reported as zero items renamed.
                return new RenameResponseCommand(searchRelativePath, replaceRelativePath, 0, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public CreateResponseCommand Create(string repositoryName)
        {
            var command = new CreateCommand(repositoryName);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<CreateCommand, CreateResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                return new CreateResponseCommand(repositoryName, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public DeleteResponseCommand Delete(string relativePath, string userName)
        {
            // Delete, DeleteForever and DeleteAtAll share DeleteCommand and differ only in the
            // deleting type and whether delete times are sent.
            var command = new DeleteCommand(relativePath, userName, DeleteCommand.DeletingType.Usual, null);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<DeleteCommand, DeleteResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                return new DeleteResponseCommand(command.RelativePath, command.UserName, DeleteCommand.DeletingType.Usual, command.DeleteTimes, 0, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public DeleteResponseCommand DeleteForever(string relativePath, string userName, DateTime[] deleteTimes)
        {
            var command = new DeleteCommand(relativePath, userName, DeleteCommand.DeletingType.Forever, deleteTimes);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<DeleteCommand, DeleteResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                return new DeleteResponseCommand(command.RelativePath, command.UserName, DeleteCommand.DeletingType.Forever, command.DeleteTimes, 0, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public DeleteResponseCommand DeleteAtAll(string relativePath, string userName)
        {
            var command = new DeleteCommand(relativePath, userName, DeleteCommand.DeletingType.AtAll, null);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<DeleteCommand, DeleteResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                return new DeleteResponseCommand(command.RelativePath, command.UserName, DeleteCommand.DeletingType.AtAll, command.DeleteTimes, 0, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public RestoreResponseCommand Restore(string relativePath, string userName, DateTime[] deleteTimes)
        {
            var command = new RestoreCommand(relativePath, userName, deleteTimes);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<RestoreCommand, RestoreResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                // A failed send yields an empty result array.
                return new RestoreResponseCommand(relativePath, userName, deleteTimes, new string[] { }, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public PutResponseCommand Put(string relativePath, string sourcePath)
        {
            // Units are read locally, then sent in a single request through PutUnits.
            var units = ReadFileUnits(relativePath, sourcePath);

            return PutUnits(units);
        }

        /// <summary>
        /// Sends prepared units as one PutCommand. The host splits each unit's RelativePath into
        /// folder, container and inner path, and refuses the request if any unit lacks the
        /// container or inner part.
        /// </summary>
        public PutResponseCommand PutUnits(FileUnit[] fileUnits)
        {
            var command = new PutCommand(fileUnits);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<PutCommand, PutResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                return new PutResponseCommand(0, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            return responseCommand;
        }

        public GetResponseCommand Get(string relativePath, string destinationRootPath, bool withoutRepositoryPath)
        {
            var command = new GetCommand(relativePath);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<GetCommand, GetResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                // A failed send returns early with no units, so nothing is written to disk.
                return new GetResponseCommand(relativePath, new FileUnit[] { }, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            // Only a response with no error and a unit array reaches the disk write.
            if (responseCommand.ChannelError != null || responseCommand.Error != null || responseCommand.FileUnits == null)
            {
                return responseCommand;
            }

            // An empty destination means the caller wants the units only in memory.
            if (string.IsNullOrEmpty(destinationRootPath))
            {
                return responseCommand;
            }

            var writeError = WriteFileUnits(responseCommand.FileUnits, relativePath, destinationRootPath, withoutRepositoryPath);
            
            if (writeError != null)
            {
                // Write failures are thrown, unlike channel errors, which are folded into the
                // response.
                throw writeError;
            }

            return responseCommand;
        }

        public RecyclerGetResponseCommand RecyclerGet(string relativePath, string destinationRootPath, bool withoutRepositoryPath)
        {
            var command = new RecyclerGetCommand(relativePath);

            var responseCommand = AbstractCommunicator.SendCommandToTcpChannel<RecyclerGetCommand, RecyclerGetResponseCommand>(command, Address, Port, _timeout);

            if (command.ChannelError != null)
            {
                return new RecyclerGetResponseCommand(relativePath, new DeletedFileWrapper[] { }, AbstractCommunicator.ErrorConvert(command.ChannelError));
            }

            if (responseCommand.ChannelError != null || responseCommand.Error != null || responseCommand.DeletedFiles == null)
            {
                return responseCommand;
            }

            // Unwraps the FileUnit of each deleted-file wrapper and writes those. Unlike Get, this
            // writes whenever the response succeeded, whatever destinationRootPath holds.
            var writeError = WriteFileUnits(responseCommand.DeletedFiles.Select(item => item.FileUnit).ToArray(), relativePath, destinationRootPath, withoutRepositoryPath);

            if (writeError != null)
            {
                throw writeError;
            }

            return responseCommand;
        }
    }
}
