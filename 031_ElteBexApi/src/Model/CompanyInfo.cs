/*
 * Saves the company name, key, organization id and timestamp as XML at
 * Constants.UoCompanyFilePath, and loads them back, through the property mappers in
 * XmlWritingService and XmlReadingService. Create builds a new record whose key comes from the MAC
 * address and the creation time. ReCreate renames an existing instance and rewrites the file. Read
 * gives null when the file is absent or cannot be mapped.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

using ElteBex.Api.Utils;
using ElteBex.Xml;

using XName = System.Xml.Linq.XName;
using XElement = System.Xml.Linq.XElement;

namespace ElteBex.Api.Model
{
    public class CompanyInfo
    {
        // =====================================================================
        [XmlElement]
        public string CompanyName { get; set; }
        [XmlElement]
        public string CompanyKey { get; set; }
        [XmlElement]
        public string OrganizationId { get; set; }

        [XmlElement]
        public DateTime TimeStamp { get; set; } = DateTime.Now;

        // =====================================================================
        private bool Write(out string error)
        {
            try
            {
                // The old file is removed before anything is written. Saving and hiding happen
                // only when WriteProperties succeeds.
                FileServices.DeleteFile(Constants.UoCompanyFilePath);

                var root = new XElement((XName)"root");

                if (XmlWritingService.WriteProperties(this, root))
                {
                    XmlWritingService.SaveXml2File(root, Constants.UoCompanyFilePath);
                    UpdateUtils.HideFile(Constants.UoCompanyFilePath);
                }

                error = string.Empty;
                return true;
            }
            catch (Exception e)
            {
                error = e.InnerMessage().Replace(Constants.UoServerInfoFilePath, string.Empty);

                return false;
            }
        }

        // =====================================================================
        public bool ReCreate(string companyName, out string error)
        {
            // Only the name changes; CompanyKey and TimeStamp keep their current values in the
            // rewritten file.
            CompanyName = companyName;
            return Write(out error);
        }

        // =====================================================================
        public static CompanyInfo Read(out string error)
        {
            var ci = new CompanyInfo();
            error = string.Empty;

            try
            {
                // A missing file gives null with an empty error, while a failed read gives null
                // with the message, so callers can tell the two apart.
                if (!File.Exists(Constants.UoCompanyFilePath))
                    return null;

                var root = XmlReadingService.LoadFromFile(Constants.UoCompanyFilePath);

                if (!XmlReadingService.InitProperties(ci, root))
                    ci = null;

                return ci;
            }
            catch (Exception e)
            {
                error = e.InnerMessage().Replace(Constants.UoServerInfoFilePath, string.Empty);
                return null;
            }
        }

        // =====================================================================
        public static bool Create(string companyName, out string error)
        {
            var comp = new CompanyInfo
                       {
                           CompanyName = companyName
                       };
            // The key is the MAC from GetMacAddress, then the date as month abbreviation,
            // two-digit day and four-digit year in invariant culture, then "at" and the 24-hour
            // time, all taken from the same TimeStamp.
            var dt = comp.TimeStamp.ToString("MMM dd, yyyy", CultureInfo.InvariantCulture);
            comp.CompanyKey = $"{UpdateUtils.GetMacAddress()} {dt} at {comp.TimeStamp:HH:mm}";

            return comp.Write(out error);
        }
    }
}
