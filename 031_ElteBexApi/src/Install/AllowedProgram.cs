/*
 * XML-serializable firewall entry allowing a program path through, with a Name and an IsServer
 * flag; attributes equal to their defaults are left out of the XML.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElteBex.Api.Install
{
    public class AllowedProgram
    {
        [XmlAttribute]
        [DefaultValue("")]
        public string Name { get; set; }

        [XmlAttribute]
        [DefaultValue("")]
        public string Program { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsServer { get; set; }
    }
}
