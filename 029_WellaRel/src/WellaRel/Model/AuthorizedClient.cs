/*
 * Pairs a workstation name with a Windows user name.
 */
namespace WellaRel.Model
{
    internal class AuthorizedClient
    {
        internal string WorkstationName { get; set; }

        internal string WinUser { get; set; }
    }
}
