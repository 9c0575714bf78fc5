/*
 * Three-way answer with Unknown at 0, so an unset field reads as unknown.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum FlagWithUnknown
    {
        Unknown,
        No,
        Yes
    }   
}
