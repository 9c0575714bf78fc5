/*
 * Holds one row of comment text with a numeric status and an invoice type default; it has no
 * behaviour.
 */
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class Comment
    {
        public int CID { get; set; }
        public string Comments { get; set; }
        public short Status { get; set; }
        public string InvoiceTypeDefault { get; set; }
    }//class Comment
}
