/*
 * Verifies that every module the shell would create at startup is in the build output and has the
 * shape the shell needs. The test reads the ModuleSettings section from the shell's config file
 * and adds the settings module. For each assembly and type name it reads the assembly's metadata
 * with Mono.Cecil, checking for a concrete class with a public one-string constructor that
 * inherits AbstractModule.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Client.Base.ConfigurationModel;
using Mono.Cecil;
using Xunit;

namespace ZentaNex.Tests
{
    /// <summary>
    /// The shell (App.LoginAndStart/LoadModules) reads &lt;ModuleSettings&gt; from its config and creates each
    /// module with Activator.CreateInstance(Assembly.LoadFrom(Assembly).GetType(Type), Name) as AbstractModule.
    /// WPF doesn't load here, so the built assemblies are read as metadata only.
    /// </summary>
    public class ShippedModulesTests
    {
        private const string Shell = "Universal eClaims.exe";
        private const string AbstractModule = "Client.Base.Modules.AbstractLayer.AbstractModule";
        private static readonly string Dir = Path.GetDirectoryName(new System.Uri(typeof(ShippedModulesTests).Assembly.CodeBase).LocalPath); // the build output, not the shadow copy

        [Fact]
        public void EachModuleTheShellCreatesExistsWithItsNameConstructor()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(Dir, Shell + ".config") };
            // The as cast gives null if the section is missing or of another type, which the next
            // assert reports.
            var section = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("ModuleSettings") as ModuleSection;
            Assert.NotNull(section);

            // The settings module is created by the shell itself: new GlobalSettings.Module("Settings").
            var modules = new List<(string Assembly, string Type)> { (Shell, "ZentaNex.GlobalSettings.Module") };
            modules.AddRange(section.Modules.OfType<Module>().Select(m => (m.Assembly, m.Type)));

            // Base types may live in other assemblies of the build folder; searching that folder
            // lets Resolve find them.
            var resolver = new DefaultAssemblyResolver();
            resolver.AddSearchDirectory(Dir);
            foreach (var (assembly, typeName) in modules)
            {
                var path = Path.Combine(Dir, assembly);
                Assert.True(File.Exists(path), $"{assembly} is not in the build");
                using (var module = ModuleDefinition.ReadModule(path, new ReaderParameters { AssemblyResolver = resolver }))
                {
                    var type = module.GetType(typeName);
                    Assert.True(type != null && !type.IsAbstract, $"{typeName} is not a class in {assembly}");
                    Assert.True(type.Methods.Any(m => m.IsConstructor && m.IsPublic && !m.IsStatic && m.Parameters.Count == 1
                        && m.Parameters[0].ParameterType.FullName == "System.String"), $"{typeName} has no public (string name) constructor");
                    var baseType = type.BaseType;
                    // Walks up the base chain by resolving each base type's definition. An
                    // unresolvable link ends the walk with null and fails the check.
                    while (baseType != null && baseType.FullName != AbstractModule)
                        baseType = baseType.Resolve()?.BaseType;
                    Assert.True(baseType != null, $"{typeName} is not an {AbstractModule}");
                }
            }
        }
    }
}
