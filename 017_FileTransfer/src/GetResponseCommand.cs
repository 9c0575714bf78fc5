/*
 * Serializable reply to GetCommand holding the requested relative path, the FileUnit array
 * returned for it, and the base-class error if one occurred.
 */
namespace FileTransfer {
	using System;

	#region

	#endregion

	[Serializable]
	public class GetResponseCommand : AbstractLayer.AbstractResponseCommand {
		public GetResponseCommand(string relativePath, FileUnit[] fileUnits, Exception error) : base(error) {
			RelativePath = relativePath;
			FileUnits = fileUnits;
		}

		public string RelativePath { get; private set; }
		public FileUnit[] FileUnits { get; private set; }
	}
}
