/*
 * Serializable reply to RestoreCommand. It repeats the path, user name and DeleteTimes, lists the
 * restored files as a string array, and carries the base-class error.
 */
using System;

namespace FileTransfer {
	[Serializable]
	public class RestoreResponseCommand : AbstractLayer.AbstractResponseCommand {
		public RestoreResponseCommand(string relativePath, string userName, DateTime[] deleteTimes, 
			string[] restoredFiles, Exception error) : base(error) {
			RelativePath = relativePath;
			UserName = userName;
			DeleteTimes = deleteTimes;
			RestoredFiles = restoredFiles;
		}

		public string RelativePath { get; private set; }
		public string UserName { get; private set; }
		public DateTime[] DeleteTimes { get; private set; }
		public string[] RestoredFiles { get; private set; }
	}
}
