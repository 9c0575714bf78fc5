/*
 * Serializable request and reply pair for deleted entries under a relative path.
 * RecyclerGetCommand holds only the path. Its CreateResponse copies that path into a
 * RecyclerGetResponseCommand together with the DeletedFileWrapper array and any error, so the
 * reply names the path it answers.
 */
using System;

namespace FileTransfer {
	[Serializable]
	public class RecyclerGetResponseCommand : AbstractLayer.AbstractResponseCommand {
		public RecyclerGetResponseCommand(string relativePath, DeletedFileWrapper[] deletedFiles, Exception error) : base(error) {
			RelativePath = relativePath;
			DeletedFiles = deletedFiles;
		}

		public string RelativePath { get; private set; }
		public DeletedFileWrapper[] DeletedFiles { get; private set; }
	}

	[Serializable]
	public class RecyclerGetCommand : AbstractLayer.AbstractRequestCommand {
		public RecyclerGetCommand(string relativePath) {
			RelativePath = relativePath;
		}

		public string RelativePath { get; private set; }

		public RecyclerGetResponseCommand CreateResponse(DeletedFileWrapper[] deletedFiles, Exception error = null) { return new RecyclerGetResponseCommand(
			RelativePath, deletedFiles, error); }
	}
}
