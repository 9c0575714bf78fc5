/*
 * Serializable record naming a destination folder and whether it belongs to the server side.
 */
namespace ElteBex.Api.Install.FileDesc
{
    using System;

    [Serializable]
    public class DescriptEmptyDirectory
    {
        public DescriptEmptyDirectory(string dstPath, bool isServer)
        {
            this.DestPath = dstPath;
            this.IsServer = isServer;
        }

        public string DestPath { get; set; }

        public bool IsServer { get; set; }
    }
}
