/*
 * Package source entry written as XML attributes; XmlSerializer leaves out a false IsServer and an
 * empty DestDir as defaults.
 */
namespace ElteBex.Api.Install
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    public class SourceDescription : SourceBaseDescription
    {
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsServer { get; set; }

        [XmlAttribute]
        [DefaultValue("")]
        public string DestDir { get; set; } = string.Empty;
    }
}
