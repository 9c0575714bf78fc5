/*
 * Plain XML-serializable record of a shortcut; each property maps to an attribute, left out when
 * it equals its default value.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElteBex.Api.Install;

/// <summary>
/// Description of a shortcut/icon on desktop/start menu.
/// </summary>
public class IconInfo
{
    [XmlAttribute]
    [DefaultValue("")]
    public string NameInGroup { get; set; }

    
    [XmlAttribute]
    [DefaultValue("")]
    public string Desktop { get; set; }


    [XmlAttribute]
    [DefaultValue("")]
    public string FileName { get; set; }

    [XmlAttribute]
    [DefaultValue("")]
    public string Description { get; set; }

    /// <summary>
    /// When false, this attribute is not written to the XML.
    /// </summary>
    [XmlAttribute]
    [DefaultValue(false)]
    public bool IsServer { get; set; }
}
