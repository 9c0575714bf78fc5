/*
 * Round-trips an installation script through its XML file, its text and a built zip package, and
 * checks how the script turns source folders into the package's file index. Script() builds the
 * one script that every round-trip test writes, and AssertSame checks what any read-back copy must
 * hold, so a field added to one must be matched in the other. The tests run in the per-test folder
 * set up by TempRoot, with Put laying out source files under Root/src.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ElteBex.Api.Install;
using ElteBex.Api.Install.FileDesc;
using ElteBex.Api.Utils;
using Xunit;

namespace ElteBex.Api.Tests
{
    public class MainScriptTests : TempRoot
    {
        private MainScript Script()
        {
            // CoreSourcePath is where each SourceDescription.Source folder is looked up, so "app"
            // here means Root/src/app.
            var s = new MainScript { ReleaseDate = new DateTime(2024, 3, 5), AppVersion = new Version(4, 5, 1, 0), CoreSourcePath = Path.Combine(Root, "src") };
            s.ListSources.Add(new SourceDescription { Source = "app", DestDir = "", WithSubdirs = true });
            s.Runs.Add(new RunInfo { FileName = "{tmp}\\setup.exe", Parameters = "/q" });
            // Only some sections are filled: Write leaves the empty ones out.
            s.Firewall.Ports.Add(new PortInfo { Port = 48655, Name = "Transport" });
            s.Assemblies.Registers.Add(new AssemblyRegister { Program = "Lib.dll" });
            return s;
        }

        private static void AssertSame(MainScript r)
        {
            Assert.NotNull(r);
            Assert.Equal(new Version(4, 5, 1, 0), r.AppVersion);
            Assert.Equal(new Version(1, 3, 5, 0), r.EdtVersion);
            Assert.Equal(new DateTime(2024, 3, 5), r.ReleaseDate);
            Assert.Equal("app", r.ListSources.Single().Source);
            Assert.True(r.ListSources[0].WithSubdirs);
            Assert.Equal("/q", r.Runs.Single().Parameters);
            Assert.Equal(48655, r.Firewall.Ports.Single().Port);
            Assert.Equal("Lib.dll", r.Assemblies.Registers.Single().Program);
        }

        [Fact]
        public void WrittenScriptIsReadBackFromFileAndString()
        {
            var file = Path.Combine(Root, "Install.xml");
            Script().Write(file, true);

            AssertSame(MainScript.Read(file, true));
            AssertSame(MainScript.ReadFromString(File.ReadAllText(file)));
            // A missing file and unparsable text both read as null rather than throwing.
            Assert.Null(MainScript.Read(Path.Combine(Root, "none.xml"), true));
            Assert.Null(MainScript.ReadFromString("<root"));
        }

        [Fact]
        public void PackageIsBuiltFromSourceFolderAndRead()
        {
            Put("src/app/a.dll", "aaa");
            Put("src/app/sub/b.dll", "bbbb");
            var script = Script();
            var xml = Path.Combine(Root, "out", "Install.xml");
            script.Write(xml, true);
            var zip = Path.Combine(Root, "out", "Install.zip");

            // ZipMakeFromScript reads the files named by the script's source descriptions under
            // CoreSourcePath, so a.dll and b.dll must exist before it runs; on failure its error
            // text becomes the assertion message.
            Assert.True(UpdateUtils.ZipMakeFromScript(zip, script, xml, null, null, out var error), error);

            AssertSame(MainScript.ReadFromZip(zip));
            using (var archive = ZipFile.OpenRead(zip))
            {
                // The two unique source files are stored under the numbered entries 1 and 2, next
                // to the serialized index and the script.
                Assert.Equal(new[] { "1", "2", "indexes.bin", "Install.xml" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
                DescriptSources index;
                using (var s = archive.GetEntry("indexes.bin").Open())
                using (var m = new MemoryStream())
                {
                    s.CopyTo(m);
                    m.Position = 0;
                    index = (DescriptSources)UpdateUtils.DeserializeFromStream(m);
                }
                // The index maps each target file to its stored entry: b.dll from src/app/sub
                // lands at app/sub because DestDir is empty and WithSubdirs keeps the subfolder.
                var b = index.TargetFiles.Single(f => f.UniqueFile.PureFileName == "b.dll");
                Assert.Equal(Path.Combine("app", "sub"), b.TargetRelativePath);
                Assert.Equal("bbbb", new StreamReader(archive.GetEntry(b.UniqueFile.EntryName).Open()).ReadToEnd());
                // Every unique file in the packaged index has its SourcePath emptied.
                Assert.All(index.UniqueFiles, u => Assert.Equal(string.Empty, u.SourcePath));
            }
        }

        [Fact]
        public void SourcesAreDedupedAndConflictsReported()
        {
            Put("src/one/same.dll", "same");
            Put("src/two/same.dll", "same");
            Put("src/one/clash.dll", "first");
            Put("src/three/clash.dll", "second!");
            // same.dll has equal content in one and two, while clash.dll has different content in
            // one and three, and both clash copies target DestDir x.
            var s = new MainScript { CoreSourcePath = Path.Combine(Root, "src") };
            s.ListSources.Add(new SourceDescription { Source = "one", DestDir = "x" });
            s.ListSources.Add(new SourceDescription { Source = "two", DestDir = "y" });
            s.ListSources.Add(new SourceDescription { Source = "three", DestDir = "x" });

            var d = s.MakeDescriptSources();

            // The equal file in two targets is stored once.
            Assert.Equal(1, d.UniqueFiles.Single(u => u.PureFileName == "same.dll").Count);
            Assert.Equal(2, d.TargetFiles.Count(t => t.UniqueFile.PureFileName == "same.dll"));
            // A different file for the same target is refused and reported; the first one stays.
            Assert.Contains(d.Errors, e => e.Contains("clash.dll"));
            // The refused copy is the one from three, so the target keeps the file from the
            // earlier entry in ListSources.
            Assert.Equal(Path.Combine(Root, "src", "one", "clash.dll"), d.TargetFiles.Single(t => t.UniqueFile.PureFileName == "clash.dll").UniqueFile.SourcePath);
        }

        [Fact]
        public void SystemSourceSubfoldersKeepRegisterFlag()
        {
            Put("src/sys/top.ocx", "t");
            Put("src/sys/deep/inner.ocx", "i");
            var s = new MainScript { CoreSourcePath = Path.Combine(Root, "src") };
            s.ListSystems.Add(new SourceSystemDescription { Source = "sys", WithSubdirs = true, Register = true });

            // inner.ocx sits in a subfolder, so both files must carry the Register flag of their
            // SourceSystemDescription.
            var d = s.MakeDescriptSources();

            Assert.Equal(2, d.TargetFiles.Count);
            Assert.All(d.TargetFiles, t => Assert.True(t.Register));
        }
    }
}
