/*
 * Yes/no flag with No at 0. Checked and Y are aliases of Yes, value 1.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum FlagEnum
    {
        No,
        Yes,
        Checked = Yes,
        Y = Yes
    }   
}
