/*
 * Join entity linking one PRN validation rule to one payment program through two id columns and
 * their navigation references.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    public partial class OhipRuleProgram
    {
        public int Id { get; set; }
        public int ValidationRuleId { get; set; }
        public int PaymentProgramId { get; set; }
    
        public virtual OhipPaymentProgram OhipPaymentProgram { get; set; }
        public virtual OhipPrnValidationRule OhipPrnValidationRule { get; set; }
    }
}
