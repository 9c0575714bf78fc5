using System.IO;
using System.Threading;

namespace BroadcastServiceLib.Model
{
    /// <summary>
    /// A file attached to a template or broadcast. A new attachment gets a negative Id; one read
    /// from the database gets the row's ID. Path is the full path of a file read from disk, or the
    /// bare stored name.
    /// </summary>
    public class FileAttachment
    {
        private static int _lastNewId;

        public FileAttachment()
        {
            Id = Interlocked.Decrement(ref _lastNewId);
        }

        public FileAttachment(string fileName) : this()
        {
            Path = fileName;
            Content = File.ReadAllBytes(fileName);
        }

        public int Id { get; set; }
        public byte[] Content { get; set; }
        public string Path { get; set; }
        public string FileName => System.IO.Path.GetFileName(Path);
        public string DisplayFileName => FileName;
        public long Size => Content?.LongLength ?? 0;
    }
}
