/*
 * Serializable reply to RenameCommand. It repeats the search and replacement paths, so the result
 * can be read without the request, and adds RenamingCount and any error.
 */
namespace FileTransfer {
	using System;

	#region

	#endregion

	[Serializable]
	public class RenameResponseCommand : AbstractLayer.AbstractResponseCommand {
		public RenameResponseCommand(string searchRelativePath, string replaceRelativePath,
									 int renamingCount, Exception error) : base(
			error) {

			SearchRelativePath = searchRelativePath;
			ReplaceRelativePath = replaceRelativePath;
			RenamingCount = renamingCount;
		}
		
		public string SearchRelativePath { get; private set; }
		public string ReplaceRelativePath { get; private set; }

		public int RenamingCount { get; private set; }
	}
}
