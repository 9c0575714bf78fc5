/*
 * Defines service start types and error-control levels, numbered like the Windows service
 * start-type and error-control codes, so they can be passed as those integers.
 */
namespace ElteBex.Api.Utils
{
    public enum ServiceBootFlag
    {
        Start = 0x00000000,
        SystemStart = 0x00000001,
        AutoStart = 0x00000002,
        DemandStart = 0x00000003,
        Disabled = 0x00000004
    }

    public enum ServiceError
    {
        Ignore = 0x00000000,
        Normal = 0x00000001,
        Severe = 0x00000002,
        Critical = 0x00000003
    }
}
