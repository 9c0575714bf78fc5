/*
 * Holds one fee code's dates and five fees, and derives three fee columns from them.
 */
using System;

namespace ElteBex.DbUpdater.Ohip
{
    public class OhipCodeModel
    {
        public string Code { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime? TerminationDate { get; set; }
        public double ProviderFee { get; set; }
        public double AssistantFee { get; set; }
        public double SpecialistFee { get; set; }
        public double AnaesthetistFee { get; set; }
        public double NonAnaesthetistFee { get; set; }
        public double FeeA => ProviderFee;
        /// <summary>
        /// FeeB takes the first positive of AssistantFee and SpecialistFee, else 0; FeeC takes
        /// AnaesthetistFee if positive, else NonAnaesthetistFee as is, so 0 and 12.5 give 12.5.
        /// </summary>
        public double FeeB => AssistantFee > 0 ? AssistantFee : SpecialistFee > 0 ? SpecialistFee : 0;
        public double FeeC => AnaesthetistFee > 0 ? AnaesthetistFee : NonAnaesthetistFee;
    }
}
