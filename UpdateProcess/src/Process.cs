/*
 * Runs the service process that answers the workstations' version requests. The process owns a
 * CommandDistributor, which it creates stopped and then starts and stops together with itself. The
 * distributor maps the version command's type name to a handler that reads the release file and
 * sends the version and release date back on the request's channel.
 */
using BaseCommunications.TCP.AbstractLayer;
using ElteBex.Api.Model;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using UniversalInfrastructure.Communication.UpdateProcess;
using UniversalInfrastructure.ConfigurationModel;

namespace UpdateProcess
{
    /// <summary>
    /// The service's update process: tells the workstations which release is installed on the server.
    /// </summary>
    public class Process : AbstractServiceProcess
    {
        private readonly CommandDistributor _distributor;

        public Process(string name, ServiceManager serviceManager) : base(name, serviceManager)
        {
            _distributor = new CommandDistributor(serviceManager.UniversalTransportManager, $"The Service Process \"{Name}\" is stopped");
            // Stopped right after creation, so it runs only once Start is called.
            _distributor.Stop();
        }

        public override void Start(Checkpoint checkpoint, int checkpointInterval)
        {
            base.Start(checkpoint, checkpointInterval);
            // The distributor starts after the base process, and Stop likewise stops it after the
            // base.
            _distributor.Start();
        }

        public override void Stop()
        {
            base.Stop();
            _distributor.Stop();
        }

        /// <summary>
        /// Answers the version request with the installed release, read on each request; with none installed
        /// the version is 0.0.0.0, which the client reports as undetected.
        /// </summary>
        internal class CommandDistributor : AbstractDataDistributor
        {
            public CommandDistributor(IUniversalTransportManager transportManager, string stoppedErrorMessage)
                : base(transportManager, stoppedErrorMessage)
            {
                var descriptor = typeof(UpdaterGetVersionCommand).FullName;
                // Both sets use the same descriptor, the full type name of
                // UpdaterGetVersionCommand.
                AliveDataDistributorItems = new[] { new DataDistributorItem(descriptor, GetVersion) };
                UnaliveDataDistributorItems = new[] { new DataDistributorItem(descriptor, UnAliveCommonHandler) };
            }

            private static TransferResponseCommand GetVersion(TransferCommand transfer)
            {
                // The request command is read back from its bytes and returned with ReleaseInfo
                // filled in, so the other fields the client sent travel back unchanged.
                var command = AbstractProcessCommunicator.CommandFromByteArray<UpdaterGetVersionCommand>(transfer.Data);
                var file = ServerConfiguration.CurrConfig.ReleaseFilePath;
                // Without a configured ReleaseFilePath, the parameterless Read is used.
                var release = string.IsNullOrEmpty(file) ? ReleaseInfo.Read() : ReleaseInfo.Read(file);
                command.ReleaseInfo = new ReleaseShortInfo { UoSuiteVersion = release.AppVersion, ReleaseDate = release.ReleaseDate };
                // The reply keeps the request's channel and descriptor, and transmitAndClose asks
                // for the channel to close once it is sent.
                return new TransferResponseCommand(transfer.ChannelId, transfer.Descriptor, ChannelBehavior.transmitAndClose,
                    AbstractProcessCommunicator.CommandToByteArray(command));
            }
        }
    }
}
