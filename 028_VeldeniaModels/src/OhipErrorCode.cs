/*
 * Stores an error, explanation or report-message code, with a display label derived from GroupId.
 * Rows in the list view sort by the numeric GroupId rather than by the label text.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.Attributes;

namespace Veldenia.Models
{
    public class OhipErrorCode
    {
        [NotMapped]
        [Sort("GroupId")]
        public string Group
        {
            get
            {
                // Maps 0, 1 and 2 to their labels; any other group ID shows an empty string.
                switch (GroupId)
                {
                    case 0:
                        return "Error code";
                    case 1:
                        return "Explanation code";
                    case 2:
                        return "Error report message";
                    default:
                        return "";
                }
            }
        }

        public int Id { get; set; }
        public bool Enabled { get; set; }
        public int GroupId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Explanation { get; set; }
        public bool? IsApproved { get; set; }
    }
}
