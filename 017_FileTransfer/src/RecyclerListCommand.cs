/*
 * A serializable request to list recycle-bin entries under a relative path. Its response echoes
 * that path together with the found entries or an error.
 */
using System;
using FileTransfer.AbstractLayer;

namespace FileTransfer
{
    [Serializable]
    public class RecyclerListCommand : AbstractRequestCommand
    {
        public string RelativePath { get; private set; }

        public RecyclerListCommand(string relativePath)
        {
            RelativePath = relativePath;
        }

        public RecyclerListResponseCommand CreateResponse(DeletedFileWrapper[] deletedFiles, Exception error = null)
        {
            return new RecyclerListResponseCommand(RelativePath, deletedFiles, error);
        }
    }
}
