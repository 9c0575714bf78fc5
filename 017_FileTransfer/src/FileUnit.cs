/*
 * Serializable unit pairing a relative path with optional byte content; Host cuts the path down
 * through ReplacePath before storing the unit in a container.
 */
using System;
using FileTransfer.AbstractLayer;

namespace FileTransfer
{
    [Serializable]
    public class FileUnit : AbstractUnit
    {
        public string RelativePath { get; private set; }
        
        public byte[] Content { get; private set; }

        /// <summary>
        /// Content stays null for a path-only unit.
        /// </summary>
        public FileUnit(string relativePath) : this(relativePath, null)
        {
        }

        public FileUnit(string relativePath, byte[] content)
        {
            RelativePath = relativePath;
            Content = content;
        }

        public void ReplacePath(string newPath)
        {
            RelativePath = newPath;
        }
    }
}
