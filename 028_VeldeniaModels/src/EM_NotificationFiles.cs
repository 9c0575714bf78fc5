/*
 * Holds a named file's raw bytes attached to one notification, linked through NotificationID and
 * its navigation property.
 */
namespace Veldenia.Models
{
    public class EM_NotificationFiles
    {
        public int ID { get; set; }
        public int NotificationID { get; set; }
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }

        public virtual EM_Notification EM_Notification { get; set; }
    }
}
