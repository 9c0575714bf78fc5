using System;
using System.IO;
using ElteBex.Api;
using Xunit;

namespace WellaRel.Tests
{
    public class ManagerTests
    {
        [Fact]
        public void ReleaseVersionComesFromTheInstalledSetupFile()
        {
            // The installed release file at its fixed place (relative to the working folder on this OS);
            // its dates are written yyyy-dd-MM.
            var setupFile = Path.GetFullPath(Constants.UoInstallXmlSetupFileFilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(setupFile));
            try
            {
                File.WriteAllText(setupFile, "<root><ReleaseDate>2024-05-03</ReleaseDate><AppVersion>4.6.2.0</AppVersion></root>");
                var version = new Manager().GetReleaseVersion();
                Assert.Equal("03/05/2024", version.ReleaseDate);
                Assert.Equal("4.6.2.0", version.Version);

                File.WriteAllText(setupFile, "<root><AppVersion>0.0</AppVersion></root>");
                Assert.Null(new Manager().GetReleaseVersion());
            }
            finally
            {
                File.Delete(setupFile);
            }
        }
    }
}
