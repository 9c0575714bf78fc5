/*
 * Loads an executable's bytes as an assembly and reads its embedded Install.xml resource. It fills
 * a new InstallVersionInfo from the XML root through XmlReadingService, and any failure along the
 * way yields null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using ElteBex.Xml;

namespace ElteBex.Reader
{
    public static class Reader
    {
		public static InstallVersionInfo Read(string exeFile)
		{
			try
			{
				byte[] exeBytes = File.ReadAllBytes(exeFile);
				var assembly = Assembly.Load(exeBytes);
                using (Stream mStream = assembly.GetManifestResourceStream("Install.xml"))
                {
                    byte[] tmp = new byte[mStream.Length];
                    mStream.Read(tmp, 0, tmp.Length);

                    // Lets the XML reader detect the encoding from the byte-order mark or declaration.
                    XElement root = XDocument.Load(new MemoryStream(tmp)).Root;
					InstallVersionInfo versionInfo = new InstallVersionInfo();
                    // The boolean result is not checked, so a partly filled object can still be
                    // returned.
                    XmlReadingService.InitProperties(versionInfo, root);
                    return versionInfo;
                }
			}
			catch (Exception)
			{
			}
			// Reached only when loading, reading or parsing threw, so callers must handle null.
			return null;
		}
    }
}
