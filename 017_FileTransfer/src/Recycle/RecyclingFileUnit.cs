/*
 * Holds one recycle-index entry: which deleted file, by relative path, from which source container
 * lies in which part file, who deleted it, when, and its size. Save writes it as a File element
 * with a Path attribute plus properties through XmlWritingService. Read rebuilds it with a
 * path-only FileUnit, and LoadXml then fills both container names from the enclosing nodes.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using NLog.Common;
using ElteBex.Xml;

namespace FileTransfer.Recycle
{
    public class RecyclingFileUnit
    {
        public const string NodeFileName = "File";
        private const string AttrRelativePath = "Path";

        public string ContainerRecycleFileName { get; set; }

        public string ContainerSourceFileName { get; set; }

        public FileUnit FileUnit { get; private set; }

        [XmlAttribute] public string UserName { get; private set; }
        [XmlAttribute] public DateTime DeletedTime { get; private set; }
        [XmlAttribute] public int FileSize { get; private set; }

        public RecyclingFileUnit()
        {
        }

        public RecyclingFileUnit(string containerRecycleFileName, string containerFileName, FileUnit fileUnit,
            string userName, DateTime deletedTime)
        {
            // Only the file name is kept, so a full part path and a bare part name become the same
            // key.
            ContainerRecycleFileName = System.IO.Path.GetFileName(containerRecycleFileName);
            ContainerSourceFileName = containerFileName;
            FileUnit = fileUnit;
            UserName = userName;
            DeletedTime = deletedTime;
            // Size comes from the content, so fileUnit and its Content must be non-null here.
            FileSize = fileUnit.Content.Length;
        }

        public XElement Save()
        {
            var elem = new XElement(NodeFileName, new XAttribute(AttrRelativePath, FileUnit.RelativePath));
            XmlWritingService.WriteProperties(this, elem);
            return elem;
        }

        public static RecyclingFileUnit Read(XElement element)
        {
            RecyclingFileUnit fileUnit = new RecyclingFileUnit();
            XmlReadingService.InitProperties(fileUnit, element);
            // Content is not read back, so entries built this way carry a FileUnit with only a
            // relative path and null content.
            fileUnit.FileUnit = new FileUnit(XmlHelper.AttributeByLocalName(element, AttrRelativePath, true).Value,
                null);
            return fileUnit;
        }
    }
}
