/*
 * One error attached to a response, with its message type, response code, description and
 * referenced locations, linked through ResponseId.
 */
namespace Veldenia.Models
{
    public class eClaimsResponseError
    {
        public int Id { get; set; }
        public int ResponseId { get; set; }
        public string MessageType { get; set; }
        public string ResponseCode { get; set; }
        public string MessageDescription { get; set; }
        public string ReferencedMessageLocations { get; set; }

        public virtual eClaimsResponse eClaimsResponse { get; set; }
    }
}
