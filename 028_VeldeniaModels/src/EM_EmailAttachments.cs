/*
 * Holds a named file's raw bytes attached to one queued email, linked through EmailID and the
 * EM_EmailQueue navigation property.
 */
namespace Veldenia.Models
{
    public class EM_EmailAttachments
    {
        public int ID { get; set; }
        public long EmailID { get; set; }
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }

        public virtual EM_EmailQueue EM_EmailQueue { get; set; }
    }
}
