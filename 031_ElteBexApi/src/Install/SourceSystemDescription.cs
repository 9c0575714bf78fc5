/*
 * Extends SourceBaseDescription with a Register flag, written as an attribute only when true.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElteBex.Api.Install;

public class SourceSystemDescription : SourceBaseDescription
{
    [XmlAttribute]
    [DefaultValue(false)]
    public bool Register { get; set; }
}
