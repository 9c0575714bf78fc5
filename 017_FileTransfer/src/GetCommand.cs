/*
 * Serializable request for the file units at one relative path. CreateResponse pairs that path
 * with the returned FileUnit array and any error.
 */
namespace FileTransfer {
	using System;

	#region

	#endregion

	[Serializable]
	public class GetCommand : AbstractLayer.AbstractRequestCommand {
		public GetCommand(string relativePath) {
			RelativePath = relativePath;
		}

		public string RelativePath { get; private set; }

		public GetResponseCommand CreateResponse(FileUnit[] fileUnits, Exception error = null) { return new GetResponseCommand(RelativePath, fileUnits, error); }
	}
}
