/*
 * Loads the release date and the App and Edt versions from the setup XML, mapping elements onto
 * properties through XmlReadingService. The parameterless Read prefers the current setup file path
 * and falls back to the old one.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using ElteBex.Api.Utils;
using ElteBex.Xml;

using XElement = System.Xml.Linq.XElement;

namespace ElteBex.Api.Model
{
    public class ReleaseInfo
    {
        // =====================================================================
        [XmlElement]
        public DateTime ReleaseDate { get; set; } = DateTime.MinValue;

        [XmlElement]
        public Version AppVersion { get; set; } = new Version(0, 0, 0, 0);
        [XmlElement]
        public Version EdtVersion { get; set; } = new Version(0, 0, 0, 0);

        public DateTime FileDate { get; private set; } = DateTime.MinValue;

        // =====================================================================
        public static ReleaseInfo Read() => Read(File.Exists(Constants.UoInstallXmlSetupFileFilePath) ? 
                                Constants.UoInstallXmlSetupFileFilePath : Constants.UoInstallXmlSetupFileOldFilePath);

        public static ReleaseInfo Read(string fileName)
        {
            var ri = new ReleaseInfo();

            if (!File.Exists(fileName))
                return ri;

            try
            {
                ri.FileDate = new FileInfo(fileName).LastWriteTime;
                var root = XmlReadingService.LoadFromFile(fileName);

                if (!XmlReadingService.InitProperties(ri, root))
                    ri = new ReleaseInfo();
            }
            catch (Exception)
            {
                ri = new ReleaseInfo();
            }

            return ri;
        }
    }
}
