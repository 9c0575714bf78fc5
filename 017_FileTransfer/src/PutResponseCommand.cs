/*
 * Serializable reply to PutCommand holding the count of added units and, through the base class,
 * any error.
 */
namespace FileTransfer {
	using System;

	#region

	#endregion

	[Serializable]
	public class PutResponseCommand : AbstractLayer.AbstractResponseCommand {
		public PutResponseCommand(int addingCount, Exception error) : base(error) {
			AddingCount = addingCount;
		}

		public int AddingCount { get; private set; }
	}
}
