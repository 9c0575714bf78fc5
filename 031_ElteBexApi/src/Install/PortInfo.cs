/*
 * XML-serializable port entry whose name, protocol and IsServer flag are stored as attributes.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElteBex.Api.Install;

public class PortInfo
{
    /// <summary>
    /// No DefaultValue, so it is always written, even as zero.
    /// </summary>
    [XmlAttribute]
    public int Port { get; set; }

    [XmlAttribute]
    [DefaultValue("")]
    public string Name { get; set; }

    [XmlAttribute]
    [DefaultValue(NetProtocolEnum.ALL)]
    public NetProtocolEnum Protocol { get; set; } = NetProtocolEnum.ALL;

    [XmlAttribute]
    [DefaultValue(false)]
    public bool IsServer { get; set; }
}
