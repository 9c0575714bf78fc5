/*
 * Pairs a ClaimServiceId and a ServiceRemittanceId with references to a McedtBillableItem and a
 * McedtServiceRemittance; the IDs and the references are set separately.
 */
namespace Veldenia.Models
{
    public partial class McedtServicePayment
    {
        public int Id { get; set; }
        public int ClaimServiceId { get; set; }
        public int ServiceRemittanceId { get; set; }
    
        public virtual McedtBillableItem McedtBillableItem { get; set; }
        public virtual McedtServiceRemittance McedtServiceRemittance { get; set; }
    }
}
