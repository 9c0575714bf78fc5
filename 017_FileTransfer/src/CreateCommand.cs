/*
 * Serializable request that carries a repository name. CreateResponse returns that name together
 * with any error.
 */
namespace FileTransfer {
	using System;

	[Serializable]
	public class CreateCommand : AbstractLayer.AbstractRequestCommand {
		public CreateCommand(string repositoryName) {
			RepositoryName = repositoryName;
		}

		public string RepositoryName { get; private set; }

		public CreateResponseCommand CreateResponse(Exception error = null) { return new CreateResponseCommand(RepositoryName, error); }
		}
	}
