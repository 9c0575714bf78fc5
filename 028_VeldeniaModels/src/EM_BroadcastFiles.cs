/*
 * Holds one file's name and raw bytes attached to a broadcast, linked through BroadcastID and the
 * EM_Broadcast navigation property.
 */
namespace Veldenia.Models
{
    public class EM_BroadcastFiles
    {
        public int ID { get; set; }
        public int BroadcastID { get; set; }
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }

        public virtual EM_Broadcast EM_Broadcast { get; set; }
    }
}
