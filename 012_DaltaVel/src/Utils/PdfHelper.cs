/*
 * Shortens attachment file names and password-protects PDF content through the Spire.Pdf library.
 * Both methods are static and keep no state. GetFileName only works on the name text, and
 * EncryptFileContent only changes PDF bytes.
 */
using Spire.Pdf.Security;
using System;
using System.Linq;
using Spire.Pdf;
using System.IO;

namespace DaltaVel.Utils
{
    public static class PdfHelper
    {
        public static string GetFileName(string fullFileName)
        {
            string file = fullFileName;
            // The length test counts the whole string, directory included, but only the name and
            // extension are returned. For example, a 60-character name plus ".pdf" keeps 46
            // characters of the name, giving exactly 50.
            if (fullFileName.Length > 50)
            {
                string ext = Path.GetExtension(file);
                string name = Path.GetFileNameWithoutExtension(file).Trim().TrimEnd('.', ',', ':');
                file = name.Substring(0, Math.Min(name.Length, 50 - ext.Length)) + ext;
            }
            else
            {
                string ext = Path.GetExtension(file);
                file = Path.GetFileNameWithoutExtension(file).Trim().TrimEnd('.', ',', ':') + ext;
            }

            return file;
        }

        public static byte[] EncryptFileContent(string fileName, byte[] fileContent, string password)
        {
            // Files without a ".pdf" extension, in any letter case, come back unchanged.
            if (Path.GetExtension(fileName).ToLower() != ".pdf")
                return fileContent;

            using (var stream = new MemoryStream(fileContent))
            using (var doc = new PdfDocument())
            {
                doc.LoadFromStream(stream);
                // The same password serves as both user and owner password, allows printing and
                // copying, and uses a 128-bit key.
                doc.Security.Encrypt(password, password, PdfPermissionsFlags.Print | PdfPermissionsFlags.CopyContent, PdfEncryptionKeySize.Key128Bit);
                using (var newStream = new MemoryStream())
                {
                    doc.SaveToStream(newStream);
                    fileContent = newStream.ToArray();
                }
                return fileContent;
            }
        }
    }
}
