/*
 * Describes a target release (date, version, server machine name and exe file name) and writes it
 * as XML to the new-version file path. Write deletes any old file or creates the missing folder,
 * turns the properties into child elements of a root element through XmlWritingService, then saves
 * the result.
 */
using ElteBex.Api.Utils;
using ElteBex.Api;
using ElteBex.Xml;
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ElteBex.Model
{
    public class TargetReleaseInfo
    {
        #region Properties

        [XmlElement]
        public DateTime ReleaseDate { get; set; }

        [XmlElement]
        public Version AppVersion { get; set; }

        [XmlElement]
        public string ServerMachineName { get; set; }

        [XmlElement]
        public string ExeFileName { get; set; }

        #endregion //Properties

        #region Public methods

        public void Write()
        {
            // if file already exists
            if (File.Exists(Constants.NewVersionFilePath))
            {
                try
                {
                    FileServices.DeleteFile(Constants.NewVersionFilePath, "");
                }
                catch
                {
                    // If the old file can't be deleted, Write stops silently; because it returns
                    // void, callers get no signal of failure.
                    return;
                }
            }
            // if no file
            else
            {
                var dir = Path.GetDirectoryName(Constants.NewVersionFilePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            var element = new XElement("root");
            if (!XmlWritingService.WriteProperties(this, element))
            {
                return;
            }
            try
            {
                // Save errors are swallowed too, so the file can end up absent after the old one
                // was deleted.
                XmlWritingService.SaveXml2File(element, Constants.NewVersionFilePath);
            }
            catch
            {
            }
        }
        #endregion //Public methods

    }
}
