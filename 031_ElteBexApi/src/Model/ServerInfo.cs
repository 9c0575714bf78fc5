/*
 * Carries a single server name and has no behaviour of its own.
 */
namespace ElteBex.Api.Model
{
    public class ServerInfo
    {
        public string Name { get; set; }
    }
}
