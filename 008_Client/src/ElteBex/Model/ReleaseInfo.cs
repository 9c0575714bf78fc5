/*
 * Holds the release date, AppVersion and EdtVersion read from the install setup XML file, using
 * XmlReadingService to fill the properties marked XmlElement.
 */
using ElteBex.Api;
using ElteBex.Xml;
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ElteBex.Model
{
    public class ReleaseInfo
    {
		#region Properties

		[XmlElement]
		public DateTime ReleaseDate { get; set; }
        [XmlElement]
        public Version AppVersion { get; set; }
        [XmlElement]
        public Version EdtVersion { get; set; }

        #endregion //Properties

        #region Public

        /// <summary>
        /// Returns null when the setup file is missing, loading throws, or InitProperties reports
        /// failure; a single unreadable value instead falls back for that property alone and does
        /// not make the result null.
        /// </summary>
        public static ReleaseInfo Read()
        {
            if (!File.Exists(Constants.UoInstallXmlSetupFileFilePath)) return null;

            var ret = new ReleaseInfo ();
            try
            {
                XElement xml = XmlReadingService.LoadFromFile(Constants.UoInstallXmlSetupFileFilePath);
                if (!XmlReadingService.InitProperties(ret, xml)) ret = null;
            }
            catch (Exception)
            {
                ret = null;
            }
            return ret;
        }

        #endregion //Public
    }
}
