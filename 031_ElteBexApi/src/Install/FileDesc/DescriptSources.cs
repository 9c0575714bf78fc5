/*
 * Serializable catalogue of package contents: unique source files, their target placements, empty
 * folders and collected errors. The query methods filter TargetFiles by target folder and hide
 * server-only entries unless isServer is true. They return null if the query throws, for example
 * on a null TargetRelativePath.
 */
namespace ElteBex.Api.Install.FileDesc
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;

    [Serializable]
    public class DescriptSources
    {
        /// <summary>
        /// Blanks each unique file's SourcePath; every other member is kept.
        /// </summary>
        public void ClearSources()
        {
            foreach (DescriptUniqueFile d in this.UniqueFiles)
            {
                d.SourcePath = string.Empty;
            }
        }

        /// <summary>
        /// Files whose target is exactly targetPath (case-insensitive); entries in deeper folders
        /// are not returned.
        /// </summary>
        public DescriptFile[] GetDirectoryFiles(string targetPath, bool isServer)
        {
            try
            {
                return this.TargetFiles.Where(f => f.TargetRelativePath.Equals(
                    targetPath, StringComparison.InvariantCultureIgnoreCase) &&
                    (isServer || !f.IsServer)).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Distinct, sorted names of the immediate child folders below targetPath. Example: with
        /// targetPath "bin" and entries "bin\x\y" and "bin\z", the "bin\" prefix is cut and the
        /// first segment kept, giving x and z. With a null or empty targetPath, the first segment
        /// of every non-empty target path is returned.
        /// </summary>
        public string[] GetSubDirectories(string targetPath, bool isServer)
        {
            if (targetPath == null)
            {
                targetPath = string.Empty;
            }

            try
            {
                string start = targetPath + "\\";
                return this.TargetFiles
                    .Where(f =>
                        !string.IsNullOrEmpty(f.TargetRelativePath) &&
                        (isServer || !f.IsServer) &&
                        (string.IsNullOrEmpty(targetPath) ||
                        (!string.IsNullOrEmpty(targetPath) && f.TargetRelativePath.StartsWith(targetPath + System.IO.Path.DirectorySeparatorChar))) &&
                        !f.TargetRelativePath.Equals(targetPath)).Select(
                        f => (string.IsNullOrEmpty(targetPath)
                        ? f.TargetRelativePath
                        : f.TargetRelativePath.Substring(start.Length, f.TargetRelativePath.Length - start.Length))
                        .Split(System.IO.Path.DirectorySeparatorChar)[0]).Distinct().OrderBy(d => d).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<DescriptEmptyDirectory> EmptyDirectories { get; set; } =
            new List<DescriptEmptyDirectory>();

        public List<DescriptFile> TargetFiles { get; set; } = new List<DescriptFile>();

        public List<DescriptUniqueFile> UniqueFiles { get; set; } = new List<DescriptUniqueFile>();

        public List<string> Errors { get; set; } = new List<string>();
    }
}
