/*
 * Records an invoiced item by id and category, with a fractional unit count.
 */
namespace Hcai.Models
{
    public class InvoicedItem
    {
        public string ItemId { get; set; }
        public string ItemCategory { get; set; }
        public double Units { get; set; }
    }
}
