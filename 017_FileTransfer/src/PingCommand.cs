/*
 * Serializable request with no data of its own. Its reply reports free space in megabytes and any
 * error.
 */
namespace FileTransfer {
	using System;

	#region

	#endregion

	[Serializable]
	public class PingCommand : AbstractLayer.AbstractRequestCommand {
		public PingResponseCommand CreateResponse(int freeSize, Exception error = null) { return new PingResponseCommand(freeSize, error); }
	}
}
