/*
 * Document kinds, numbered implicitly from 0.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum DocumentType
    {
        OCF18,
        OCF22,
        OCF23,
        OCF21B,
        OCF21C,
        OCF9,
        Provider,
        AACN,
        Form1,
        /// <summary>
        /// The alias shares Form1's value 8, so Bill continues at 9. For that value, ToString may
        /// return either name.
        /// </summary>
        AccidentBenefitsApplicationForm1 = Form1,
        Bill,
        OCF5,
        OCF6,
        HCAIElectronicInvoice,
        HSPIInvoice,
    }    
}
