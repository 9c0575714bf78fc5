/*
 * Serializable record of one distinct package file: its source location, bare name, size, change
 * time, entry name and a count.
 */
namespace ElteBex.Api.Install.FileDesc
{
    using System;

    [Serializable]
    public class DescriptUniqueFile
    {
        public string SourcePath { get; set; } = string.Empty;

        public string PureFileName { get; set; } = string.Empty;

        public long Size { get; set; }

        public DateTime DateChange { get; set; }

        public string EntryName { get; set; }

        public int Count { get; set; }
    }
}
