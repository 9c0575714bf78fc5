/*
 * Exercises the file-transfer host end to end and its storage rules directly.
 * LanCommunicatorJobTests share one Host on loopback through HostFixture and send each job through
 * a LanCommunicator, where a relative path names a repository folder, then a container stored as a
 * .unit file in it, then a path inside the container. StorageRuleTests work on the container,
 * recycle-bin and path-numbering code directly on temporary folders, without a host. Call bounds
 * every host call with a timeout, so a lost answer fails the test instead of hanging it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using FileTransfer.AbstractLayer;
using FileTransfer.Log;
using FileTransfer.Utils;
using Xunit;

namespace FileTransfer.Tests
{
    public class HostFixture : IDisposable
    {
        /// <summary>
        /// Made absolute so the tests can check under it the files the host writes for each job.
        /// </summary>
        public readonly string Root = Path.GetFullPath(ConfigurationManager.AppSettings["FileTransferRootPath"]);
        private readonly Host _host = new Host { Log = new NLogWrapper() };

        public HostFixture()
        {
            // Leftovers from an earlier run are removed before the host starts, so counts and
            // listings start from an empty root.
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            _host.Start();
        }

        public void Dispose()
        {
            _host.Stop();
            Directory.Delete(Root, true);
        }
    }

    internal static class TestFiles
    {
        /// <summary>
        /// P only shortens Path.Combine, so the tests build paths with the host platform's
        /// separator.
        /// </summary>
        public static string P(params string[] parts) => Path.Combine(parts);

        public static string NewFolder()
        {
            // A fresh, uniquely named folder per call keeps test sources and destinations apart.
            var path = Path.Combine(Path.GetTempPath(), "ft-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static string Write(string path, string text)
        {
            // Parent folders are created first, so nested paths can be written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }
    }

    /// <summary>
    /// Each job through LanCommunicator against a Host on loopback (port and root from App.config).
    /// </summary>
    public class LanCommunicatorJobTests : IClassFixture<HostFixture>
    {
        private readonly string _root;
        /// <summary>
        /// One communicator, created with only the loopback address, serves every test of the
        /// class.
        /// </summary>
        private readonly LanCommunicator _client = new LanCommunicator("127.0.0.1");

        public LanCommunicatorJobTests(HostFixture fixture)
        {
            _root = fixture.Root;
        }

        private static T Call<T>(Func<T> call) where T : AbstractResponseCommand
        {
            // The call runs on the thread pool, so a host that never answers fails the assert
            // after 60 seconds instead of blocking the test run.
            var task = Task.Run(call);
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "no answer from the host");
            return task.Result;
        }

        private void Put(string relativePath, string text)
        {
            // Each put sends a single file named f from its own folder, so AddingCount 1 confirms
            // that exactly this file was stored under relativePath.
            var source = TestFiles.Write(TestFiles.P(TestFiles.NewFolder(), "f"), text);
            var response = Call(() => _client.Put(relativePath, source));
            Assert.Null(response.Error);
            Assert.Equal(1, response.AddingCount);
        }

        private string[] ListPaths(string relativePath)
        {
            var response = Call(() => _client.List(relativePath));
            Assert.Null(response.Error);
            // Sorted so the comparison doesn't depend on the order in which the host lists files.
            return response.FileUnits.Select(f => f.RelativePath).OrderBy(p => p).ToArray();
        }

        [Fact]
        public void Ping_ReportsFreeSpace()
        {
            var response = Call(() => _client.Ping());
            Assert.Null(response.Error);
            Assert.True(response.FreeSizeInMByte > 0);
        }

        [Fact]
        public void Create_MakesRepository_AndRefusesTooDeepPaths()
        {
            Assert.Null(Call(() => _client.Create("Created")).Error);
            Assert.True(Directory.Exists(TestFiles.P(_root, "Created")));

            // Error carries the exception object, so its type can be checked: a folder under the
            // plain repository Created is refused, yet Clinic under UniversalCPR1 is created.
            Assert.IsType<InvalidOperationException>(Call(() => _client.Create(TestFiles.P("Created", "Sub"))).Error);

            Assert.Null(Call(() => _client.Create(TestFiles.P("UniversalCPR1", "Clinic"))).Error);
            Assert.True(Directory.Exists(TestFiles.P(_root, "UniversalCPR1", "Clinic")));
        }

        [Fact]
        public void PutAndGet_RoundTripFilesAndFolders()
        {
            var source = TestFiles.NewFolder();
            var file = TestFiles.Write(TestFiles.P(source, "a.txt"), "alpha");
            var written = new DateTime(2020, 1, 2, 3, 4, 5);
            File.SetLastWriteTime(file, written);
            TestFiles.Write(TestFiles.P(source, "folder", "x.txt"), "x");
            TestFiles.Write(TestFiles.P(source, "folder", "sub", "y.txt"), "y");

            // A single file goes to docs/a.txt inside container Box; the folder put then adds
            // x.txt and sub/y.txt, keeping the sub level, for a count of two.
            Assert.Equal(1, Call(() => _client.Put(TestFiles.P("PutGet", "Box", "docs", "a.txt"), file)).AddingCount);
            Assert.Equal(2, Call(() => _client.Put(TestFiles.P("PutGet", "Box", "folder"), TestFiles.P(source, "folder"))).AddingCount);
            // The container is the file Box.unit in the repository folder PutGet, not a folder
            // named Box.
            Assert.True(File.Exists(TestFiles.P(_root, "PutGet", "Box.unit")));

            var destination = TestFiles.NewFolder();
            // Get writes the whole relative path under the destination, repository and container
            // included, and sets the stored write time on each file.
            var response = Call(() => _client.Get(TestFiles.P("PutGet", "Box"), destination, false));
            Assert.Null(response.Error);
            Assert.Equal(3, response.FileUnits.Length);
            var got = TestFiles.P(destination, "PutGet", "Box", "docs", "a.txt");
            Assert.Equal("alpha", File.ReadAllText(got));
            Assert.Equal(written, File.GetLastWriteTime(got));
            Assert.Equal("y", File.ReadAllText(TestFiles.P(destination, "PutGet", "Box", "folder", "sub", "y.txt")));

            // With no destination, the content comes back in the response instead, as the UTF-8
            // bytes written.
            var single = Call(() => _client.Get(TestFiles.P("PutGet", "Box", "folder", "x.txt"), null, false));
            Assert.Equal("x", System.Text.Encoding.UTF8.GetString(single.FileUnits.Single().Content));
        }

        [Fact]
        public void List_ShowsRepositoryAndContainerWithoutContent()
        {
            Put(TestFiles.P("Listed", "Box", "a.txt"), "a");

            var repository = Call(() => _client.List("Listed"));
            Assert.Null(repository.Error);
            // Listing a repository returns file system entries, where the container shows as its
            // .unit file.
            Assert.Contains(repository.FileSystemInfos, info => info.Name == "Box.unit");

            var container = Call(() => _client.List(TestFiles.P("Listed", "Box")));
            Assert.Equal("a.txt", container.FileUnits.Single().RelativePath);
            // A container listing gives paths only, and Content stays null.
            Assert.Null(container.FileUnits.Single().Content);

            Assert.IsType<DirectoryNotFoundException>(Call(() => _client.List(TestFiles.P("Listed", "None"))).Error);
        }

        [Fact]
        public void Rename_PathInsideContainer_Container_AndFolder()
        {
            Put(TestFiles.P("Ren", "Box", "docs", "a.txt"), "a");
            Put(TestFiles.P("Ren", "Box", "docs", "b.txt"), "b");
            Put(TestFiles.P("Ren", "Box", "other.txt"), "o");

            // Renaming a folder inside a container renames each file under it, so the count is 2,
            // and the new name is a single segment.
            Assert.Equal(2, Call(() => _client.Rename(TestFiles.P("Ren", "Box", "docs"), "papers")).RenamingCount);
            Assert.Equal(new[] { "other.txt", TestFiles.P("papers", "a.txt"), TestFiles.P("papers", "b.txt") }, ListPaths(TestFiles.P("Ren", "Box")));
            // A new path that clashes with a file kept is refused.
            Assert.Equal(-1, Call(() => _client.Rename(TestFiles.P("Ren", "Box", "other.txt"), TestFiles.P("papers", "a.txt"))).RenamingCount);

            // Renaming the container counts 1 and replaces Box.unit with Crate.unit holding all
            // three files; renaming the repository then moves the folder with its containers.
            Assert.Equal(1, Call(() => _client.Rename(TestFiles.P("Ren", "Box"), "Crate")).RenamingCount);
            Assert.False(File.Exists(TestFiles.P(_root, "Ren", "Box.unit")));
            Assert.Equal(3, ListPaths(TestFiles.P("Ren", "Crate")).Length);

            Assert.Equal(1, Call(() => _client.Rename("Ren", "Ren2")).RenamingCount);
            Assert.True(File.Exists(TestFiles.P(_root, "Ren2", "Crate.unit")));
            Assert.False(Directory.Exists(TestFiles.P(_root, "Ren")));
        }

        [Fact]
        public void Delete_ToBin_Forever_AtAll_AndWholeContainer()
        {
            Put(TestFiles.P("Del", "Box", "a.txt"), "a");
            Put(TestFiles.P("Del", "Box", "b.txt"), "b");
            Put(TestFiles.P("Del", "Box", "c.txt"), "c");

            // Delete moves the file to the bin along with the user name and the container file
            // name, where RecyclerList finds it.
            Assert.Equal(1, Call(() => _client.Delete(TestFiles.P("Del", "Box", "a.txt"), "alice")).DeletingCount);
            Assert.Equal(new[] { "b.txt", "c.txt" }, ListPaths(TestFiles.P("Del", "Box")));
            var bin = Call(() => _client.RecyclerList(TestFiles.P("Del", "Box"))).DeletedFiles.Single();
            Assert.Equal("a.txt", bin.FileUnit.RelativePath);
            Assert.Equal("alice", bin.UserName);
            Assert.Equal("Box.unit", bin.ContainerFileName);

            // DeleteForever empties the bin entry for a.txt that Delete left behind.
            Assert.Equal(1, Call(() => _client.DeleteForever(TestFiles.P("Del", "Box", "a.txt"), "alice", null)).DeletingCount);
            Assert.Empty(Call(() => _client.RecyclerList(TestFiles.P("Del", "Box"))).DeletedFiles);

            // DeleteAtAll removes the live file without passing it through the bin.
            Assert.Equal(1, Call(() => _client.DeleteAtAll(TestFiles.P("Del", "Box", "b.txt"), "alice")).DeletingCount);
            Assert.Equal(new[] { "c.txt" }, ListPaths(TestFiles.P("Del", "Box")));
            Assert.Empty(Call(() => _client.RecyclerList(TestFiles.P("Del", "Box"))).DeletedFiles);

            // Deleting the container path itself removes the whole .unit file, counted as one.
            Assert.Equal(1, Call(() => _client.Delete(TestFiles.P("Del", "Box"), "alice")).DeletingCount);
            Assert.False(File.Exists(TestFiles.P(_root, "Del", "Box.unit")));
        }

        [Fact]
        public void RecyclerGet_WritesDeletedFile_AndRestoreRenumbersClash()
        {
            Put(TestFiles.P("Bin", "Box", "docs", "a.txt"), "old");
            Call(() => _client.Delete(TestFiles.P("Bin", "Box", "docs", "a.txt"), "bob"));

            var destination = TestFiles.NewFolder();
            // RecyclerGet writes the deleted copy under the destination with its full relative
            // path and reports who deleted it.
            var got = Call(() => _client.RecyclerGet(TestFiles.P("Bin", "Box", "docs", "a.txt"), destination, false));
            Assert.Equal("bob", got.DeletedFiles.Single().UserName);
            Assert.Equal("old", File.ReadAllText(TestFiles.P(destination, "Bin", "Box", "docs", "a.txt")));

            Put(TestFiles.P("Bin", "Box", "docs", "a.txt"), "new");
            // Restoring onto a path now taken by a new file numbers both the folder and the file,
            // giving docs (1)/a (1).txt, and leaves the new file in place.
            var restored = Call(() => _client.Restore(TestFiles.P("Bin", "Box", "docs", "a.txt"), "bob", null));
            Assert.Null(restored.Error);
            var renumbered = TestFiles.P("docs (1)", "a (1).txt");
            Assert.Equal(new[] { renumbered }, restored.RestoredFiles);

            var output = TestFiles.NewFolder();
            Call(() => _client.Get(TestFiles.P("Bin", "Box"), output, false));
            Assert.Equal("new", File.ReadAllText(TestFiles.P(output, "Bin", "Box", "docs", "a.txt")));
            Assert.Equal("old", File.ReadAllText(TestFiles.P(output, "Bin", "Box", renumbered)));
            // The restored entry leaves the bin.
            Assert.Empty(Call(() => _client.RecyclerList(TestFiles.P("Bin", "Box"))).DeletedFiles);
        }

        [Fact]
        public void RecyclePart_EmptiedByDeleteForever_IsNotReusedForTheNextDelete()
        {
            Put(TestFiles.P("Bin9", "Box", "a.txt"), "a");
            Put(TestFiles.P("Bin9", "Box", "b.txt"), "b");
            Call(() => _client.Delete(TestFiles.P("Bin9", "Box", "a.txt"), "bob"));
            // The first delete creates a bin part and DeleteForever empties it; the second delete
            // must still be kept and readable.
            Assert.Equal(1, Call(() => _client.DeleteForever(TestFiles.P("Bin9", "Box", "a.txt"), "bob", null)).DeletingCount);

            Call(() => _client.Delete(TestFiles.P("Bin9", "Box", "b.txt"), "bob"));
            var destination = TestFiles.NewFolder();
            Assert.Single(Call(() => _client.RecyclerGet(TestFiles.P("Bin9", "Box", "b.txt"), destination, false)).DeletedFiles);
            Assert.Equal("b", File.ReadAllText(TestFiles.P(destination, "Bin9", "Box", "b.txt")));
        }

        [Fact]
        public void Restore_TakesOutOnlyTheRestoredContainersBinEntry()
        {
            foreach (var box in new[] { "Box1", "Box2" })
            {
                Put(TestFiles.P("Bin24", box, "a.txt"), box);
                Call(() => _client.Delete(TestFiles.P("Bin24", box, "a.txt"), "bob"));
            }

            // Both containers of one repository hold a deleted a.txt, so restoring Box2's copy
            // must not touch Box1's entry.
            Assert.Null(Call(() => _client.Restore(TestFiles.P("Bin24", "Box2", "a.txt"), "bob", null)).Error);
            Assert.Empty(Call(() => _client.RecyclerList(TestFiles.P("Bin24", "Box2"))).DeletedFiles);
            Assert.Single(Call(() => _client.RecyclerList(TestFiles.P("Bin24", "Box1"))).DeletedFiles);
        }

        [Fact]
        public void ContainerAbovePartLimit_IsSplitIntoPartsWithIndex()
        {
            var source = TestFiles.NewFolder();
            // Two files of 51 MiB each (53,477,376 bytes of zeros) make the container large, while
            // the two text files stay small.
            var big = new byte[51 * 1024 * 1024];
            File.WriteAllBytes(TestFiles.P(source, "big1.bin"), big);
            File.WriteAllBytes(TestFiles.P(source, "big2.bin"), big);
            TestFiles.Write(TestFiles.P(source, "docs", "x.txt"), "x");
            TestFiles.Write(TestFiles.P(source, "docs", "y.txt"), "y");

            try
            {
                Assert.Equal(4, Call(() => _client.Put(TestFiles.P("Split", "Big"), source)).AddingCount);
            }
            finally
            {
                // The large source is deleted right away, even when the put fails.
                Directory.Delete(source, true);
            }

            var folder = TestFiles.P(_root, "Split");
            // A split container has no Big.unit; its files sit in numbered Big_N.punit parts,
            // listed in the Big.units XML index with one File element per file and its part in
            // ContainerFileName.
            Assert.False(File.Exists(TestFiles.P(folder, "Big.unit")));
            Assert.True(File.Exists(TestFiles.P(folder, "Big_0.punit")));
            Assert.True(File.Exists(TestFiles.P(folder, "Big_1.punit")));
            var index = XElement.Load(TestFiles.P(folder, "Big.units")).Elements("File").ToArray();
            Assert.Equal(4, index.Length);
            // The four files spread over exactly two parts.
            Assert.Equal(2, index.Select(e => (string)e.Attribute("ContainerFileName")).Distinct().Count());

            // Both small files share one part; each index entry follows the rename.
            Assert.Equal(2, Call(() => _client.Rename(TestFiles.P("Split", "Big", "docs"), "papers")).RenamingCount);
            Assert.Equal(new[] { "big1.bin", "big2.bin", TestFiles.P("papers", "x.txt"), TestFiles.P("papers", "y.txt") },
                ListPaths(TestFiles.P("Split", "Big")));

            var destination = TestFiles.NewFolder();
            Call(() => _client.Get(TestFiles.P("Split", "Big", "papers", "y.txt"), destination, false));
            // The renamed path is found through the index and read from its part.
            Assert.Equal("y", File.ReadAllText(TestFiles.P(destination, "Split", "Big", "papers", "y.txt")));
        }
    }

    public class StorageRuleTests
    {
        [Fact]
        public void Load_RecoversContainerFromOldBackFile_AndSaveLeavesNoBackFile()
        {
            var unitFile = TestFiles.P(TestFiles.NewFolder(), "Box.unit");
            var container = ContainerUnit.Create(new[] { new FileUnit("a.txt", new byte[] { 1, 2 }) });
            // Saving a second time over an existing file must still leave no .back file behind.
            Assert.Null(ContainerUnit.Save(container, unitFile, null));
            Assert.Null(ContainerUnit.Save(container, unitFile, null));
            var backFile = Path.ChangeExtension(unitFile, ".back");
            Assert.False(File.Exists(backFile));

            // A save that stopped after moving the container aside leaves only the .back file.
            File.Move(unitFile, backFile);
            File.SetLastWriteTime(backFile, DateTime.Now.AddMinutes(-10));

            // Load finds no Box.unit but finds the .back file, moves it back into place and reads
            // it.
            var loaded = ContainerUnit.Load(unitFile, null);
            Assert.Equal("a.txt", loaded.FileUnits.Single().RelativePath);
            Assert.True(File.Exists(unitFile));
            Assert.False(File.Exists(backFile));
        }

        [Fact]
        public void CheckFileNotLocked_NamesTheProcessHoldingTheFile()
        {
            var file = TestFiles.Write(TestFiles.P(TestFiles.NewFolder(), "held.unit"), "x");
            using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // With the file held open by this test process, the thrown message contains Self.
                var error = Assert.Throws<Exception>(() => FileService.CheckFileNotLocked(file, 0));
                Assert.Contains("Self", error.Message);
            }

            // Once the handle is closed, the same check passes without throwing.
            FileService.CheckFileNotLocked(file, 0);
        }

        [Fact]
        public void FileNumbers_GoBeforeCustomSuffix_AndAreReadBack()
        {
            // The first segment R is kept, while doc.unit and a_custom.xml get the number placed
            // before .unit and before the _custom suffix.
            Assert.Equal(TestFiles.P("R", "doc (2).unit", "a (2)_custom.xml"),
                AbstractFileTransferCommunicator.AddRelativePathFileNumber(TestFiles.P("R", "doc.unit", "a_custom.xml"), 2));
            // The number is read back from a name that adds a space and a bracketed number to the
            // base directory name; a non-number or a different name gives 0.
            Assert.Equal(3, AbstractFileTransferCommunicator.GetRedefinableDirectoryFileNumber(TestFiles.P("R", "doc"), TestFiles.P("R", "doc (3)")));
            Assert.Equal(0, AbstractFileTransferCommunicator.GetRedefinableDirectoryFileNumber(TestFiles.P("R", "doc"), TestFiles.P("R", "doc (x)")));
            Assert.Equal(0, AbstractFileTransferCommunicator.GetRedefinableDirectoryFileNumber(TestFiles.P("R", "doc"), TestFiles.P("R", "docs")));
        }

        [Fact]
        public void RecyclerDeleteForever_TakesOutTheIndexEntryOfItsContainerAndTime()
        {
            var bin = new Recycle.RecyclingWrapper(TestFiles.P(TestFiles.NewFolder(), "S.recycler"), null);
            var time = new DateTime(2024, 1, 2, 3, 4, 5);
            // Local helper that builds a one-byte bin entry deleted by bob.
            DeletedFileWrapper Deleted(string box, string path, DateTime at) => new DeletedFileWrapper(box, new FileUnit(path, new byte[] { 1 }), "bob", at);
            // Box1 and Box2 both hold a.txt, and Box1 holds c.txt deleted twice, one second apart.
            bin.Put(new[] { Deleted("Box1.unit", "a.txt", time), Deleted("Box2.unit", "a.txt", time),
                Deleted("Box1.unit", "c.txt", time), Deleted("Box1.unit", "c.txt", time.AddSeconds(1)) });

            // The container name and the path select the entry together, so Box1's a.txt stays.
            Assert.Equal(1, bin.Delete("Box2.unit", "a.txt", null));
            Assert.Empty(bin.List("Box2.unit", null, null));
            Assert.Single(bin.List("Box1.unit", "a.txt", null));

            // With a time list, only the entry deleted at that second goes, leaving the earlier
            // copy of c.txt.
            Assert.Equal(1, bin.Delete("Box1.unit", "c.txt", new[] { time.AddSeconds(1) }));
            Assert.Equal(time, bin.List("Box1.unit", "c.txt", null).Single().DeletedTime);
        }

        [Fact]
        public void LegacyRecycleFile_ThatCannotBeSplit_IsKeptAndTheErrorReported()
        {
            var folder = TestFiles.NewFolder();
            var legacyFile = TestFiles.P(folder, "S.recycler");
            // A two-file RecyclingContainer is saved in the old single-file layout, which
            // RecyclingWrapper is expected to split into parts.
            var legacy = new RecyclingContainer();
            legacy.Put(new[] { "a.txt", "b.txt" }.Select(path => new DeletedFileWrapper("Box.unit", new FileUnit(path, new byte[] { 1 }), "bob", DateTime.Now)).ToArray());
            Assert.Null(RecyclingContainer.Save(legacy, legacyFile, null));
            // A folder in the way of the first part file makes writing that part fail.
            var blocker = Directory.CreateDirectory(TestFiles.P(folder, "S_0.precycler"));

            // Splitting fails on the blocked part, the error comes out of the constructor, and the
            // legacy file is left in place.
            Assert.ThrowsAny<Exception>(() => new Recycle.RecyclingWrapper(legacyFile, null));
            Assert.True(File.Exists(legacyFile));

            blocker.Delete();
            // With the way clear, the same file splits and both entries are listed.
            Assert.Equal(2, new Recycle.RecyclingWrapper(legacyFile, null).List(null, null, null).Length);
        }

        [Fact]
        public void RenamedSingleContainer_KeepsLaterChangesUnderItsNewName()
        {
            var folder = TestFiles.NewFolder();
            var wrapper = new Units.ContainerWrapper(TestFiles.P(folder, "Box.unit"), null);
            // Read is called before the first Put even though Box.unit doesn't exist yet.
            wrapper.Read();
            wrapper.Put(new[] { new FileUnit("a.txt", new byte[] { 1 }) });
            wrapper.Save();

            wrapper.Put(new[] { new FileUnit("b.txt", new byte[] { 2 }) });
            // The Put just before Rename has not been saved yet, and it must end up in
            // Renamed.unit.
            wrapper.Rename("Renamed");
            wrapper.Save();

            Assert.False(File.Exists(TestFiles.P(folder, "Box.unit")));
            Assert.Equal(2, ContainerUnit.Load(TestFiles.P(folder, "Renamed.unit"), null).FileUnits.Length);
        }
    }
}
