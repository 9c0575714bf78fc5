/*
 * Pairs an explanation code with its text description; the class has no behaviour.
 */
namespace Veldenia.Models
{
    public class eClaimsWSIBExplanationCode
    {
        public string Code { get; set; }
        public string CodeDescription { get; set; }
    }
}
