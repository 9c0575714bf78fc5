/*
 * Holds an attachment's name and bytes and derives display labels; e.g. 1572864 bytes named
 * report.pdf give "report.pdf-1.50mb".
 */
using System.IO;

namespace MailerSmtp.Model
{
    public class AttachmentInfo
    {
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }
        public long Size => FileContent.Length;

        public string ShortFileName => Path.GetFileName(FileName);

        public string DisplayFileName => $"{Path.GetFileName(FileName)}-{Size / 1024m / 1024:N2}mb";
    }
}
