/*
 * Declares serializable abstract bases for the transfer layer: containers exposing a total size, a
 * modified flag and a last-access time; file units whose attributes and timestamps serialize as
 * XML attributes; and request and response commands derived from AbstractCommand, where a response
 * carries an Exception fixed when it is constructed.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using BaseCommunications.Commands.AbstractLayer;

namespace FileTransfer.AbstractLayer
{
    [Serializable]
    public abstract class AbstractContainer
    {
        public abstract long AllSize { get; }

        public bool Modified { get; set; }

        public DateTime LastAccessTime { get; set; }
    }

    [Serializable]
    public abstract class AbstractUnit
    {
        [XmlAttribute] public FileAttributes Attributes { get; set; }

        [XmlAttribute] public DateTime CreationTime { get; set; }

        [XmlAttribute] public DateTime LastAccessTime { get; set; }

        [XmlAttribute] public DateTime LastWriteTime { get; set; }
    }

    [Serializable]
    public abstract class AbstractResponseCommand : AbstractCommand
    {
        public Exception Error { get; private set; }

        protected AbstractResponseCommand(Exception error)
        {
            Error = error;
        }
    }

    [Serializable]
    public abstract class AbstractRequestCommand : AbstractCommand
    {
        protected AbstractRequestCommand()
        {
        }
    }
}
