/*
 * Reads the pending new-version description from Constants.NewVersionFilePath and deletes the file
 * after reading it, so each description is used once.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using ElteBex.Api.Utils;
using ElteBex.Xml;

using XElement = System.Xml.Linq.XElement;

namespace ElteBex.Api.Model
{
    public class TargetReleaseInfo
    {
        // =====================================================================
        [XmlElement]
        public DateTime ReleaseDate { get; set; }
        [XmlElement]
        public Version AppVersion { get; set; }
        [XmlElement]
        public string ServerMachineName { get; set; }
        [XmlElement]
        public string ExeFileName { get; set; }

        // =====================================================================
        public static TargetReleaseInfo Read()
        {
            // Null means there is no file. An instance with default values means the file was
            // there but could not be read or mapped. If loading throws, the delete is skipped and
            // the file stays for the next call.
            if (!File.Exists(Constants.NewVersionFilePath))
                return null;

            var t = new TargetReleaseInfo();

            try
            {
                var root = XmlReadingService.LoadFromFile(Constants.NewVersionFilePath);

                if (!XmlReadingService.InitProperties(t, root))
                    t = new TargetReleaseInfo();

                FileServices.DeleteFile(Constants.NewVersionFilePath);
            }
            catch (Exception)
            {
                t = new TargetReleaseInfo();
            }

            return t;
        }
    }
}
