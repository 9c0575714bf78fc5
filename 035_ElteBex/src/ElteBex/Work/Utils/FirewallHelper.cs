/*
 * Reads and changes the current Windows Firewall profile through the COM firewall manager. It
 * manages two lists: globally opened ports and authorized programs. Each public method gets the
 * manager through GetInterface, either directly or through a read method, and GetInterface creates
 * it once and caches it. Read methods return null on failure and write methods return false, with
 * the message in error. The add methods skip entries that already exist and return false when
 * nothing was added; the remove methods return false when nothing matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteBex.Api.Install;
using ElteBex.Api.Utils;
using WFW = NetFwTypeLib;

namespace ElteBex.Work.Utils
{
     public static class FirewallHelper
    {
        #region private vars and utils

        /// <summary>
        /// Cached firewall manager shared by every method; null until it is first created
        /// successfully, then kept for the life of the process.
        /// </summary>
        static WFW.INetFwMgr _icfMgr;
        static bool GetInterface(out string error)
        {
            error = string.Empty;
            // Returns true at once when the manager exists; a failed creation is not cached, so
            // the next call tries again.
            if (_icfMgr != null) return _icfMgr != null;
            try
            {
                // If the ProgID is not registered the type lookup gives null and CreateInstance
                // throws, which lands in the catch with the message in error.
                _icfMgr = (WFW.INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr"));
            }
            catch (Exception e)
            {
                error = UpdateUtils.InnerMessage(e);
                return false;
            }
            return _icfMgr != null;
        }
        #endregion

        #region ports
        public static WFW.INetFwOpenPort[] ReadPorts(out string error)
        {
            if (!GetInterface(out error)) return null;
            var list = new List<WFW.INetFwOpenPort>();
            try
            {
                var currents = _icfMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts;
                // The COM collection is enumerated entry by entry and null entries are skipped; no
                // open ports gives an empty array, while an error gives null.
                foreach (WFW.INetFwOpenPort currentPort in currents)
                {
                    if (currentPort != null) list.Add(currentPort);
                }
                return list.ToArray();
            }
            catch (System.Exception e)
            {
                error = UpdateUtils.InnerMessage(e);
                return null;
            }
        }

        public static bool AddPort(int port, string name, NetProtocolEnum[] protocols, out string error)
        {
            // The current ports are read first so that existing port/protocol pairs are not added
            // twice.
            var currPorts = ReadPorts(out error);
            if (currPorts == null) return false;
            try
            {
                var type = Type.GetTypeFromProgID("HNetCfg.FWOpenPort");
                var currents = _icfMgr.LocalPolicy.CurrentProfile;

                // Each value is cast straight to the firewall protocol enum, so NetProtocolEnum
                // values must equal the firewall's protocol numbers.
                var netProtocols = protocols.Select(p => (WFW.NET_FW_IP_PROTOCOL_)p);
                // True when at least one protocol was added. Port 80 with TCP and UDP, where TCP
                // is already open, adds only UDP and returns true. If both are open, or protocols
                // is empty, it returns false with an empty error.
                bool res = false;
                foreach (var netProtocol in netProtocols)
                {
                    var exists = currPorts.Any(p => p.Port == port && p.Protocol == netProtocol);
                    if (!exists)
                    {
                        var newPort = (WFW.INetFwOpenPort)Activator.CreateInstance(type);
                        // New entries are enabled, open to every scope, and carry the given name.
                        newPort.Scope = WFW.NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                        newPort.Enabled = true;
                        newPort.Protocol = netProtocol;
                        newPort.Port = port;
                        newPort.Name = name;
                        currents.GloballyOpenPorts.Add(newPort);
                        res = true;
                    }
                }
                return res;
            }
            catch (System.Exception e)
            {
                error = UpdateUtils.InnerMessage(e);
                return false;
            }
        }

        public static bool RemovePort(int port, out string error)
        {
            var currPorts = ReadPorts(out error);
            if (currPorts == null) return false;
            try
            {
                // The port is matched regardless of protocol, so every protocol entry for that
                // port number is removed.
                var foundPorts = currPorts.Where(p => p.Port == port);
                if (!foundPorts.Any()) return false;
                var currents = _icfMgr.LocalPolicy.CurrentProfile;
                foreach (var foundPort in foundPorts)
                {
                    // The firewall removes open ports by port number and protocol together.
                    currents.GloballyOpenPorts.Remove(foundPort.Port, foundPort.Protocol);
                }
                return true;
            }
            catch (System.Exception e)
            {
                error = UpdateUtils.InnerMessage(e);
                return false;
            }
        }

        #endregion

        #region programs

        /// <summary>
        /// Returns the image file path of each authorized program; an empty array means none, null
        /// means the read failed.
        /// </summary>
        public static string[] GetAllowedPrograms(out string error)
        {
            if (!GetInterface(out error)) return null;

            var list = new List<string>();
            try
            {
                var currents = _icfMgr.LocalPolicy.CurrentProfile.AuthorizedApplications;
                foreach (WFW.INetFwAuthorizedApplication item in currents)
                {
                    if (item != null)
                        list.Add(item.ProcessImageFileName);
                }
                return list.ToArray();
            }
            catch (System.Exception e)
            {
                error = UpdateUtils.InnerMessage(e);
                return null;
            }
        }

        public static bool AddAllowProgram(string name, string fileName, out string error)
        {
            var list = GetAllowedPrograms(out error);
            if (list == null) return false;
            try
            {

                // Paths are compared in full and case-insensitively; a program already listed
                // returns false with an empty error.
                var existed = list.Any(p => string.Equals(fileName, p, StringComparison.OrdinalIgnoreCase));
                if (existed) return false;

                var type = Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication");
                var currents = _icfMgr.LocalPolicy.CurrentProfile;

                // The new entry is enabled, open to every scope, and identified by its image path.
                var prog = (WFW.INetFwAuthorizedApplication)Activator.CreateInstance(type);
                prog.Scope = WFW.NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                prog.Enabled = true;
                prog.Name = name;
                prog.ProcessImageFileName = fileName;
                currents.AuthorizedApplications.Add(prog);
                return true;
            }
            catch (System.Exception e)
            {
                error = UpdateUtils.InnerMessage(e);
                return false;
            }
        }

        public static bool RemoveAllowProgram(string fileName, out string error)
        {
            var list = GetAllowedPrograms(out error);
            if (list == null) return false;
            try
            {

                var found = list.Any(p => string.Equals(fileName, p, StringComparison.OrdinalIgnoreCase));
                if (!found) return false;

                // The COM collection removes by image file name, using fileName as the caller
                // passed it.
                _icfMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Remove(fileName);
                return true;
            }
            catch (System.Exception e)
            {
                error = UpdateUtils.InnerMessage(e);
                return false;
            }
        }
        #endregion


    }
}
