/*
 * LibraryFixture starts a LibraryServer on the host and port of the first client endpoint in the
 * application config, keeping its data in a fresh temp folder, and sets the signed-in user. xUnit
 * shares that one fixture across every test in ClientServiceTests. The tests call ClientService's
 * static methods for labels, templates, downloads, audit entries and refusals, reading each call's
 * out error string, which is empty on success. Because all tests share one server, names get a
 * random suffix so that each test can pick out its own records.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using TxTemplateLib;
using TxTemplateLibrary.ServiceReference.TxLibrary;
using Veldenia.Models;
using Xunit;

namespace TxTemplateLibrary.Tests
{
    /// <summary>
    /// The template-library replacement (stubs/TxTemplateLib) on the loopback address of the shipped endpoint, and the
    /// signed-in user that ClientService sends with each change (set through its private setter: the login needs SQL Server).
    /// </summary>
    public class LibraryFixture : IDisposable
    {
        /// <summary>
        /// The GUID gives each fixture its own folder, and Dispose deletes it together with
        /// everything inside.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "TxTemplateLib-" + Guid.NewGuid().ToString("N"));
        private readonly LibraryServer _server;

        public LibraryFixture()
        {
            // Only the scheme, host and port of the configured address are kept, plus a trailing
            // slash, so the server listens at the address the proxy connects to.
            var endpoint = ((ClientSection)ConfigurationManager.GetSection("system.serviceModel/client")).Endpoints[0].Address;
            _server = new LibraryServer(endpoint.GetLeftPart(UriPartial.Authority) + "/", _folder);
            _server.Start();
            // Done in the constructor so the contract entry exists before any test makes its first
            // call.
            RegisterContractForMono(typeof(TxTemplateLibSoap));
            // SetValue with a null target sets the static property. The user name sa is the one
            // the audit test later expects in its log entry.
            typeof(Client.Base.Resources.CommonData).GetProperty("User").SetValue(null, new User { UserName = "sa" });
        }

        /// <summary>
        /// Mono's WCF finds the contract named in the config (the proxy's ConfigurationName) by scanning
        /// Assembly.GetTypes() of each loaded assembly, which throws for TxTemplateLibrary.exe: its WPF types need
        /// PresentationFramework, which Mono lacks. The contract is put into the cache that scan fills, as the scan
        /// would; .NET Framework matches ConfigurationName without a scan. Nothing is done off Mono.
        /// </summary>
        private static void RegisterContractForMono(Type contract)
        {
            // When the type is absent, configUtil is null; the null-conditional chain then makes
            // the pattern test fail, and the method returns without changing anything.
            var configUtil = typeof(ChannelFactory).Assembly.GetType("System.ServiceModel.Configuration.ConfigUtil");
            if (!(configUtil?.GetField("cached_named_config_types", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) is IList cache))
                return;
            var named = configUtil.Assembly.GetType("System.ServiceModel.Configuration.NamedConfigType");
            // The true argument lets Activator use the type's non-public constructor.
            var entry = Activator.CreateInstance(named, true);
            // The enum type is read from the Category property itself, so the name Contract is
            // parsed into whatever enum that property declares.
            named.GetProperty("Category").SetValue(entry, Enum.Parse(named.GetProperty("Category").PropertyType, "Contract"));
            // The name comes from the contract's own ServiceContractAttribute, which is the name
            // the config entry refers to.
            named.GetProperty("Name").SetValue(entry, contract.GetCustomAttribute<ServiceContractAttribute>().ConfigurationName);
            named.GetProperty("Type").SetValue(entry, contract);
            cache.Add(entry);
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>Each job of the program through ClientService, as its view models and dialogs call it.</summary>
    public class ClientServiceTests : IClassFixture<LibraryFixture>
    {
        /// <summary>
        /// This field is the shared out target for every call and holds only the latest call's
        /// error text. xUnit runs the tests of one class one at a time, so the field is not written
        /// concurrently.
        /// </summary>
        private static string _error;

        /// <summary>
        /// Both helpers check success the same way, an empty error and a positive id, and then
        /// return the id.
        /// </summary>
        private static int NewLabel(string name)
        {
            var id = ClientService.AddLabel(name, out _error);
            Assert.Equal(string.Empty, _error);
            Assert.True(id > 0);
            return id;
        }

        private static int Upload(string name, byte[] bytes)
        {
            var id = ClientService.UploadTemplate(name, bytes, out _error);
            Assert.Equal(string.Empty, _error);
            Assert.True(id > 0);
            return id;
        }

        /// <summary>
        /// Six hex characters of a new GUID keep names apart across tests and runs on the shared
        /// server.
        /// </summary>
        private static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 6);

        [Fact]
        public void Labels_are_added_renamed_and_deleted()
        {
            var name = Unique("Forms");
            var id = NewLabel(name);
            Assert.Contains(ClientService.GetLabels(out _error), l => l.Id == id && l.Name == name);

            // The error text is passed as the assertion message, so a failure shows the server's
            // reason.
            Assert.True(ClientService.RenameLabel(id, name + "2", out _error), _error);
            Assert.Contains(ClientService.GetLabels(out _error), l => l.Id == id && l.Name == name + "2");

            Assert.True(ClientService.DeleteLabel(id, out _error), _error);
            Assert.DoesNotContain(ClientService.GetLabels(out _error), l => l.Id == id);
        }

        [Fact]
        public void Uploaded_template_is_listed_by_its_label_and_all_and_counted()
        {
            // Two labels are made, but the template is given only the first, so the second one
            // demonstrates the empty cases below.
            var forms = NewLabel(Unique("Forms"));
            var letters = NewLabel(Unique("Letters"));
            var id = Upload(Unique("Intake"), new byte[] { 1, 2, 3 });
            Assert.True(ClientService.SetTemplateLabels(id, new[] { forms }, out _error), _error);

            var template = Assert.Single(ClientService.GetTemplates(forms, out _error));
            Assert.Equal(id, template.Id);
            Assert.Equal(forms, Assert.Single(template.Labels).Id);
            // Dates must reach the caller as local time.
            Assert.Equal(DateTimeKind.Local, template.Modified.Kind);
            Assert.Empty(ClientService.GetTemplates(letters, out _error));
            // A null label id lists templates under every label.
            Assert.Contains(ClientService.GetTemplates(null, out _error), t => t.Id == id);

            var counts = ClientService.GetLabelCounts(out _error);
            // The first count entry is the All row, and its count equals the length of the full
            // template list.
            Assert.Equal("All", counts[0].Name);
            Assert.Equal(ClientService.GetTemplates(null, out _error).Length, counts[0].Count);
            Assert.Equal(1, counts.Single(c => c.Id == forms).Count);
            Assert.Equal(0, counts.Single(c => c.Id == letters).Count);
        }

        [Fact]
        public void Template_is_renamed_with_its_own_files_and_its_description_changed()
        {
            var id = Upload(Unique("Consent"), new byte[] { 4, 5 });
            // EditCommand_Execute: a new name goes with the downloaded files, else only the description.
            Assert.True(ClientService.RenameTemplate(id, "Consent form", "signed", ClientService.DownloadTemplate(id, out _error), out _error), _error);
            Assert.True(ClientService.UpdateTemplate(id, "signed twice", out _error), _error);

            var template = ClientService.GetTemplates(null, out _error).Single(t => t.Id == id);
            Assert.Equal("Consent form", template.Name);
            Assert.Equal("signed twice", template.Description);
            // The content is unchanged by the rename because the rename sent back the downloaded
            // bytes.
            Assert.Equal(new byte[] { 4, 5 }, ClientService.DownloadTemplate(id, out _error));
        }

        [Fact]
        public void Download_gives_the_uploaded_bytes()
        {
            // The byte cast keeps only the low byte, so values wrap after 255 (256 becomes 0).
            // This gives a 3000-byte payload, larger than the small ones used elsewhere.
            var bytes = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            Assert.Equal(bytes, ClientService.DownloadTemplate(Upload(Unique("Report"), bytes), out _error));
            Assert.Equal(string.Empty, _error);
        }

        [Fact]
        public void Deleted_template_is_gone()
        {
            var id = Upload(Unique("Old"), new byte[] { 9 });
            Assert.True(ClientService.DeleteTemplate(id, out _error), _error);
            Assert.DoesNotContain(ClientService.GetTemplates(null, out _error), t => t.Id == id);
        }

        [Fact]
        public void Audit_log_holds_each_change_with_user_and_machine()
        {
            var name = Unique("Audited");
            Upload(name, new byte[] { 1 });
            // Matching the unique name in the description ties the single entry to this upload.
            var entry = Assert.Single(ClientService.GetAuditLogs(out _error), a => a.Description.Contains(name));
            // The four fields are compared as one tuple; sa is the user the fixture set.
            Assert.Equal(("TextTemplate", "Insert", "sa", "localhost"), (entry.Table, entry.Operation, entry.User, entry.Host));
        }

        [Fact]
        public void Empty_label_name_and_unknown_ids_are_refused_with_the_servers_reason()
        {
            // Refusals come back as a zero id, false or null, with the server's text in the error
            // string rather than as an exception.
            Assert.Equal(0, ClientService.AddLabel("", out _error));
            Assert.Equal("The label name is empty", _error);
            Assert.False(ClientService.DeleteTemplate(987654, out _error));
            Assert.Equal("Unknown template id 987654", _error);
            Assert.Null(ClientService.GetTemplates(987654, out _error));
            Assert.Equal("Unknown label id 987654", _error);
        }
    }
}
