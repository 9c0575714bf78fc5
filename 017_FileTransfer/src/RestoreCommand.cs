/*
 * Serializable request carrying a relative path, a user name and a DeleteTimes array.
 * CreateResponse copies all three values and adds the restored file names and any error.
 */
using System;

namespace FileTransfer {
	[Serializable]
	public class RestoreCommand : AbstractLayer.AbstractRequestCommand {
		public RestoreCommand(string relativePath, string userName, DateTime[] deleteTimes) {
			RelativePath = relativePath;
			UserName = userName;
			DeleteTimes = deleteTimes;
		}

		public string RelativePath { get; private set; }
		public string UserName { get; private set; }
		public DateTime[] DeleteTimes { get; private set; }

		public RestoreResponseCommand CreateResponse(string[] restoredFiles, Exception error = null) { return new RestoreResponseCommand(
			RelativePath, UserName, DeleteTimes, restoredFiles, error); }
	}
}
