/*
 * Like FlagEmployment, but NotApplicable at 1 shifts the three later answers up by one.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum FlagEmploymentWithNA
    {
        Unknown,
        NotApplicable,
        NotEmployed,
        No,
        Yes
    }   
}
