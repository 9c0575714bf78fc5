/*
 * Lists network protocols, with TCP and UDP numbered as their IP protocol numbers 6 and 17.
 */
namespace ElteBex.Api.Install
{
    public enum NetProtocolEnum
    {
        TCP = 6,
        UDP = 17,
        ALL = 256
    }
}
