/*
 * Base XML attribute set for a source: Source path, IsFile and WithSubdirs.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElteBex.Api.Install;

public class SourceBaseDescription
{
    [XmlAttribute]
    [DefaultValue("")]
    public string Source { get; set; } = string.Empty;

    [XmlAttribute]
    [DefaultValue(false)]
    public bool IsFile { get; set; }

    /// <summary>
    /// Initialized true to match DefaultValue, so an omitted attribute reads true.
    /// </summary>
    [XmlAttribute]
    [DefaultValue(true)]
    public bool WithSubdirs { get; set; } = true;
}
