/*
 * Holds the settings of an installation script and moves them to and from XML. ReadFromXml builds
 * an instance from a root element, and Read, ReadFromString and ReadFromZip feed it from a file, a
 * string or an Install.xml archive entry. Write does the reverse: scalar properties go through
 * XmlWritingService, then each non-empty list is written as its own section, and the raw source
 * lists are written only in full mode. MakeDescriptSources walks those source lists on disk under
 * CoreSourcePath and builds a FileDesc.DescriptSources. Write uses it in non-full mode, and
 * Write4Uninstalling trims the instance and saves it to the installer's setup file path.
 */
using ElteBex.Api.Utils;
using ElteBex.Xml;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ElteBex.Api.Install
{
    /// <summary>
    /// Scalar properties marked XmlElement are read and written by XmlReadingService.InitProperties
    /// and XmlWritingService.WriteProperties, while the list properties are handled by hand in
    /// ReadFromXml and Write under fixed element names that both sides must agree on.
    /// </summary>
    public class MainScript
    {
        [XmlElement]
        [System.ComponentModel.DefaultValue(false)]
        public bool IsFullInstall { get; set; }

        /// <summary>
        /// Used here only by AppNameWithVersion, where it is formatted with en-US month names.
        /// </summary>
        [XmlElement]
        public DateTime ReleaseDate { get; set; }

        [XmlElement]
        [System.ComponentModel.DefaultValue("Universal Office CPR Enterprise")]
        public string AppName { get; set; } = "Universal Office CPR Enterprise";

        /// <summary>
        /// Recomputed on every read from today's year, so the end of the range follows the clock;
        /// it has no setter and holds no state.
        /// </summary>
        public string AppCopyright => $"Copyright (C) 2001-{DateTime.Today.Year} Pelterel Software Inc.";

        [XmlElement]
        [System.ComponentModel.DefaultValue("Universal Office CPR")]
        public string DefaultGroupName { get; set; } = "Universal Office CPR";

        public string AppNameWithVersion => $"{AppName} Setup ver." + $"{AppVersion.Major}.{AppVersion.Minor}.{AppVersion.Build}," + $" {ReleaseDate.ToString("yyyy MMMM dd", CultureInfo.GetCultureInfo("en-US"))}";

        /// <summary>
        /// Unlike the DefaultValue attributes, these initializers are real starting values;
        /// EdtVersion is what the required framework versions further down are computed from.
        /// </summary>
        [XmlElement]
        public Version AppVersion { get; set; } = new Version(4, 4, 0, 0);

        [XmlElement]
        public Version EdtVersion { get; set; } = new Version(1, 3, 5, 0);

        /// <summary>
        /// DefaultValue assigns nothing, so a new instance starts with EmailPort 0 and with
        /// EmailSsl, Need20NetFramework and Need35NetFramework false, until a read sets them.
        /// </summary>
        [XmlElement]
        [System.ComponentModel.DefaultValue(587)]
        public int EmailPort { get; set; }

        [XmlElement]
        [System.ComponentModel.DefaultValue(true)]
        public bool EmailSsl { get; set; }

        [XmlElement]
        [System.ComponentModel.DefaultValue(false)]
        public bool EmailSend { get; set; }

        [XmlElement]
        [System.ComponentModel.DefaultValue("")]
        public string EmailHost { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the Email strings, UoInstallerPath, OutputDir and OutputFilename have no
        /// initializer and stay null until read or set.
        /// </summary>
        [XmlElement]
        [System.ComponentModel.DefaultValue("")]
        public string UoInstallerPath { get; set; }

        [XmlElement]
        [System.ComponentModel.DefaultValue("")]
        public string EmailUsername { get; set; } = string.Empty;

        [XmlElement]
        [System.ComponentModel.DefaultValue("")]
        public string EmailPassword { get; set; } = string.Empty;

        [XmlElement]
        [System.ComponentModel.DefaultValue("")]
        public string EmailTo { get; set; } = string.Empty;

        [XmlElement]
        [System.ComponentModel.DefaultValue("")]
        public string OutputDir { get; set; }

        [XmlElement]
        [System.ComponentModel.DefaultValue("")]
        public string OutputFilename { get; set; }

        /// <summary>
        /// Base folder that MakeDescriptSources and its helpers combine with every Source entry;
        /// when it is empty Path.Combine returns the entry unchanged, so relative entries resolve
        /// against the working directory.
        /// </summary>
        [XmlElement]
        [System.ComponentModel.DefaultValue("")]
        public string CoreSourcePath { get; set; } = string.Empty;

        /// <summary>
        /// The list properties are get-only and created with the object, so ReadFromXml fills them
        /// in place and callers add or remove items rather than replacing the lists.
        /// </summary>
        public List<ServerSourceDescription> ListDatas { get; } = new List<ServerSourceDescription>();
        public List<ServerSourceDescription> ListSqls { get; } = new List<ServerSourceDescription>();
        public List<SourceDescription> ListTemps { get; } = new List<SourceDescription>();
        public List<SourceDescription> ListSources { get; } = new List<SourceDescription>();
        public List<SourceSystemDescription> ListSystems { get; } = new List<SourceSystemDescription>();

        /// <summary>
        /// Filled only from the ListSystemFiles section on read; Write never writes this list
        /// itself but rebuilds that section from ListSystems on disk in non-full mode.
        /// </summary>
        public List<TargetSystemDescription> ListSystemFiles { get; } = new List<TargetSystemDescription>();

        /// <summary>
        /// Stored as Icon children of an InstallDelete element on both read and write.
        /// </summary>
        public List<InstallDelete> InstallDeletes { get; } = new List<InstallDelete>();

        public List<IconInfo> Icons { get; } = new List<IconInfo>();

        /// <summary>
        /// Holds four lists, DeletePorts, Ports, DeletedPrograms and AllowedPrograms, stored in XML
        /// as DeletePorts, AllowedPorts, DeletePrograms and AllowedPrograms.
        /// </summary>
        public FirewallInfo Firewall { get; } = new FirewallInfo();

        public List<RunInfo> Runs { get; } = new List<RunInfo>();

        /// <summary>
        /// Filled explicitly by ReadFromXml from the Assemblies section; RegSvr32 and Gacutils keep
        /// only Program values while Registers keep whole AssemblyRegister objects.
        /// </summary>
        public readonly AssembliesInfo Assemblies = new AssembliesInfo();

        /// <summary>
        /// Builds a fresh instance, so anything missing from the XML keeps its initializer value,
        /// and all list sections after the scalars are optional.
        /// </summary>
        private static MainScript ReadFromXml(System.Xml.Linq.XElement nRoot)
        {
            // crea una variabile locale classe, prende il root
            var mainScript = new MainScript();
            XmlReadingService.InitProperties(mainScript, nRoot); // inizia a scorrere le properties
                                                                 // cerca le liste in tutti i subroot, ogni lista ha l'elemento xml source (liste di property) e l'elemento dove metterle
            var eListDatas = XmlHelper.ElementByLocalName(nRoot, "ListDatas", false);
            if (eListDatas != null)
            {
                // Each child gets its own new object filled from that child's properties, and
                // items keep document order.
                foreach (var eSource in XmlHelper.ElementsByLocalName(eListDatas, "Source"))
                {
                    var source = new ServerSourceDescription();
                    XmlReadingService.InitProperties(source, eSource);
                    mainScript.ListDatas.Add(source);
                }
            }
            var eListSqls = XmlHelper.ElementByLocalName(nRoot, "ListSqls", false);
            if (eListSqls != null)
            {
                foreach (var eSource in XmlHelper.ElementsByLocalName(eListSqls, "Source"))
                {
                    var source = new ServerSourceDescription();
                    XmlReadingService.InitProperties(source, eSource);
                    mainScript.ListSqls.Add(source);
                }
            }
            var eListTemps = XmlHelper.ElementByLocalName(nRoot, "ListTemps", false);
            if (eListTemps != null)
            {
                foreach (var eSource in XmlHelper.ElementsByLocalName(eListTemps, "Source"))
                {
                    var source = new SourceDescription();
                    XmlReadingService.InitProperties(source, eSource);
                    mainScript.ListTemps.Add(source);
                }
            }
            var eListSources = XmlHelper.ElementByLocalName(nRoot, "ListSources", false);
            if (eListSources != null)
            {
                foreach (var eSource in XmlHelper.ElementsByLocalName(eListSources, "Source"))
                {
                    var source = new SourceDescription();
                    XmlReadingService.InitProperties(source, eSource);
                    mainScript.ListSources.Add(source);
                }
            }
            var eListSystems = XmlHelper.ElementByLocalName(nRoot, "ListSystems", false);
            if (eListSystems != null)
            {
                foreach (var eSource in XmlHelper.ElementsByLocalName(eListSystems, "Source"))
                {
                    var source = new SourceSystemDescription();
                    XmlReadingService.InitProperties(source, eSource);
                    mainScript.ListSystems.Add(source);
                }
            }
            // System files are read from Target children, the same name Write uses when it
            // rebuilds this section.
            var eListSystemFiles = XmlHelper.ElementByLocalName(nRoot, "ListSystemFiles", false);
            if (eListSystemFiles != null)
            {
                foreach (var eSource in XmlHelper.ElementsByLocalName(eListSystemFiles, "Target"))
                {
                    var source = new TargetSystemDescription();
                    XmlReadingService.InitProperties(source, eSource);
                    mainScript.ListSystemFiles.Add(source);
                }
            }
            // The section is named InstallDelete but its children are Icon elements, which matches
            // what Write emits.
            var eInstallDelete = XmlHelper.ElementByLocalName(nRoot, "InstallDelete", false);
            if (eInstallDelete != null)
            {
                foreach (var eSource in XmlHelper.ElementsByLocalName(eInstallDelete, "Icon"))
                {
                    var source = new InstallDelete();
                    XmlReadingService.InitProperties(source, eSource);
                    mainScript.InstallDeletes.Add(source);
                }
            }
            var eIcons = XmlHelper.ElementByLocalName(nRoot, "Icons", false);
            if (eIcons != null)
            {
                foreach (var eSource in XmlHelper.ElementsByLocalName(eIcons, "Icon"))
                {
                    var source = new IconInfo();
                    XmlReadingService.InitProperties(source, eSource);
                    mainScript.Icons.Add(source);
                }
            }
            var eFirewall = XmlHelper.ElementByLocalName(nRoot, "Firewall", false);
            if (eFirewall != null)
            {

                var eLdeletePort = XmlHelper.ElementByLocalName(eFirewall, "DeletePorts", false);
                if (eLdeletePort != null)
                {
                    foreach (var ePort in XmlHelper.ElementsByLocalName(eLdeletePort, "Port"))
                    {
                        // DeletePorts and AllowedPorts both contain Port elements read as
                        // PortInfo; only the parent element decides which list an entry joins.
                        var source = new PortInfo();
                        XmlReadingService.InitProperties(source, ePort);
                        mainScript.Firewall.DeletePorts.Add(source);
                    }
                }
                var eLallowedPort = XmlHelper.ElementByLocalName(eFirewall, "AllowedPorts", false);
                if (eLallowedPort != null)
                {
                    foreach (var ePort in XmlHelper.ElementsByLocalName(eLallowedPort, "Port"))
                    {
                        var source = new PortInfo();
                        XmlReadingService.InitProperties(source, ePort);
                        mainScript.Firewall.Ports.Add(source);
                    }
                }

                var eLdelete = XmlHelper.ElementByLocalName(eFirewall, "DeletePrograms", false);
                if (eLdelete != null)
                {
                    foreach (var eProgram in XmlHelper.ElementsByLocalName(eLdelete, "Program"))
                    {
                        // DeletePrograms and AllowedPrograms both use Program children but fill
                        // different types, DeletedProgram and AllowedProgram.
                        var source = new DeletedProgram();
                        XmlReadingService.InitProperties(source, eProgram);
                        mainScript.Firewall.DeletedPrograms.Add(source);
                    }
                }

                var eLallowed = XmlHelper.ElementByLocalName(eFirewall, "AllowedPrograms", false);
                if (eLallowed != null)
                {
                    foreach (var eProgram in XmlHelper.ElementsByLocalName(eLallowed, "Program"))
                    {
                        var source = new AllowedProgram();
                        XmlReadingService.InitProperties(source, eProgram);
                        mainScript.Firewall.AllowedPrograms.Add(source);
                    }
                }
            }
            var eRuns = XmlHelper.ElementByLocalName(nRoot, "Runs", false);
            if (eRuns != null)
            {
                foreach (var eSource in XmlHelper.ElementsByLocalName(eRuns, "Run"))
                {
                    var source = new RunInfo();
                    XmlReadingService.InitProperties(source, eSource);
                    mainScript.Runs.Add(source);
                }
            }
            // Without an Assemblies section everything is already read, so returning early gives
            // the same instance as falling through.
            var eAssemblies = XmlHelper.ElementByLocalName(nRoot, "Assemblies", false);
            if (eAssemblies == null)
            {
                return mainScript;
            }
            // regsvr
            var eLdll1 = XmlHelper.ElementByLocalName(eAssemblies, "regsvr32", false);
            if (eLdll1 != null)
            {
                foreach (var eDll in XmlHelper.ElementsByLocalName(eLdll1, "dll"))
                {
                    var source = new AssemblyRegister();
                    XmlReadingService.InitProperties(source, eDll);

                    // Only the Program value is kept, and a value already in the list is skipped,
                    // so two dll elements naming the same program yield one entry.
                    if (!mainScript.Assemblies.RegSvr32.Contains(source.Program))
                    {
                        mainScript.Assemblies.RegSvr32.Add(source.Program);
                    }
                }
            }
            // regasm
            var eLdll2 = XmlHelper.ElementByLocalName(eAssemblies, "Register", false);
            if (eLdll2 != null)
            {
                foreach (var eDll in XmlHelper.ElementsByLocalName(eLdll2, "Assembly"))
                {
                    var source = new AssemblyRegister();
                    XmlReadingService.InitProperties(source, eDll);

                    // Register entries are kept whole and not deduplicated, so repeated Assembly
                    // elements all survive.
                    mainScript.Assemblies.Registers.Add(source);
                }
            }
            // gacutils
            var eLdll3 = XmlHelper.ElementByLocalName(eAssemblies, "gacutil", false);
            // A missing gacutil section ends reading here; regsvr32 and Register entries read
            // above are already in place.
            if (eLdll3 == null)
            {
                return mainScript;
            }
            foreach (var eDll in XmlHelper.ElementsByLocalName(eLdll3, "dll"))
            {
                var source = new AssemblyRegister();
                XmlReadingService.InitProperties(source, eDll);
                // Same deduplication as regsvr32: a repeated Program value is added once.
                if (!mainScript.Assemblies.Gacutils.Contains(source.Program))
                {
                    mainScript.Assemblies.Gacutils.Add(source.Program);
                }
            }
            return mainScript;
        }

        /// <summary>
        /// Set only by Read, to the path it loaded; instances from ReadFromString or ReadFromZip
        /// leave it null.
        /// </summary>
        public string FileSetupName { get; private set; }

        /// <summary>
        /// With strong false a missing file yields a new instance holding the initializer defaults;
        /// with strong true it yields null so the caller can tell the file is absent. Errors from
        /// LoadFromFile or ReadFromXml are not caught here.
        /// </summary>
        public static MainScript Read(string fileName, bool strong)
        {
            var inst = new MainScript();
            if (!File.Exists(fileName))
            {
                return strong ? null : inst;
            }

            inst = ReadFromXml(XmlReadingService.LoadFromFile(fileName));
            if (inst != null)
            {
                inst.FileSetupName = fileName;
            }

            return inst;
        }

        /// <summary>
        /// Null or empty text, malformed XML and any exception thrown while reading the elements
        /// all return null, so a caller can't tell these cases apart.
        /// </summary>
        public static MainScript ReadFromString(string sXml)
        {
            if (string.IsNullOrEmpty(sXml))
            {
                return null;
            }

            try
            {
                return ReadFromXml(System.Xml.Linq.XDocument.Parse(sXml).Root);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static MainScript ReadFromZip(string zipFileName)
        {
            if (!File.Exists(zipFileName))
            {
                return null;
            }

            try
            {
                using (var zip = System.IO.Compression.ZipFile.Open(zipFileName, System.IO.Compression.ZipArchiveMode.Read))
                {
                    // FullName includes any folder path inside the archive, so only an entry named
                    // Install.xml at the archive root matches, in any letter case.
                    var entry = zip.Entries.FirstOrDefault(n => string.Equals(n.FullName, "Install.xml", StringComparison.OrdinalIgnoreCase));
                    if (entry == null)
                    {
                        return null;
                    }

                    using (var stream = entry.Open())
                    using (var reader = new StreamReader(stream))
                    {
                        var xml = reader.ReadToEnd();
                        return ReadFromXml(System.Xml.Linq.XDocument.Parse(xml).Root);
                    }
                }
            }
            catch (Exception)
            {
                // A failure while opening the archive, reading the entry or parsing its XML ends
                // here with null, just like a missing file or entry.
                return null;
            }
        }

        /// <summary>
        /// Builds the whole document in memory under a root element and saves it once at the end.
        /// full decides whether the raw source lists go in or only the system files derived from
        /// them. ReadFromXml finds sections by name, so their order in the file doesn't affect
        /// reading.
        /// </summary>
        public void Write(string fileName, bool full)
        {
            // The old file is removed before anything is built, so if the root properties can't be
            // written the method returns with no file left at fileName.
            FileServices.DeleteFile(fileName, string.Empty);

            var root = new System.Xml.Linq.XElement("root");
            if (!XmlWritingService.WriteProperties(this, root))
            {
                return;
            }

            // - under root all lists for server
            if (full)
            {
                // The section element is added before its children are tried, so if every
                // WriteProperties call fails an empty ListDatas element is still written; each
                // section below follows the same pattern.
                if (ListDatas.Any())
                {
                    var eListDatas = new System.Xml.Linq.XElement("ListDatas");
                    root.Add(eListDatas);
                    foreach (var source in ListDatas)
                    {
                        var eSource = new System.Xml.Linq.XElement("Source");
                        if (XmlWritingService.WriteProperties(source, eSource))
                        {
                            eListDatas.Add(eSource);
                        }
                    }
                }

                if (ListSqls.Any())
                {
                    var eListSqls = new System.Xml.Linq.XElement("ListSqls");
                    root.Add(eListSqls);
                    foreach (var source in ListSqls)
                    {
                        var eSource = new System.Xml.Linq.XElement("Source");
                        if (XmlWritingService.WriteProperties(source, eSource))
                        {
                            eListSqls.Add(eSource);
                        }
                    }
                }

                if (ListTemps.Any())
                {
                    var eListTemps = new System.Xml.Linq.XElement("ListTemps");
                    root.Add(eListTemps);
                    foreach (var source in ListTemps)
                    {
                        var eSource = new System.Xml.Linq.XElement("Source");
                        if (XmlWritingService.WriteProperties(source, eSource))
                        {
                            eListTemps.Add(eSource);
                        }
                    }
                }

                // ListSystems is written before ListSources here, the reverse of the order
                // ReadFromXml uses; lookup by name makes this harmless.
                if (ListSystems.Any())
                {
                    var eListSystems = new System.Xml.Linq.XElement("ListSystems");
                    root.Add(eListSystems);
                    foreach (var source in ListSystems)
                    {
                        var eSource = new System.Xml.Linq.XElement("Source");
                        if (XmlWritingService.WriteProperties(source, eSource))
                        {
                            eListSystems.Add(eSource);
                        }
                    }
                }

                if (ListSources.Any())
                {
                    var eListSources = new System.Xml.Linq.XElement("ListSources");
                    root.Add(eListSources);
                    foreach (var source in ListSources)
                    {
                        var eSource = new System.Xml.Linq.XElement("Source");
                        if (XmlWritingService.WriteProperties(source, eSource))
                        {
                            eListSources.Add(eSource);
                        }
                    }
                }
            }
            else if (ListSystems.Any())
            {
                // In non-full mode the system files come from disk: MakeDescriptSources resolves
                // every source list, and each entry GetDirectoryFiles returns for tmp/sys becomes
                // a Target with its bare file name and Register flag. Because every list is
                // walked, a missing source folder in any of them throws here.
                var files = MakeDescriptSources().GetDirectoryFiles(Path.Combine("tmp", "sys"), false);
                var eListSystemFiles = new System.Xml.Linq.XElement("ListSystemFiles");
                root.Add(eListSystemFiles);
                foreach (var file in files)
                {
                    var source = new TargetSystemDescription
                    {
                        FileName = file.UniqueFile.PureFileName,
                        Register = file.Register
                    };
                    var eSource = new System.Xml.Linq.XElement("Target");
                    if (XmlWritingService.WriteProperties(source, eSource))
                    {
                        eListSystemFiles.Add(eSource);
                    }
                }
            }
            // InstallDeletes are written as Icon children, matching what ReadFromXml expects under
            // InstallDelete.
            if (InstallDeletes.Any())
            {
                var eIconDeletes = new System.Xml.Linq.XElement("InstallDelete");
                root.Add(eIconDeletes);
                foreach (var winIcon in InstallDeletes)
                {
                    var eIcon = new System.Xml.Linq.XElement("Icon");
                    if (XmlWritingService.WriteProperties(winIcon, eIcon))
                    {
                        eIconDeletes.Add(eIcon);
                    }
                }
            }
            if (Icons.Any())
            {
                var eIconDeletes = new System.Xml.Linq.XElement("Icons");
                root.Add(eIconDeletes);
                foreach (var winIcon in Icons)
                {
                    var eIcon = new System.Xml.Linq.XElement("Icon");
                    if (XmlWritingService.WriteProperties(winIcon, eIcon))
                    {
                        eIconDeletes.Add(eIcon);
                    }
                }
            }
            // The Firewall element appears only if at least one of its four lists has items, and
            // each sub-list gets its own child only when non-empty.
            if (Firewall.DeletePorts.Any() || Firewall.Ports.Any() || Firewall.DeletedPrograms.Any() || Firewall.AllowedPrograms.Any())
            {
                var eFirewall = new System.Xml.Linq.XElement("Firewall");
                root.Add(eFirewall);

                // delete
                if (Firewall.DeletePorts.Any())
                {
                    var ePort = new System.Xml.Linq.XElement("DeletePorts");
                    eFirewall.Add(ePort);
                    foreach (var deletedProgram in Firewall.DeletePorts)
                    {
                        var eProgram = new System.Xml.Linq.XElement("Port");
                        if (XmlWritingService.WriteProperties(deletedProgram, eProgram))
                        {
                            ePort.Add(eProgram);
                        }
                    }
                }
                // allowed
                if (Firewall.Ports.Any())
                {
                    var ePort = new System.Xml.Linq.XElement("AllowedPorts");
                    eFirewall.Add(ePort);
                    foreach (var deletedProgram in Firewall.Ports)
                    {
                        var eProgram = new System.Xml.Linq.XElement("Port");
                        if (XmlWritingService.WriteProperties(deletedProgram, eProgram))
                        {
                            ePort.Add(eProgram);
                        }
                    }
                }
                // delete
                if (Firewall.DeletedPrograms.Any())
                {
                    var ePrograms = new System.Xml.Linq.XElement("DeletePrograms");
                    eFirewall.Add(ePrograms);
                    foreach (var deletedProgram in Firewall.DeletedPrograms)
                    {
                        var eProgram = new System.Xml.Linq.XElement("Program");
                        if (XmlWritingService.WriteProperties(deletedProgram, eProgram))
                        {
                            ePrograms.Add(eProgram);
                        }
                    }
                }
                // allowed
                if (Firewall.AllowedPrograms.Any())
                {
                    var ePrograms = new System.Xml.Linq.XElement("AllowedPrograms");
                    eFirewall.Add(ePrograms);
                    foreach (var deletedProgram in Firewall.AllowedPrograms)
                    {
                        var eProgram = new System.Xml.Linq.XElement("Program");
                        if (XmlWritingService.WriteProperties(deletedProgram, eProgram))
                        {
                            ePrograms.Add(eProgram);
                        }
                    }
                }
            }
            if (Runs.Any())
            {
                var eRuns = new System.Xml.Linq.XElement("Runs");
                root.Add(eRuns);
                foreach (var source in Runs)
                {
                    var eSource = new System.Xml.Linq.XElement("Run");
                    if (XmlWritingService.WriteProperties(source, eSource))
                    {
                        eRuns.Add(eSource);
                    }
                }
            }
            // RegSvr32 and Gacutils hold only Program values, so each is wrapped back into an
            // AssemblyRegister with just Program set before writing; Registers are written as
            // stored.
            if (Assemblies.RegSvr32.Any() || Assemblies.Registers.Any() || Assemblies.Gacutils.Any())
            {
                var eAssemblies = new System.Xml.Linq.XElement("Assemblies");
                root.Add(eAssemblies);
                // regsvr
                if (Assemblies.RegSvr32.Any())
                {
                    var eDll = new System.Xml.Linq.XElement("regsvr32");
                    eAssemblies.Add(eDll);
                    foreach (var source in Assemblies.RegSvr32)
                    {
                        var eSource = new System.Xml.Linq.XElement("dll");
                        if (XmlWritingService.WriteProperties(new AssemblyRegister { Program = source}, eSource))
                        {
                            eDll.Add(eSource);
                        }
                    }
                }
                // regasm
                if (Assemblies.Registers.Any())
                {
                    var eDll = new System.Xml.Linq.XElement("Register");
                    eAssemblies.Add(eDll);
                    foreach (var source in Assemblies.Registers)
                    {
                        var eSource = new System.Xml.Linq.XElement("Assembly");
                        if (XmlWritingService.WriteProperties(source, eSource))
                        {
                            eDll.Add(eSource);
                        }
                    }
                }
                // gacutils
                if (Assemblies.Gacutils.Any())
                {
                    var eDll = new System.Xml.Linq.XElement("gacutil");
                    eAssemblies.Add(eDll);
                    foreach (var source in Assemblies.Gacutils)
                    {
                        var eSource = new System.Xml.Linq.XElement("dll");
                        if (XmlWritingService.WriteProperties(new AssemblyRegister { Program = source }, eSource))
                        {
                            eDll.Add(eSource);
                        }
                    }
                }
            }
            // Decided by plain string equality before saving, so the same file reached through a
            // different spelling of the path is not hidden.
            var isComeInstaller = fileName == Constants.UoInstallXmlSetupFileFilePath;

            XmlWritingService.SaveXml2File(root, fileName);

            // Hiding happens after the save, so the file already exists when HideFile runs.
            if (isComeInstaller)
            {
                UpdateUtils.HideFile(fileName);
            }
        }

        /// <summary>
        /// Trims the script to what stays on the installed machine and overwrites the installer's
        /// setup file with it. Output, source and email settings are cleared and the lists used
        /// only while installing are emptied. isServer decides what happens to server items.
        /// </summary>
        public void Write4Uninstalling(bool isServer)
        {
            OutputDir = string.Empty;
            OutputFilename = string.Empty;
            CoreSourcePath = string.Empty;
            UoInstallerPath = string.Empty;
            EmailTo = string.Empty;
            EmailUsername = string.Empty;
            EmailPassword = string.Empty;
            EmailHost = string.Empty;
            EmailSend = false;
            // EmailSsl is reset to true, the value its DefaultValue attribute names, while
            // EmailSend goes to false.
            EmailSsl = true;
            ListSystemFiles.Clear();
            InstallDeletes.Clear();
            Runs.Clear();
            Firewall.DeletedPrograms.Clear();
            Firewall.DeletePorts.Clear();
            if (!isServer)
            {
                // ToArray takes a snapshot first; removing from a List while enumerating a Where
                // query over it throws InvalidOperationException.
                foreach (var icon in Icons.Where(p => p.IsServer).ToArray())
                {
                    Icons.Remove(icon);
                }
                foreach (var port in Firewall.Ports.Where(p => p.IsServer).ToArray())
                {
                    Firewall.Ports.Remove(port);
                }
                foreach (var allow in Firewall.AllowedPrograms.Where(p => p.IsServer).ToArray())
                {
                    Firewall.AllowedPrograms.Remove(allow);
                }
            }
            else
            {
                // A server keeps these items and only clears IsServer, so they are saved as
                // ordinary entries.
                foreach (var icon in Icons.Where(p => p.IsServer).ToArray())
                {
                    icon.IsServer = false;
                }
                foreach (var port in Firewall.Ports.Where(p => p.IsServer).ToArray())
                {
                    port.IsServer = false;
                }
                foreach (var allow in Firewall.AllowedPrograms.Where(p => p.IsServer).ToArray())
                {
                    allow.IsServer = false;
                }
            }
            // Non-full mode skips the source lists and rebuilds ListSystemFiles from ListSystems
            // on disk. With CoreSourcePath now empty, every source entry resolves as written,
            // relative to the working directory unless rooted. Since the target is the setup file
            // path, Write hides the saved file.
            Write(Constants.UoInstallXmlSetupFileFilePath, false);
        }

        [XmlElement]
        [System.ComponentModel.DefaultValue(true)]
        public bool Need20NetFramework { get; set; }

        [XmlElement]
        [System.ComponentModel.DefaultValue(true)]
        public bool Need35NetFramework { get; set; }

        public Version NetSrvVersionRequired
        {
            get
            {
                if (EdtVersion >= new Version(1, 4))
                {
                    return new Version(4, 8);
                }
                else
                {
                    return new Version(4, 6);
                }
            }
        }
        public Version NetCoreSrvVersionRequired
        {
            get
            {
                if (EdtVersion >= new Version(1, 4))
                {
                    return new Version(0, 0);
                }
                else
                {
                    return new Version(0, 0);
                }
            }
        }
        /// <summary>
        /// Uses the same threshold and results as NetSrvVersionRequired.
        /// </summary>
        public Version NetClntVersionRequired
        {
            get
            {
                if (EdtVersion >= new Version(1, 4))
                {
                    return new Version(4, 8);
                }
                else
                {
                    return new Version(4, 6);
                }
            }
        }
        public Version NetCoreClntVersionRequired
        {
            get
            {
                if (EdtVersion >= new Version(1, 4))
                {
                    return new Version(0, 0);
                }
                else
                {
                    return new Version(0, 0);
                }
            }
        }

        // -------------------------------------------------------------------------------------------------------
        // GENERATORI DI SOURCES
        // -------------------------------------------------------------------------------------------------------
        public FileDesc.DescriptSources MakeDescriptSources()
        {
            // Each list maps to a fixed destination root. ListDatas goes to tmp/Data and ListSqls
            // to tmp/sql, both as server files. ListTemps goes to tmp plus DestDir and ListSources
            // to app plus DestDir, each with its own IsServer. ListSystems goes to tmp/sys as
            // non-server with its Register flag. Lists run in this order, and the first source
            // that places a file name in a target wins.
            var sources = new FileDesc.DescriptSources();

            foreach (var s in ListDatas)
            {
                // A file entry is combined with CoreSourcePath here, while a folder entry is
                // passed as is and combined inside MakeDescriptSources4Path, so both resolve from
                // the same base.
                if (s.IsFile)
                {
                    var file = Path.Combine(CoreSourcePath, s.Source);
                    MakeDescriptSources4File(sources, file, Path.Combine("tmp", "Data"), true);
                }
                else
                {
                    MakeDescriptSources4Path(sources, s.Source, Path.Combine("tmp", "Data"), s.WithSubdirs, true);
                }
            }

            foreach (var s in ListSqls)
            {
                if (s.IsFile)
                {
                    var file = Path.Combine(CoreSourcePath, s.Source);
                    MakeDescriptSources4File(sources, file, Path.Combine("tmp", "sql"), true);
                }
                else
                {
                    MakeDescriptSources4Path(sources, s.Source, Path.Combine("tmp", "sql"), s.WithSubdirs, true);
                }
            }

            foreach (var s in ListTemps)
            {
                if (s.IsFile)
                {
                    var file = Path.Combine(CoreSourcePath, s.Source);
                    MakeDescriptSources4File(sources, file, Path.Combine("tmp", s.DestDir), s.IsServer);
                }
                else
                {
                    MakeDescriptSources4Path(sources, s.Source, Path.Combine("tmp", s.DestDir), s.WithSubdirs, s.IsServer);
                }
            }

            foreach (var s in ListSources)
            {
                if (s.IsFile)
                {
                    var file = Path.Combine(CoreSourcePath, s.Source);
                    MakeDescriptSources4File(sources, file, Path.Combine("app", s.DestDir), s.IsServer);
                }
                else
                {
                    MakeDescriptSources4Path(sources, s.Source, Path.Combine("app", s.DestDir), s.WithSubdirs, s.IsServer);
                }
            }

            foreach (var s in ListSystems)
            {
                if (s.IsFile)
                {
                    var file = Path.Combine(CoreSourcePath, s.Source);
                    MakeDescriptSources4File(sources, file, Path.Combine("tmp", "sys"), false, s.Register);
                }
                else
                {
                    MakeDescriptSources4Path(sources, s.Source, Path.Combine("tmp", "sys"), s.WithSubdirs, false, s.Register);
                }
            }
            return sources;
        }

        /// <summary>
        /// A target is identified by the bare file name, compared ignoring case, plus the exact
        /// relative path string, so copies of a.dll and A.dll bound for the same folder collide.
        /// </summary>
        private void MakeDescriptSources4File(FileDesc.DescriptSources desc, string srcFileName, string dstPath, bool isServer, bool register = false)
        {
            var pureFileName = Path.GetFileName(srcFileName);
            var target = desc.TargetFiles.FirstOrDefault(t => t.UniqueFile.PureFileName.Equals(pureFileName, StringComparison.InvariantCultureIgnoreCase) && t.TargetRelativePath == dstPath);
            if (target != null)
            {
                var fi = new FileInfo(srcFileName);
                // && binds tighter than ||, so a different size always records an error. An equal
                // size with a different timestamp records one only when the bytes differ, and an
                // equal size and timestamp count as the same file without reading either. Example:
                // a second 2048-byte copy with a newer time but equal bytes is skipped silently.
                if (target.UniqueFile.Size != fi.Length || target.UniqueFile.DateChange != fi.LastWriteTime && !FileHelper.IsFilesEqual(srcFileName, target.UniqueFile.SourcePath))
                {
                    desc.Errors.Add("Duplicate file '" + srcFileName + "' to target '" + dstPath + "' differ then " + target.UniqueFile.SourcePath);
                }
                // The duplicate is never added, whether or not an error was recorded, so the first
                // source placed at this target stays.
                return;
            }

            // The target is new, but its content may still be shared with another target through
            // the unique-file record.
            var u = GetDescriptUniqueFile(desc, srcFileName);
            desc.TargetFiles.Add(new FileDesc.DescriptFile
            {
                UniqueFile = u,
                TargetRelativePath = dstPath,
                IsServer = isServer,
                Register = register
            });
        }

        /// <summary>
        /// Adds the files directly in the folder, then, when withSubdirs is set, recurses into each
        /// subfolder with both paths extended by its name, so src/x/y.dat lands under dstPath/x.
        /// Directory.GetFiles throws when the folder doesn't exist, and nothing here catches it.
        /// </summary>
        private void MakeDescriptSources4Path(FileDesc.DescriptSources desc, string pathSource, string dstPath, bool withSubdirs, bool isServer, bool register = false)
        {
            // solo files
            var srcPath = Path.Combine(CoreSourcePath, pathSource);
            var files = Directory.GetFiles(srcPath);
            foreach (var path in files)
            {
                MakeDescriptSources4File(desc, path, dstPath, isServer, register);
            }
            // path e relativi subdirs
            var subdirs = withSubdirs ? Directory.GetDirectories(srcPath) : new string[0];
            if (subdirs != null)
            {
                foreach (var path in subdirs)
                {
                    var dir = new DirectoryInfo(path);
                    var nextPathSource = Path.Combine(pathSource, dir.Name);
                    var nextDstPath = Path.Combine(dstPath, dir.Name);
                    // recursive
                    MakeDescriptSources4Path(desc, nextPathSource, nextDstPath, withSubdirs, isServer, register);
                }
            }
            // A folder with no files and no subfolders visited is recorded as empty under its
            // destination path. With withSubdirs false subdirs is an empty array, so a folder
            // holding only subfolders is recorded as empty too.
            if (!files.Any() && !(subdirs ?? new string[0]).Any())
            {
                desc.EmptyDirectories.Add(new FileDesc.DescriptEmptyDirectory(dstPath, isServer));
            }
        }

        /// <summary>
        /// Looks for a record of the same content placed earlier. It needs the same name ignoring
        /// case, the same size, and either the same timestamp or equal bytes per
        /// FileHelper.IsFilesEqual. A match increments Count; otherwise a new record for this path
        /// is added. Example: one 10240-byte file placed under both app and tmp/sys yields one
        /// record.
        /// </summary>
        private FileDesc.DescriptUniqueFile GetDescriptUniqueFile(FileDesc.DescriptSources desc, string fileName)
        {
            var fileInfo = new FileInfo(fileName);
            var pureFileName = Path.GetFileName(fileName);
            var dtFile = fileInfo.LastWriteTime;
            var size = fileInfo.Length;
            // && and || short-circuit, so the files are compared byte by byte only when name and
            // size match and the timestamps differ.
            var unique = desc.UniqueFiles.FirstOrDefault(f => f.PureFileName.Equals(pureFileName, StringComparison.InvariantCultureIgnoreCase) && f.Size == size && (f.DateChange == dtFile || FileHelper.IsFilesEqual(fileName, f.SourcePath)));
            if (unique == null)
            {
                unique = new FileDesc.DescriptUniqueFile
                {
                    PureFileName = pureFileName,
                    Size = size,
                    DateChange = dtFile,
                    SourcePath = fileName
                };
                desc.UniqueFiles.Add(unique);
            }
            else
            {
                // The first path seen stays as SourcePath for all later matches; only Count
                // records that the content was placed again.
                unique.Count++;
            }

            return unique;
        }
    }
}
