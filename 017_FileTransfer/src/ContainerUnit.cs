using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FileTransfer.AbstractLayer;
using NLog;

namespace FileTransfer
{
    /// <summary>
    /// The files of one container (".unit" file or one ".punit" part), each kept once by its
    /// relative path.
    /// </summary>
    [Serializable]
    public class ContainerUnit : AbstractContainer
    {
        internal readonly List<FileUnit> fileUnits = new List<FileUnit>();
        public FileUnit[] FileUnits => fileUnits.ToArray();

        public override long AllSize => FileUnits.Sum(f => (long)(f.Content?.Length ?? 0) + 256);

        public ContainerUnit()
        {
            LastAccessTime = DateTime.Now;
        }

        public static ContainerUnit Load(string fileName, Logger logger)
        {
            return ContainerHelper.LoadUnitFromFile<ContainerUnit>(fileName, logger) ?? throw new FormatException($"{fileName} file has the wrong format");
        }

        public static Exception Save(ContainerUnit container, string fileName, Logger logger)
        {
            return ContainerHelper.Save(container, fileName, logger);
        }

        public static ContainerUnit FromByteArray(byte[] data)
        {
            return ContainerHelper.FromByteArray<ContainerUnit>(null, null, data);
        }

        public static ContainerUnit Create(FileUnit[] units)
        {
            var container = new ContainerUnit();
            container.Put(units);
            return container;
        }

        /// <summary>
        /// Reads every file under the folder, with its attributes and times; paths are relative
        /// to the folder.
        /// </summary>
        public static ContainerUnit Create(string directoryPath)
        {
            var directory = new DirectoryInfo(directoryPath);
            var root = directory.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Create(directory.GetFiles("*", SearchOption.AllDirectories)
                .Select(file => new FileUnit(file.FullName.Substring(root.Length), File.ReadAllBytes(file.FullName))
                {
                    Attributes = file.Attributes,
                    CreationTime = file.CreationTime,
                    LastAccessTime = file.LastAccessTime,
                    LastWriteTime = file.LastWriteTime
                }).ToArray());
        }

        /// <summary>
        /// Writes the files under the folder with their times and attributes; paths that resolve
        /// outside it are skipped. Returns the error instead of throwing it.
        /// </summary>
        public static Exception Restore(ContainerUnit container, string directoryPath)
        {
            try
            {
                var directory = Directory.CreateDirectory(directoryPath);
                var root = directory.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (var fileUnit in container.FileUnits)
                {
                    var filePath = Path.GetFullPath(Path.Combine(root, fileUnit.RelativePath));
                    if (!filePath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                        continue;

                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    File.WriteAllBytes(filePath, fileUnit.Content ?? new byte[0]);
                    File.SetCreationTime(filePath, fileUnit.CreationTime);
                    File.SetLastAccessTime(filePath, fileUnit.LastAccessTime);
                    File.SetLastWriteTime(filePath, fileUnit.LastWriteTime);
                    File.SetAttributes(filePath, fileUnit.Attributes);
                }

                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        public int Put(FileUnit[] units)
        {
            return PutRange(units);
        }

        /// <summary>
        /// A file whose path is already held (ignoring case) replaces the old one.
        /// </summary>
        public int PutRange(IEnumerable<FileUnit> units)
        {
            var count = 0;
            foreach (var unit in units)
            {
                fileUnits.RemoveAll(f => string.Equals(f.RelativePath, unit.RelativePath, StringComparison.InvariantCultureIgnoreCase));
                fileUnits.Add(unit);
                count++;
            }

            Modified = true;
            LastAccessTime = DateTime.Now;
            return count;
        }

        /// <summary>
        /// Replaces the prefix searchRelativePath of every matching path. As in the multi-part
        /// ContainerWrapper.Rename, -1 (nothing changed) when a new path would clash.
        /// </summary>
        public int Rename(string searchRelativePath, string replaceRelativePath)
        {
            LastAccessTime = DateTime.Now;
            var renamed = Find(searchRelativePath, true);
            var newPaths = renamed.Select(f => replaceRelativePath + f.RelativePath.Remove(0, searchRelativePath.Length)).ToArray();
            if (newPaths.Any(path => fileUnits.Except(renamed).Any(f => f.RelativePath == path)) || newPaths.Distinct().Count() < newPaths.Length)
                return -1;

            for (var i = 0; i < renamed.Length; i++)
                renamed[i].ReplacePath(newPaths[i]);

            if (renamed.Length > 0)
                Modified = true;
            return renamed.Length;
        }

        /// <summary>
        /// Deletes every file whose path starts with relativePath.
        /// </summary>
        public int Delete(string relativePath)
        {
            return Remove(Find(relativePath, true));
        }

        /// <summary>
        /// Deletes the one file with this path.
        /// </summary>
        public int DeleteFileUnit(string relativePath)
        {
            return Remove(fileUnits.Where(f => string.Equals(f.RelativePath, relativePath, StringComparison.InvariantCultureIgnoreCase)).ToArray());
        }

        private int Remove(FileUnit[] units)
        {
            var removedCount = units.Count(unit => fileUnits.Remove(unit));
            if (removedCount > 0)
                Modified = true;

            LastAccessTime = DateTime.Now;
            return removedCount;
        }

        public FileUnit[] Get(string relativePath, bool startsWith)
        {
            return Find(relativePath, startsWith);
        }

        /// <summary>
        /// Same rules as the multi-part ContainerWrapper.Find: an empty path gives all files, a
        /// prefix search every path under it, otherwise the document named by the last segment
        /// and its "_custom." companion.
        /// </summary>
        public FileUnit[] Find(string relativePath, bool startsWith)
        {
            LastAccessTime = DateTime.Now;

            if (string.IsNullOrEmpty(relativePath))
                return FileUnits;

            if (startsWith)
                return FileUnits.Where(item => item.RelativePath.StartsWith(relativePath, StringComparison.InvariantCultureIgnoreCase)).ToArray();

            var documentName = relativePath.Split(new[] { Path.DirectorySeparatorChar, '/' }, StringSplitOptions.RemoveEmptyEntries).Last();
            return FileUnits.Where(item =>
            {
                var itemName = Path.GetFileName(item.RelativePath);
                return item.RelativePath.StartsWith(relativePath, StringComparison.InvariantCultureIgnoreCase) &&
                       (itemName.StartsWith(documentName, StringComparison.InvariantCultureIgnoreCase) || itemName.StartsWith(documentName + "_custom.", StringComparison.InvariantCultureIgnoreCase));
            }).ToArray();
        }
    }
}
