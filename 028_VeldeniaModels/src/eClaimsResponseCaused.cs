/*
 * One issue raised in a response, with its type code, priority, details and message locations,
 * linked back through ResponseId.
 */
namespace Veldenia.Models
{
    public class eClaimsResponseCaused
    {
        public int Id { get; set; }
        public int ResponseId { get; set; }
        public string IssueTypeCode { get; set; }
        public string IssuePriority { get; set; }
        public string IssueDetails { get; set; }
        public string MessageIssueLocations { get; set; }

        public virtual eClaimsResponse eClaimsResponse { get; set; }
    }
}
