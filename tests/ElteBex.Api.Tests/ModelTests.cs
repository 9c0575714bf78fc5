/*
 * Checks the model types that read the product's small settings files: the company key file, the
 * release and target-release files, and the version data embedded in an installer executable. Each
 * test runs in TempRoot's fresh working folder, and the first asserts expect none of these files
 * to exist yet.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using ElteBex.Api.Install;
using ElteBex.Api.Model;
using Xunit;

namespace ElteBex.Api.Tests
{
    public class ModelTests : TempRoot
    {
        [Fact]
        public void CompanyKeyFileIsCreatedAndRead()
        {
            Assert.Null(CompanyInfo.Read(out _));
            Assert.True(CompanyInfo.Create("North Clinic", out var error), error);

            var ci = CompanyInfo.Read(out error);

            Assert.Equal("North Clinic", ci.CompanyName);
            // The key ends with the creation time as hours and minutes, the same time read back in
            // TimeStamp.
            Assert.EndsWith($"{ci.TimeStamp:HH:mm}", ci.CompanyKey);
            Assert.True(File.Exists(Constants.UoCompanyFilePath));
        }

        [Fact]
        public void ReleaseInfoIsReadFromInstallScriptOrOldSetupFile()
        {
            Assert.Equal(new Version(0, 0, 0, 0), ReleaseInfo.Read().AppVersion);
            // With only the old setup file present, its date 2020-04-03 is expected as 4 March
            // 2020, so the middle field is read as the day.
            Put(Constants.UoInstallXmlSetupFileOldFilePath, "<root><AppVersion>4.1</AppVersion><ReleaseDate>2020-04-03</ReleaseDate></root>");
            Assert.Equal(new DateTime(2020, 3, 4), ReleaseInfo.Read().ReleaseDate);

            // An install script written while the old setup file is still in place takes
            // precedence over it.
            new MainScript { AppVersion = new Version(4, 6, 2, 0), EdtVersion = new Version(1, 4) }.Write(Constants.UoInstallXmlSetupFileFilePath, false);
            var ri = ReleaseInfo.Read();

            Assert.Equal(new Version(4, 6, 2, 0), ri.AppVersion);
            Assert.Equal(new Version(1, 4), ri.EdtVersion);
        }

        [Fact]
        public void TargetReleaseIsReadOnce()
        {
            Put(Constants.NewVersionFilePath, "<root><AppVersion>4.7</AppVersion><ServerMachineName>SRV1</ServerMachineName></root>");

            var t = TargetReleaseInfo.Read();

            Assert.Equal(new Version(4, 7), t.AppVersion);
            Assert.Equal("SRV1", t.ServerMachineName);
            // Reading the target release takes it away, so a second call finds nothing.
            Assert.Null(TargetReleaseInfo.Read());
        }

        private string InstallerExe(string installXml)
        {
            // A fresh name per call keeps two installers in one test apart, both on disk and among
            // the dynamic assemblies of the current AppDomain.
            var name = new AssemblyName("Install" + Guid.NewGuid().ToString("N"));
            var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, Root);
            var mb = ab.DefineDynamicModule(name.Name, name.Name + ".exe");
            var main = mb.DefineType("P").DefineMethod("Main", MethodAttributes.Static | MethodAttributes.Public);
            main.GetILGenerator().Emit(OpCodes.Ret);
            ((TypeBuilder)main.DeclaringType).CreateType();
            ab.SetEntryPoint(main);
            // The script is embedded as the manifest resource named Install.xml, which Reader.Read
            // is expected to find.
            mb.DefineManifestResource("Install.xml", new MemoryStream(Encoding.UTF8.GetBytes(installXml)), ResourceAttributes.Public);
            ab.Save(name.Name + ".exe");
            return Path.Combine(Root, name.Name + ".exe");
        }

        [Fact]
        public void InstallerVersionIsReadFromExeResource()
        {
            var exe = InstallerExe("<root><AppVersion>4.6.1.0</AppVersion><EdtVersion>1.4.2</EdtVersion><ReleaseDate>2024-05-03</ReleaseDate></root>");

            var info = ElteBex.Reader.Reader.Read(exe);

            Assert.Equal(new Version(4, 6, 1, 0), info.AppVersion);
            Assert.Equal(new DateTime(2024, 3, 5), info.ReleaseDate);
            // NetVersionRequired is not in the embedded script, so 4.8 comes from Reader itself.
            Assert.Equal(new Version(4, 8), info.NetVersionRequired);
            // A script saved with a byte order mark.
            Assert.Equal(new Version(4, 6, 1, 0), ElteBex.Reader.Reader.Read(InstallerExe("\uFEFF<root><AppVersion>4.6.1.0</AppVersion></root>")).AppVersion);
            Assert.Null(ElteBex.Reader.Reader.Read(Put("plain.exe", "not an assembly")));
        }
    }
}
