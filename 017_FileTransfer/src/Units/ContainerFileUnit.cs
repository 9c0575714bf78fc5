/*
 * Serializable record of one file stored inside a container: the container's file name, the file's
 * relative path, timestamps, attributes and byte size, copied from a FileUnit by the second
 * constructor.
 */
using System.Xml.Serialization;

namespace FileTransfer.Units
{
    /// <summary>
    /// ContainerFileUnit разрешен для использования во внешних приложениях
    /// </summary>
    public class ContainerFileUnit : AbstractLayer.AbstractUnit
    {
        [XmlAttribute]
        public string ContainerFileName { get; set; }

        [XmlAttribute]
        public string RelativePath { get; private set; }

        [XmlAttribute]
        public int FileSize { get; private set; }


        // only for XML serializer
        public ContainerFileUnit()
        {

        }
        public ContainerFileUnit(string containerFileName, FileUnit unit)
        {
            // Only the name part is kept, so a path ending in "box.bin" is stored as "box.bin".
            ContainerFileName = System.IO.Path.GetFileName(containerFileName);
            RelativePath = unit.RelativePath;
            Attributes = unit.Attributes;
            CreationTime = unit.CreationTime;
            LastAccessTime = unit.LastAccessTime;
            LastWriteTime = unit.LastWriteTime;
            // A null Content gives 0, so a missing payload and an empty file are recorded alike.
            FileSize = unit.Content?.Length ?? 0;
        }

        public void ReplacePath(string newPath)
        {
            RelativePath = newPath;
        }
    }
}
