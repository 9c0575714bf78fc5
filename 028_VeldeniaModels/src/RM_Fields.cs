/*
 * Describes one field of a named object with a title and three boolean flags.
 */
namespace Veldenia.Models
{
	public class RM_Fields
	{
		public string ObjectName { get; set; }
		public string FieldName { get; set; }
		public string Title { get; set; }
		public bool IsInternal { get; set; }
		public bool CanGroup { get; set; }
		public bool CanSort { get; set; }
	}
}
