/*
 * Serializable reply to ListCommand carrying the listed relative path, its FileSystemInfo entries
 * and its FileUnit entries as separate arrays, plus the error held by the base class.
 */
namespace FileTransfer {
	using System;
	using System.IO;

	#region

	#endregion

	[Serializable]
	public class ListResponseCommand : AbstractLayer.AbstractResponseCommand {
		public ListResponseCommand(string relativePath, FileSystemInfo[] fileSystemInfos, FileUnit[] fileUnits, Exception error)
			: base(error) {

			RelativePath = relativePath;
			FileSystemInfos = fileSystemInfos;
			FileUnits = fileUnits;
		}

		public string RelativePath { get; private set; }
		public FileSystemInfo[] FileSystemInfos { get; private set; }
		public FileUnit[] FileUnits { get; private set; }
	}
}
