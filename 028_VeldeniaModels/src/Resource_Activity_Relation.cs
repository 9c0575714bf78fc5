/*
 * Links one resource to one activity by string identifiers, with a nullable IsDefault byte and
 * navigation references to both.
 */
namespace Veldenia.Models
{
	public class Resource_Activity_Relation
	{
		public string resource_id { get; set; }
		public string activity_id { get; set; }
		public byte? IsDefault { get; set; }
		public int Id { get; set; }
		public virtual Activity Activity { get; set; }
		public virtual Resource Resource { get; set; }
	}
}
