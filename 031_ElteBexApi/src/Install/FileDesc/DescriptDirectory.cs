/*
 * Serializable folder mapping with a source path, a destination path, its files and nested folders
 * of the same shape.
 */
namespace ElteBex.Api.Install.FileDesc
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class DescriptDirectory
    {
        public string SourcePath { get; set; } = string.Empty;

        public string DestPath { get; set; } = string.Empty;

        public List<DescriptFile> Files { get; set; } = new List<DescriptFile>();

        public List<DescriptDirectory> Directories { get; set; } = new List<DescriptDirectory>();
    }
}
