/*
 * Serializable reply to PingCommand. FreeSizeInMByte has a public setter, unlike the read-only
 * properties of the other replies.
 */
namespace FileTransfer {
	using System;

	#region

	#endregion

	[Serializable]
	public class PingResponseCommand : AbstractLayer.AbstractResponseCommand {
		public PingResponseCommand(int freeSize, Exception error) : base(error) {
			FreeSizeInMByte = freeSize;
		}

		public int FreeSizeInMByte { get; set; }
	}
}
