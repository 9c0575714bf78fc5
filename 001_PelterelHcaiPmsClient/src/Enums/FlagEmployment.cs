/*
 * Four-state employment answer with Unknown at 0, the value of an unset field.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum FlagEmployment
    {
        Unknown,
        NotEmployed,
        No,
        Yes
    }  
}
