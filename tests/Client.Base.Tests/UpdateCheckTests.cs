using System;
using System.IO;
using System.Xml.Linq;
using Client.Base.ElteBex;
using ElteBex;
using ElteBex.Api;
using ElteBex.Model;
using ElteBex.Xml;
using Tests.Shared;
using Xunit;

namespace Client.Base.Tests
{
    /// <summary>
    /// The service as its Program starts it, its update process reading the server's release from ServerRelease/Install.xml.
    /// </summary>
    public sealed class UpdateService : IDisposable
    {
        public const string ReleaseFile = "ServerRelease/Install.xml";
        private readonly RunningService _service = new RunningService(("ReleaseFilePath", ReleaseFile));

        public UpdateService() => _service.WaitForRunning("Update");

        public void Dispose() => _service.Dispose();
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<UpdateService> { }

    [Collection("Service")]
    public class UpdateCheckTests : IDisposable
    {
        // The installed release files: the workstation's at its fixed place (relative to the working folder on this OS),
        // the server's where the service's setting points.
        private readonly string _setupFile = Path.GetFullPath(Constants.UoInstallXmlSetupFileFilePath);
        /// <summary>
        /// GetFullPath resolves both relative paths against the current working folder.
        /// </summary>
        private readonly string _serverFile = Path.GetFullPath(UpdateService.ReleaseFile);

        public UpdateCheckTests()
        {
            WriteRelease(_setupFile, new Version(1, 2, 0, 10));
        }

        private static void WriteRelease(string file, Version version)
        {
            // The folder is created first so that saving succeeds on a fresh run; the release
            // properties are written as children of a root element.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var root = new XElement("root");
            XmlWritingService.WriteProperties(new ReleaseInfo { AppVersion = version, EdtVersion = new Version(1, 0), ReleaseDate = new DateTime(2024, 5, 3) }, root);
            XmlWritingService.SaveXml2File(root, file);
        }

        public void Dispose()
        {
            File.Delete(_setupFile);
            File.Delete(_serverFile);
        }

        /// <summary>
        /// The workstation is at 1.2.0.10. Revision 15 is five ahead and forces the update,
        /// revision 11 is one ahead and is only offered, and the same version gives no update.
        /// </summary>
        [Theory]
        [InlineData("1.2.0.15", true, true)]   // five revisions ahead: forced
        [InlineData("1.2.0.11", true, false)]  // newer: offered
        [InlineData("1.2.0.10", false, false)] // same version: nothing
        public void ServerVersionDecidesTheUpdate(string serverVersion, bool expectedUpdate, bool expectedForced)
        {
            WriteRelease(_serverFile, Version.Parse(serverVersion));
            // The server name is passed by ref, so the checker may change it; the test does not
            // read it back.
            var sqlServer = "127.0.0.1\\SQLEXPRESS";

            // The target's machine name is the SQL server name without its instance part.
            var updated = UpdateChecker.CheckNewVersion(ref sqlServer, out var target, out var forcibly);

            Assert.Equal(expectedUpdate, updated);
            Assert.Equal(expectedForced, forcibly);
            if (expectedUpdate)
            {
                Assert.Equal(serverVersion, target.AppVersion.ToString());
                Assert.Equal(new DateTime(2024, 5, 3), target.ReleaseDate);
                Assert.Equal("127.0.0.1", target.ServerMachineName);
            }
        }

        [Fact]
        public void NoReleaseOnTheServerIsReported()
        {
            // Only the workstation file was written for this test, so the server has no release
            // and GetVersion returns null with the error text.
            var info = ServerClient.GetVersion("127.0.0.1", out var error);

            Assert.Null(info);
            Assert.Equal("UO server version cannot be detected.", error);
        }
    }
}
