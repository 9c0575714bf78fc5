/*
 * Serializable placement of a unique file at a target relative path, with server and register
 * flags.
 */
namespace ElteBex.Api.Install.FileDesc
{
    using System;

    [Serializable]
    public class DescriptFile
    {
        public DescriptUniqueFile UniqueFile { get; set; }

        public string TargetRelativePath { get; set; } = string.Empty;

        public bool IsServer { get; set; }

        public bool Register { get; set; }
    }
}
