/*
 * Stores a payment program code and a payee code packed into one string. The first three
 * characters are the program and the fourth is the payee. NotifyProgramAndPayee shows a
 * four-character value with a dash before the payee and removes the dash from five-character
 * input, so the stored form has no dash.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class OhipPaymentProgram : AbstractEntity
    {
        [NotMapped]
        public string PaymentProgram
        {
            get
            {
                // Values shorter than three characters give an empty program; for example, "ABC1"
                // gives "ABC".
                if (string.IsNullOrEmpty(ProgramAndPayee) || ProgramAndPayee.Length < 3)
                {
                    return string.Empty;
                }

                return ProgramAndPayee.Substring(0, 3);
            }
        }

        [NotMapped]
        public string Payee
        {
            get
            {
                // Needs at least four characters and returns only the fourth; for example, "ABC1"
                // gives "1", and any characters after the fourth are ignored.
                if(string.IsNullOrEmpty(ProgramAndPayee) || ProgramAndPayee.Length <= 3)
                {
                    return string.Empty;
                }
                return ProgramAndPayee.Substring(3, 1);
            }
        }

        [NotMapped]
        public string NotifyProgramAndPayee
        {
            get
            {
                // Only a four-character value without a dash is reformatted, so "ABC1" shows as
                // "ABC-1"; null and other lengths are returned unchanged.
                if (string.IsNullOrEmpty(ProgramAndPayee) || ProgramAndPayee.Length != 4 || ProgramAndPayee.Contains("-"))
                {
                    return ProgramAndPayee;
                }
                return ProgramAndPayee.Substring(0, 3) + "-" + ProgramAndPayee.Substring(3, 1);
            }
            set
            {
                var programAndPayee = value ?? string.Empty;
                // Null is stored as an empty string, and only five-character input has its dashes
                // removed, so "ABC-1" becomes "ABC1"; other lengths are stored as typed.
                ProgramAndPayee = programAndPayee.Length == 5 ? programAndPayee.Replace("-", "") : programAndPayee;
                RaisePropertyChanged(nameof(NotifyProgramAndPayee));
            }
        }

        public OhipPaymentProgram()
        {
            OhipRulePrograms = new HashSet<OhipRuleProgram>();
        }

        public int Id { get; set; }
        public bool Enabled { get; set; }
        public string ProgramAndPayee { get; set; }
        public string Description { get; set; }

        public virtual ICollection<OhipRuleProgram> OhipRulePrograms { get; set; }
    }
}
