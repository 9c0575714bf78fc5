/*
 * XML record of a target file name and a Register flag; attributes equal to their defaults are
 * omitted.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElteBex.Api.Install;

public class TargetSystemDescription
{
    [XmlAttribute]
    [DefaultValue("")]
    public string FileName { get; set; }

    [XmlAttribute]
    [DefaultValue(false)]
    public bool Register { get; set; }
}
