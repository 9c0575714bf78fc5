/*
 * Approved totals for an OCF21B response. GST, PST and interest each carry a reason group, while
 * MOH, other insurers, auto insurer and subtotal are bare amounts. InsurerTotalsOCF21c extends it.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class InsurerTotalsOCF21b
    {
        public decimal MOH_Approved { get; set; }
        public decimal OtherInsurers_Approved { get; set; }
        public decimal AutoInsurerTotal_Approved { get; set; }
        public decimal SubTotal_Approved { get; set; }
        public InsurerTotalsArOCF GST { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF PST { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF Interest { get; set; } = new InsurerTotalsArOCF();
    }
}
