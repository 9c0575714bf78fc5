/*
 * Holds version data read from XML, where the marked properties are filled by reflection. The
 * required .NET version is derived from EdtVersion.
 */
using System;
using System.Xml.Serialization;

namespace ElteBex.Reader
{
    public class InstallVersionInfo
    {
        public Version NetVersionRequired
        {
            get
            {
                if (EdtVersion < Version.Parse("1.4"))
                {
                	return Version.Parse("4.6");
            	}
                return Version.Parse("4.8");
            }
        }

        [XmlElement]
        public Version AppVersion { get; set; } = new Version(0, 0, 0, 0);
        
        [XmlElement]
        public Version EdtVersion { get; set; } = new Version(1, 3, 5, 0);

        [XmlElement]
        public DateTime ReleaseDate { get; set; }
    }
}
