/*
 * Three-way answer with NotApplicable at 0, so an unset field reads as not applicable.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum FlagWithNotApplicable
    {
        NotApplicable,
        No,
        Yes
    }    
}
