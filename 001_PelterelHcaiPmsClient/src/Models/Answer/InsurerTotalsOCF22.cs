/*
 * Approved totals for an OCF22 response. The auto insurer total and subtotal are bare amounts;
 * MOH, GST, PST and other insurers each pair an amount with a reason group, created empty.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class InsurerTotalsOCF22
    {
        public decimal AutoInsurerTotal_Approved { get; set; }
        public decimal SubTotal_Approved { get; set; }
        public InsurerTotalsArOCF MOH { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF GST { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF PST { get; set; } = new InsurerTotalsArOCF();
        public InsurerTotalsArOCF OtherInsurers { get; set; } = new InsurerTotalsArOCF();
    }
}
