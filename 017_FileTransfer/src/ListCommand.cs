/*
 * Serializable request to list a relative path. CreateResponse returns FileSystemInfo entries and
 * FileUnit entries as separate arrays, together with the path and any error.
 */
namespace FileTransfer {
	using System;
	using System.IO;

	#region

	#endregion

	[Serializable]
	public class ListCommand : AbstractLayer.AbstractRequestCommand {
		public ListCommand(string relativePath) {
			RelativePath = relativePath;
		}

		public string RelativePath { get; private set; }

		public ListResponseCommand CreateResponse(FileSystemInfo[] fileSystemInfos, FileUnit[] fileUnits, Exception error = null) {
			return new ListResponseCommand(RelativePath, fileSystemInfos, fileUnits, error);
		}
	}
}
