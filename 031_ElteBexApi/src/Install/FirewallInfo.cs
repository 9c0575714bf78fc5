/*
 * Groups the firewall changes for setup: ports to delete, ports to open, programs to remove and
 * programs to allow. Each list starts empty and cannot be replaced.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElteBex.Api.Install
{
    public class FirewallInfo
    {
        // =====================================================================
        public List<PortInfo>         DeletePorts     { get; } = new List<PortInfo>();
        public List<PortInfo>         Ports           { get; } = new List<PortInfo>();
        public List<DeletedProgram>   DeletedPrograms { get; } = new List<DeletedProgram>();
        public List<AllowedProgram>   AllowedPrograms { get; } = new List<AllowedProgram>();
    }
}
