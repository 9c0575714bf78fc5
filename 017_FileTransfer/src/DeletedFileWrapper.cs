/*
 * One recycle-bin entry: the container file it came from, the removed unit, the user who deleted
 * it and when. It is serializable so bin files can store these records, and entries deleted in one
 * call share DeletedTime.
 */
using System;
using System.IO;
using NLog;

namespace FileTransfer
{
    [Serializable]
    public class DeletedFileWrapper
    {
        public string ContainerFileName { get; private set; }
        public FileUnit FileUnit { get; private set; }
        public string UserName { get; private set; }
        public DateTime DeletedTime { get; private set; }

        public DeletedFileWrapper(string containerFileName, FileUnit fileUnit, string userName, DateTime deletedTime)
        {
            ContainerFileName = containerFileName;
            FileUnit = fileUnit;
            UserName = userName;
            DeletedTime = deletedTime;
        }

        /// <summary>
        /// Parses the container file name, without folder or extension, as a number; for example,
        /// "17.dat" gives 17. A name that does not parse gives 0.
        /// </summary>
        public static double GetContainerId(string containerFileName)
        {
            double.TryParse(Path.GetFileNameWithoutExtension(containerFileName), out var value);
            return value;
        }
    }
}
