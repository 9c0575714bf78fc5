/*
 * Serializable reply with the same shape as RecyclerGetResponseCommand: a relative path, an array
 * of DeletedFileWrapper entries, and the base-class error.
 */
using System;

namespace FileTransfer {
	[Serializable]
	public class RecyclerListResponseCommand : AbstractLayer.AbstractResponseCommand {
		public RecyclerListResponseCommand(string relativePath, DeletedFileWrapper[] deletedFiles, Exception error) :
			base(error) {
			RelativePath = relativePath;
			DeletedFiles = deletedFiles;
		}

		public string RelativePath { get; private set; }
		public DeletedFileWrapper[] DeletedFiles { get; private set; }
	}
}
