/*
 * Gender code with M at 0 and F at 1. Male is an alias of M.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum GenderEnum
    {
        M,
        F,
        Male = M
    }
}
