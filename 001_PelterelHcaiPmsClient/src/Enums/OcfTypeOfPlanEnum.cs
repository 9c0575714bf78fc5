using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum OcfTypeOfPlanEnum
    {
        OCF18OR22,
        OCF23,
        OCF23WAD,
        OCF23MIG
    }
}
