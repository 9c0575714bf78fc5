/*
 * Serializable request carrying a search relative path and a replacement relative path.
 * CreateResponse copies both paths into a RenameResponseCommand, along with the number of renamed
 * entries and any error.
 */
namespace FileTransfer {
	using System;

	#region

	#endregion

	[Serializable]
	public class RenameCommand : AbstractLayer.AbstractRequestCommand {
		public RenameCommand(string searchRelativePath, string replaceRelativePath) {

			SearchRelativePath = searchRelativePath;
			ReplaceRelativePath = replaceRelativePath;
		}

		public RenameResponseCommand CreateResponse(int renamedCount, Exception error = null) {
			return new RenameResponseCommand(SearchRelativePath, ReplaceRelativePath,
				renamedCount, error);
		}

		public string SearchRelativePath { get; private set; }
		public string ReplaceRelativePath { get; private set; }
	}
}
