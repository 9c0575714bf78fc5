/*
 * Tests that ServerConfiguration reads appSettings keys, the ProcessSettings and AssemblySettings
 * sections and its defaults from one config file, and that it rewrites flagged keys in encrypted
 * form. MakeConfig writes each test's configuration into a fresh temporary directory and returns
 * an exe path beside it. ConfigFileOwner passes that exe path to ServerConfiguration as an
 * assembly Location. Each test then builds its own ServerConfiguration and checks the properties
 * it exposes.
 */
using System;
using System.IO;
using System.Linq;
using UniversalInfrastructure.ConfigurationModel;
using Xunit;

namespace UniversalInfrastructure.Tests
{
    /// <summary>
    /// Points ServerConfiguration at a config file of the test's own.
    /// </summary>
    internal class ConfigFileOwner : System.Reflection.Assembly
    {
        /// <summary>
        /// The path returned as Location; MakeConfig supplies the exe path whose .config sibling
        /// holds the test settings.
        /// </summary>
        private readonly string _location;
        public ConfigFileOwner(string location) { _location = location; }
        public override string Location => _location;
    }

    public class ConfigurationTests
    {
        /// <summary>
        /// Registers the two custom sections by type name so their elements can be bound; a test
        /// body that uses either section must begin with this text.
        /// </summary>
        private const string Sections = @"<configSections>
    <section name=""ProcessSettings"" type=""UniversalInfrastructure.ConfigurationModel.ProcessSection, UniversalInfrastructure"" />
    <section name=""AssemblySettings"" type=""UniversalInfrastructure.ConfigurationModel.AssemblySection, UniversalInfrastructure"" />
  </configSections>";

        /// <summary>
        /// Each call makes a new directory named with a fresh Guid, so no two tests write the same
        /// file. It returns the exe path, not the config path, because the config is located by
        /// appending .config to it.
        /// </summary>
        private static string MakeConfig(string body)
        {
            var dir = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            var exe = Path.Combine(dir, "UniversalService.exe");
            // Only the .config file is written, never the exe itself; the body is wrapped in a
            // single configuration root after the XML declaration.
            File.WriteAllText(exe + ".config", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n" + body + "\n</configuration>");
            return exe;
        }

        [Fact]
        public void ServerConfigurationReadsSettingsSectionsAndEncryptsFlaggedKeys()
        {
            var exe = MakeConfig(Sections + @"
  <appSettings>
    <add key=""CheckInterval"" value=""1234"" />
    <add key=""PostMarkAccountToken"" value=""token-1"" />
  </appSettings>
  <ProcessSettings>
    <Process Name=""EClaims"" Assembly=""EClaimsProcess.dll"" Type=""EClaimsProcess.Process"" RestartDelay=""3000"" NumberMissedIntervalsToRestart=""3"" StartUsing=""2020-01-31"" />
    <Process Name=""Other"" Assembly=""Other.dll"" Type=""Other.Process"" />
  </ProcessSettings>
  <AssemblySettings>
    <Assembly Path=""Shared.dll"" />
  </AssemblySettings>");

            var config = new ServerConfiguration(new ConfigFileOwner(exe));
            // Building a ServerConfiguration makes it the CurrConfig instance.
            Assert.Same(config, ServerConfiguration.CurrConfig);
            Assert.Equal(1234, config.CheckInterval);
            // CheckIntervalDeviation is absent from this file, so 20000 is its default, while 1234
            // comes from appSettings.
            Assert.Equal(20000, config.CheckIntervalDeviation);

            // Process elements come back in file order.
            Assert.Equal(new[] { "EClaims", "Other" }, config.Processes.Select(p => p.Name));
            var eclaims = config.Processes[0];
            Assert.Equal("EClaimsProcess.dll", eclaims.Assembly);
            Assert.Equal("EClaimsProcess.Process", eclaims.Type);
            Assert.Equal(3000, eclaims.RestartDelay);
            Assert.Equal(3, eclaims.NumberMissedIntervalsToRestart);
            // Optional attributes that an element leaves out come back as null rather than zero.
            Assert.Null(eclaims.NumberMissedIntervalsToStop);
            Assert.Equal(new DateTime(2020, 1, 31), eclaims.StartUsing);
            Assert.Null(eclaims.EndUsing);
            Assert.Null(config.Processes[1].RestartDelay);
            Assert.Equal("Shared.dll", config.Assemblies.Single().Path);

            // The first read of a flagged key stores it encrypted; later reads give the plain value back.
            Assert.Equal("token-1", config.PostMarkAccountToken);
            var text = File.ReadAllText(exe + ".config");
            Assert.DoesNotContain("token-1", text);
            // The stored value is a space-separated list of at least two bytes, each written as 0x
            // followed by two uppercase hex digits.
            Assert.Matches("key=\"PostMarkAccountToken\" value=\"0x[0-9A-F]{2}( 0x[0-9A-F]{2})+\"", text);
            // A second ServerConfiguration reading the rewritten file turns the stored bytes back
            // into the plain token.
            Assert.Equal("token-1", new ServerConfiguration(new ConfigFileOwner(exe)).PostMarkAccountToken);
        }

        [Fact]
        public void MissingSectionsAndKeysFallBackToDefaults()
        {
            // With no configSections and no keys, the lists come back empty rather than null and
            // every setting takes its default.
            var config = new ServerConfiguration(new ConfigFileOwner(MakeConfig("<appSettings />")));
            Assert.Empty(config.Processes);
            Assert.Empty(config.Assemblies);
            Assert.Equal(5000, config.CheckInterval);
            Assert.False(config.ISTEST);
        }
    }
}
