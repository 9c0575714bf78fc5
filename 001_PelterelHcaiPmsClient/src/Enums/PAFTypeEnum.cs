using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum PAFTypeEnum
    { 
        MIG,
        WAD1OR2,
    }
}
