/*
 * Holds the constants and path helpers shared by file-transfer communicators built on
 * AbstractCommunicator. A relative path is read as a directory (optionally prefixed by a root
 * segment), a container directory and a path inside that container. SplitRelativePath breaks a
 * path into those pieces, adding the .unit extension to the container, and JoinToRelativePath puts
 * them back together. Other helpers parse a file path, or add and read a " (n)" number on names.
 * ReadFileUnits loads a local file or directory into FileUnit objects, and WriteFileUnits restores
 * such units into the directory that SplitRelativePath derives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseCommunications.TCP.AbstractLayer;
using FileTransfer.Interfaces;

namespace FileTransfer.AbstractLayer
{
    public abstract class AbstractFileTransferCommunicator : AbstractCommunicator
    {
        #region Common constants

        public const string DefaultUserName = "admin";
        protected const string ServerPortConfigurationName = "TcpFileTransferPort";
        protected const int DefaultServerPort = 835;

        /// <summary>
        /// A first segment starting with this text makes SplitRelativePath treat the first two
        /// segments together as the directory before the container.
        /// </summary>
        public const string RootRelativePattern = "UniversalCPR";
        public const string RecyclersDirectoryName = "Recyclers";
        public const string DefaultFtpRootPath = @"C:\Program Files\Pelterel\UniversalStorage";
        public const string DefaultFileTransferRootPath = @"C:\Program Files\Pelterel\UniversalStorageFT";

        public const string RootPathConfigurationName = "FileTransferRootPath";
        /// <summary>
        /// SplitRelativePath appends this to the container name, and JoinToRelativePath and
        /// WriteFileUnits drop it again by cutting the name at its first dot.
        /// </summary>
        public const string ContainerExtension = ".unit";
        public const string ContainerWrapperExtension = ".units";
        public const string ContainerPartExtension = ".punit";
        public const string RecyclerExtension = ".recycler";
        public const string RecyclerWrapperExtension = ".recyclers";
        public const string RecyclerPartExtension = ".precycler";
        public const string TxDocumentExtension = ".tx";

        public const string CustomDocumentSuffix = "_custom";
        public const string CustomDocumentExtension = ".xml";

        #endregion Common constants

        #region Methods

        #region Public helper static methods

        /// <summary>
        /// Returns the directory before the container with a trailing separator, the container name
        /// plus ContainerExtension, and the rest of the path inside the container, using empty
        /// strings for absent parts. "Repo\Box\a\b.txt" gives ("Repo\", "Box.unit", "a\b.txt"), and
        /// "Repo" alone gives ("Repo\", "", "").
        /// </summary>
        protected static Tuple<string, string, string> SplitRelativePath(string relativePath)
        {
            var splitedPath = relativePath.Split(Path.DirectorySeparatorChar);

            // It`s simple directory or file.
            if (splitedPath.Length == 1)
            {
                var firstDir = string.Format("{0}{1}", splitedPath[0], Path.DirectorySeparatorChar);
                return Tuple.Create(firstDir, string.Empty, string.Empty);
            }

            // With a root prefix the container moves one segment deeper, so "UniversalCPR\Repo" is
            // only a directory.
            var rootExist = splitedPath[0].IndexOf(RootRelativePattern) == 0;
            if (splitedPath.Length == 2)
            {
                if (!rootExist)
                {
                    var firstDir = string.Format("{0}{1}", splitedPath[0], Path.DirectorySeparatorChar);
                    var containerName = splitedPath[1] + ContainerExtension;
                    return Tuple.Create(firstDir, containerName, string.Empty);
                }
                
                // It`s ref to Root Directory.
                var dir = string.Format("{0}{1}{2}{3}", splitedPath[0], Path.DirectorySeparatorChar, splitedPath[1], Path.DirectorySeparatorChar);
                return Tuple.Create(dir, string.Empty, string.Empty);
            }

            var beforeContainerDir = rootExist ? 
                string.Format("{0}{1}{2}{3}", splitedPath[0], Path.DirectorySeparatorChar, splitedPath[1], Path.DirectorySeparatorChar) : 
                string.Format("{0}{1}", splitedPath[0], Path.DirectorySeparatorChar);

            var containerNameWithoutExtention = rootExist ? splitedPath[2] : splitedPath[1];

            if (splitedPath.Length == 3 && rootExist)
            {
                var containerName = containerNameWithoutExtention + ContainerExtension;
                return Tuple.Create(beforeContainerDir, containerName, string.Empty);
            }

            // The remainder skips the directory, the container name and one separator: for
            // "Repo\Box\a\b.txt" that is 5 + 3 + 1 = 9 characters, leaving "a\b.txt".
            var pos = beforeContainerDir.Length + containerNameWithoutExtention.Length + 1;
            var postContainerDir = relativePath.Remove(0, pos);
            var resultContainerName = containerNameWithoutExtention + ContainerExtension;

            return Tuple.Create(beforeContainerDir, resultContainerName, postContainerDir);
        }

        /// <summary>
        /// Inverse of SplitRelativePath: ("Repo\", "Box.unit", "a\b.txt") gives "Repo\Box\a\b.txt".
        /// A null or empty inner path leaves a trailing separator ("Repo\Box\"), and an empty
        /// container name returns the first argument unchanged.
        /// </summary>
        public static string JoinToRelativePath(string beforeContainerRelativePath, string containerName, string containerRelativePath)
        {
            if (string.IsNullOrEmpty(containerName)) { return beforeContainerRelativePath; }

            var splitedContainerName = containerName.Split('.');
            if (containerRelativePath == null)
            {
                containerRelativePath = string.Empty;
            }
            return string.Format("{0}{1}{2}{3}{4}", beforeContainerRelativePath.TrimEnd(Path.DirectorySeparatorChar),
                Path.DirectorySeparatorChar, splitedContainerName[0], Path.DirectorySeparatorChar, containerRelativePath);
        }

        /// <summary>
        /// Returns:
        ///     item1 - full relative path;
        ///     item2 - file relative path without file name (if file is in root - string.Empty);
        ///     item3 - directory extension;
        ///     item4 - path array; file name is the last element;
        ///     item5 - file name without extension;
        ///     item6 - file extension.
        /// </summary>
        public static Tuple<string, string, string, string[], string, string> GetFileNameParameters(string relativePath)
        {
            var pathList = relativePath.Split(Path.DirectorySeparatorChar).ToList();
            if (pathList.Count < 2)
            {
                return Tuple.Create(relativePath, string.Empty, string.Empty, pathList.ToArray(), string.Empty, string.Empty);
            }

            // For "Repo\Box.units\doc.tx" the result is item2 "Repo\Box", item3 ".units", item4
            // {"Repo", "Box"}, item5 "doc" and item6 ".tx". Because the file name is removed from
            // the list, item4 holds only directory segments.
            var fileName = pathList.Last();
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            var fileExtension = Path.GetExtension(fileName);

            pathList.Remove(fileName);
            var directoryName = pathList.Last();
            var directoryNameWithoutExtension = Path.GetFileNameWithoutExtension(directoryName);
            var directoryExtension = Path.GetExtension(directoryName);

            pathList[pathList.Count - 1] = directoryNameWithoutExtension;

            var fileDirectoryPath = Path.Combine(pathList.ToArray());

            return Tuple.Create(relativePath, fileDirectoryPath, directoryExtension, pathList.ToArray(), fileNameWithoutExtension, fileExtension);
        }

        /// <summary>
        /// Reads n from a path of the form deleted path, one character, then "(n)". "Repo\Box" with
        /// "Repo\Box (3)" gives 3; a different prefix, an equal path, missing parentheses or an
        /// unparsable number give 0.
        /// </summary>
        public static int GetRedefinableDirectoryFileNumber(string deletedDirectoryFileRelativePath, string redefinableFileDirectoryPath)
        {
            var fileNumber = 0;
            if (!redefinableFileDirectoryPath.StartsWith(deletedDirectoryFileRelativePath) || redefinableFileDirectoryPath.Length == deletedDirectoryFileRelativePath.Length)
            {
                return fileNumber;
            }

            var numberString = redefinableFileDirectoryPath.Substring(deletedDirectoryFileRelativePath.Length + 1);
            if (numberString.Length == 0 || numberString.First() != '(' || numberString.Last() != ')') { return fileNumber; }

            numberString = numberString.TrimStart('(').TrimEnd(')');
            int.TryParse(numberString, out fileNumber);

            return fileNumber;
        }
        
        /// <summary>
        /// Number 0 leaves the name as is. For a .xml name whose CustomDocumentSuffix appears after
        /// its first character, the number goes before the last occurrence of the suffix:
        /// "report_custom" with 2 becomes "report (2)_custom". Any other name just gets " (n)"
        /// appended.
        /// </summary>
        private static string AddFileNameNumber(string fileName, string fileExtension, int number)
        {
            if (number == 0) { return fileName; }

            var customIndex = fileName.LastIndexOf(CustomDocumentSuffix);
            if (customIndex > 0 && fileExtension == CustomDocumentExtension)
            {
                return fileName.Insert(customIndex, $" ({number})");
            }

            return $"{fileName} ({number})";
        }

        /// <summary>
        /// Numbers both the last directory and the file name while keeping their extensions:
        /// "Repo\Box.units\doc.tx" with 2 becomes "Repo\Box (2).units\doc (2).tx". A single-segment
        /// path is returned unchanged.
        /// </summary>
        public static string AddRelativePathFileNumber(string relativePath, int number)
        {
            var splittedPath = relativePath.Split(Path.DirectorySeparatorChar).ToList().ToArray();
            if (splittedPath.Length < 2) { return relativePath; }

            var deletedDirectoryName = Path.GetFileNameWithoutExtension(splittedPath[splittedPath.Length - 2]);
            var deletedDirectoryExtension = Path.GetExtension(splittedPath[splittedPath.Length - 2]);

            deletedDirectoryName = AddFileNameNumber(deletedDirectoryName, deletedDirectoryExtension, number);
            splittedPath[splittedPath.Length - 2] = deletedDirectoryName + deletedDirectoryExtension;

            var deletedFileName = Path.GetFileNameWithoutExtension(splittedPath[splittedPath.Length - 1]);
            var deletedFileExtension = Path.GetExtension(splittedPath[splittedPath.Length - 1]);

            deletedFileName = AddFileNameNumber(deletedFileName, deletedFileExtension, number);
            splittedPath[splittedPath.Length - 1] = deletedFileName + deletedFileExtension;

            return Path.Combine(splittedPath);
        }

        #endregion Public helper static methods

        #region Protected helper methods

        /// <summary>
        /// If the source, with trailing dots trimmed, is an existing directory, it is read through
        /// ContainerUnit.Create and each unit's path is prefixed with relativePath. Otherwise the
        /// source must be an existing file, which is read whole with its attributes and timestamps,
        /// or FileNotFoundException is thrown.
        /// </summary>
        protected FileUnit[] ReadFileUnits(string relativePath, string sourcePath)
        {
            var sourceWithoutDot = sourcePath.TrimEnd('.');
            if (new DirectoryInfo(sourceWithoutDot).Exists)
            {
                var unit = ContainerUnit.Create(sourceWithoutDot);
                var fileUnits = unit.FileUnits;
                foreach (var file in fileUnits)
                {
                    file.ReplacePath(Path.Combine(relativePath, file.RelativePath));
                }

                return fileUnits;
            }

            var fileInfo = new FileInfo(sourcePath);
            if (!fileInfo.Exists) { throw new FileNotFoundException("Upload path \"" + sourcePath + "\" is not found"); }


            var bytes = File.ReadAllBytes(fileInfo.FullName);
            var resultFileUnit = new FileUnit(relativePath, bytes)
            {
                Attributes = fileInfo.Attributes,
                CreationTime = fileInfo.CreationTime,
                LastAccessTime = fileInfo.LastAccessTime,
                LastWriteTime = fileInfo.LastWriteTime
            };
            return new[] {resultFileUnit};
        }

        /// <summary>
        /// Reports the outcome as a returned Exception instead of throwing; an empty array yields
        /// "File not found." without touching the disk. The target is destinationRootPath when
        /// withoutRepositoryPath is set; otherwise "C:\Out" with "Repo\Box\a.txt" gives
        /// "C:\Out\Repo\Box".
        /// </summary>
        protected Exception WriteFileUnits(FileUnit[] fileUnits, string relativePath, string destinationRootPath,
            bool withoutRepositoryPath)
        {
            if (!fileUnits.Any())
            {
                return new Exception("File not found.");
            }

            var fileUnit = new ContainerUnit();
            fileUnit.Put(fileUnits);

            var splitedPath = SplitRelativePath(relativePath);
            var containerNameParts = splitedPath.Item2.Split('.');
            var rootDir = string.Format("{0}{1}{2}{3}{4}", destinationRootPath.TrimEnd(Path.DirectorySeparatorChar),
                Path.DirectorySeparatorChar, splitedPath.Item1.TrimEnd(Path.DirectorySeparatorChar),
                Path.DirectorySeparatorChar, containerNameParts[0]);

            return ContainerUnit.Restore(fileUnit, withoutRepositoryPath ? destinationRootPath : rootDir);
        }

        #endregion Protected helper methods

        #endregion Methods
    }
}
