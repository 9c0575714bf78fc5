/*
 * Serializable reply to CreateCommand, carrying the repository name and, through the base class,
 * the error if one occurred.
 */
namespace FileTransfer {
	using System;

	#region

	#endregion

	[Serializable]
	public class CreateResponseCommand : AbstractLayer.AbstractResponseCommand {
		public CreateResponseCommand(string repositoryName, Exception error) : base(error) {
			RepositoryName = repositoryName;
		}

		public string RepositoryName { get; private set; }
	}
	}
