using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BaseCommunications.TCP.AbstractLayer;
using Client.Base.ElteBex;
using ElteBex;
using ElteBex.Api;
using ElteBex.Model;
using ElteBex.Xml;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.UpdateProcess;
using Xunit;

namespace Client.Base.Tests
{
    /// <summary>
    /// Stands in for the service's update process: answers the version request with a set version.
    /// </summary>
    internal class VersionDistributor : AbstractDataDistributor
    {
        public static Version ServerVersion = new Version(1, 0, 0, 0);

        public VersionDistributor(IUniversalTransportManager manager) : base(manager, "Update process is stopped")
        {
            var descriptor = typeof(UpdaterGetVersionCommand).FullName;
            AliveDataDistributorItems = new[] { new DataDistributorItem(descriptor, Answer) };
            UnaliveDataDistributorItems = new[] { new DataDistributorItem(descriptor, UnAliveCommonHandler) };
        }

        private TransferResponseCommand Answer(TransferCommand command)
        {
            var request = AbstractProcessCommunicator.CommandFromByteArray<UpdaterGetVersionCommand>(command.Data);
            request.ReleaseInfo = new ReleaseShortInfo { UoSuiteVersion = ServerVersion, ReleaseDate = new DateTime(2024, 5, 3) };
            return new TransferResponseCommand(command.ChannelId, command.Descriptor, ChannelBehavior.transmitAndClose, AbstractProcessCommunicator.CommandToByteArray(request));
        }
    }

    public class UpdateCheckTests : IDisposable
    {
        private const int Port = 41600;
        private readonly Host _host = new Host(Port, Enumerable.Range(41601, 10).ToArray(), false);
        // The installed release file at its fixed place (relative to the working folder on this OS).
        private readonly string _setupFile = Path.GetFullPath(Constants.UoInstallXmlSetupFileFilePath);

        public UpdateCheckTests()
        {
            _host.Start();
            new VersionDistributor(_host).Start();
            ServerClient.Port = Port;
            Directory.CreateDirectory(Path.GetDirectoryName(_setupFile));
            var root = new XElement("root");
            XmlWritingService.WriteProperties(new ReleaseInfo { AppVersion = new Version(1, 2, 0, 10), EdtVersion = new Version(1, 0), ReleaseDate = new DateTime(2024, 1, 2) }, root);
            XmlWritingService.SaveXml2File(root, _setupFile);
        }

        public void Dispose()
        {
            _host.Stop();
            File.Delete(_setupFile);
        }

        [Theory]
        [InlineData("1.2.0.15", true, true)]   // five revisions ahead: forced
        [InlineData("1.2.0.11", true, false)]  // newer: offered
        [InlineData("1.2.0.10", false, false)] // same version: nothing
        public void ServerVersionDecidesTheUpdate(string serverVersion, bool expectedUpdate, bool expectedForced)
        {
            VersionDistributor.ServerVersion = Version.Parse(serverVersion);
            var sqlServer = "127.0.0.1\\SQLEXPRESS";

            var updated = UpdateChecker.CheckNewVersion(ref sqlServer, out var target, out var forcibly);

            Assert.Equal(expectedUpdate, updated);
            Assert.Equal(expectedForced, forcibly);
            if (expectedUpdate)
            {
                Assert.Equal(serverVersion, target.AppVersion.ToString());
                Assert.Equal("127.0.0.1", target.ServerMachineName);
            }
        }
    }
}
