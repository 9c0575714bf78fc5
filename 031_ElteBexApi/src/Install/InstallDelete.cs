/*
 * XML-serializable record holding a link name in a group and an IsServer flag as attributes.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElteBex.Api.Install;

public class InstallDelete
{
    [XmlAttribute]
    [DefaultValue("")]
    public string LinkNameInGroup { get; set; }

    [XmlAttribute]
    [DefaultValue(false)]
    public bool IsServer { get; set; }
}
