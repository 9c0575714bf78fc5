/*
 * Serializable request carrying FileUnit objects. Its reply holds only a count of added units and
 * any error, not the units themselves.
 */
namespace FileTransfer {
	using System;

	[Serializable]
	public class PutCommand : AbstractLayer.AbstractRequestCommand {
		public PutCommand(FileUnit[] fileUnits) {
			FileUnits = fileUnits;
		}

		public FileUnit[] FileUnits { get; private set; }

		public PutResponseCommand CreateResponse(int addingCount, Exception error = null) { return new PutResponseCommand(addingCount, error); }
		}
	}
