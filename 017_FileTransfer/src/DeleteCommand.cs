/*
 * Serializable request and reply pair for deleting at a relative path on behalf of a user. The
 * request carries a DeletingType mode and an optional DeleteTimes array, which is null when
 * omitted. CreateResponse copies all four values into a DeleteResponseCommand and adds the number
 * of deleted entries and any error. The reply can therefore be matched to its request without
 * keeping the original.
 */
using System;

namespace FileTransfer {
	[Serializable]
	public class DeleteCommand : AbstractLayer.AbstractRequestCommand {
		public enum DeletingType {
			Usual = 0,
			Forever = 1,
			AtAll = 2,
		}

		public DeleteCommand(string relativePath, string userName, DeletingType deletingType, DateTime[] deleteTimes = null) {
			RelativePath = relativePath;
			UserName = userName;
			Type = deletingType;
			DeleteTimes = deleteTimes;
		}

		public string RelativePath { get; private set; }
		public string UserName { get; private set; }

		public DeletingType Type { get; private set; }
		public DateTime[] DeleteTimes { get; private set; }

		public DeleteResponseCommand CreateResponse(int deletingCount, Exception error = null) { return new DeleteResponseCommand(
			RelativePath, UserName, Type, DeleteTimes, deletingCount, error); }
	}

	[Serializable]
	public class DeleteResponseCommand : AbstractLayer.AbstractResponseCommand {
		public DeleteResponseCommand(string relativePath, string userName, DeleteCommand.DeletingType deletingType, DateTime[] deleteTimes, int deletingCount, Exception error) : base(error) {
			RelativePath = relativePath;
			UserName = userName;
			Type = deletingType;
			DeleteTimes = deleteTimes;
			DeletingCount = deletingCount;
		}

		public string RelativePath { get; private set; }
		public string UserName { get; private set; }
		public DeleteCommand.DeletingType Type { get; private set; }
		public DateTime[] DeleteTimes { get; private set; }
		public int DeletingCount { get; private set; }
	}
}
