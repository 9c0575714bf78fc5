/*
 * Amounts for an OCF21B response: a debit pair and an ordinary pair for MOH and for each of two
 * insurers, six in all. Each pair is created empty, so none is null at first. A free-text
 * explanation is also included.
 */
using System;
using Pelterel.HcaiPms.Client.Models.Document;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class OtherInsuranceAmountsOCF21b
    {
        public InsurerTotalsArOCF MOHDebits { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF Insurer1Debits { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF Insurer2Debits { get; set; } = new InsurerTotalsArOCF();

        public InsurerTotalsArOCF MOH { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF Insurer1 { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF Insurer2 { get; set; } = new InsurerTotalsArOCF();

        public string AdjusterResponseExplanation { get; set; }
    }
}
