/*
 * Approved totals for an OCF18 response. The auto insurer total, subtotal and item count are bare
 * values; GST, PST, other insurers and MOH each pair an amount with a reason, created empty.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class InsurerTotalsArOCF18
    {
        public decimal AutoInsurerTotal_Approved { get; set; }
        public decimal SubTotal_Approved { get; set; }
        public int TotalCount_Approved { get; set; }
        public InsurerTotalsArOCF GST { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF PST { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF OtherInsurers { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF MOH { get; set; } = new InsurerTotalsArOCF();
    }
}
