using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum PAFTypeEnum
    { 
        MIG,
        WAD1OR2,
        NotAssigned,
        Post,
        AutoInsuranceAct,
        MOH,
        // The stored yes answer of a health-plan question is 1.
        Yes = 1,
    }
}
