/*
 * Serializable record of one ini entry to change, addressed by file, section and key, each stored
 * as an XML attribute.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElteBex.Api.Install;

/// <summary>
/// Configures changes in an *.ini file
/// </summary>
public class IniFileInfo
{
    [XmlAttribute]
    [DefaultValue("")]
    public string FileName { get; set; }

    [XmlAttribute]
    [DefaultValue("")]
    public string Section { get; set; }

    [XmlAttribute]
    [DefaultValue("")]
    public string Key { get; set; }

    [XmlAttribute]
    [DefaultValue("")]
    public string Value { get; set; }

    /// <summary>
    /// Defaults to false and is then left out of the XML.
    /// </summary>
    [XmlAttribute]
    [DefaultValue(false)]
    public bool System32 { get; set; }
}
