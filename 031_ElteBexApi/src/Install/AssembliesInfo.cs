/*
 * Holds the assembly lists used by setup: AssemblyRegister entries, each with a program path and a
 * .NET runtime version that defaults to v4.0.30319, plus plain path lists named RegSvr32 and
 * Gacutils. Every list is get-only and created empty, so none can be null or replaced.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElteBex.Api.Install
{
    public class AssembliesInfo
    {
        // =====================================================================
        public List<AssemblyRegister> Registers { get; } = new List<AssemblyRegister>();
        public List<string>           RegSvr32  { get; } = new List<string>();
        public List<string>           Gacutils  { get; } = new List<string>();
    }

    // =========================================================================
    public class AssemblyRegister
    {
        [XmlAttribute]
        [DefaultValue("")]
        public string Program { get; set; }

        [XmlAttribute]
        [DefaultValue("v4.0.30319")]
        public string Net { get; set; }
    }
}
