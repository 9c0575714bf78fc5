/*
 * Insurer response to an OCF22: the shared ArBase fields plus one waiver flag, a totals object and
 * a line-item list, both created empty. MakeAdjusterResponse returns it for "OCF22".
 */
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Answer;
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models.AR
{
    [Serializable]
    public class ArOCF22 : ArBase
    {
        public FlagEnum OCF22_InsurerSignature_ApplicantSignatureWaivedForOCF18 { get; set; }

        public InsurerTotalsOCF22 InsurerTotalsOCF22 { get; set; } = new InsurerTotalsOCF22();
        public IList<AdjusterResponseOCF22LineItem> OCF22_LineItem { get; set; } = new List<AdjusterResponseOCF22LineItem>();
    }
}
