/*
 * Holds one injury code with its description and status, plus both an InjuryGroupID value and an
 * InjuryCodesGroup reference; setting one of these leaves the other unchanged.
 */
namespace Veldenia.Models
{
    public partial class InjuryCode
    {
        public double InjuryID { get; set; }
        public string Code { get; set; }
        public short Status { get; set; }
        public string CodeDescription { get; set; }
        public double InjuryGroupID { get; set; }
    
        public virtual InjuryCodesGroup InjuryCodesGroup { get; set; }
    }
}
