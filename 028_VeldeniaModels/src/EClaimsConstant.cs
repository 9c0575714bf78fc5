/*
 * Holds one named constant: an integer ID, a name, a value, an OID string, and Description and
 * DescriptionFr texts.
 */
namespace Veldenia.Models
{
    public class EClaimsConstant
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string OID { get; set; }
        public string Description { get; set; }
        public string DescriptionFr { get; set; }
    }
}
