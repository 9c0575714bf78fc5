/*
 * Finds SQL Server instances registered in the local machine's registry, and checks or restarts
 * their Windows services. GetServerInstances reads each instance's version and protocol list, then
 * keeps only the instances whose service is running. IsStartedSqlServer resolves the service name
 * both for that filter and for RestartSqlServer. Registry errors are stored in LastException and
 * give a null result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;

namespace SqlExtensions.MS
{
    public class LocalMachine : NotifiedEntity
    {
	    public const string MssqlRegistrySubkey = @"SOFTWARE\Microsoft\Microsoft SQL Server";

	    public ServerInstancePresent[] GetServerInstances(bool now)
	    {
		    var res = new List<ServerInstancePresent>();
		    LastException = null;
		    try
		    {
			    using (var rkMain = Registry.LocalMachine.OpenSubKey(MssqlRegistrySubkey))
			    {
				    if (rkMain == null)
					    return null;
				    foreach (var subkeyName in rkMain.GetSubKeyNames())
				    {
					    var rk = Registry.LocalMachine.OpenSubKey(Path.Combine(MssqlRegistrySubkey, subkeyName));
					    // Only subkeys that have at most two children of their own are treated as
					    // instance candidates.
					    if (rk == null || rk.GetSubKeyNames().Length > 2)
						    continue;
					    var curVer = Registry.GetValue(Path.Combine(Registry.LocalMachine.Name, MssqlRegistrySubkey, subkeyName, @"MSSQLServer\CurrentVersion"), @"CurrentVersion", null);
					    if (curVer == null)
						    continue;
					    var protocolList = Registry.GetValue(Path.Combine(Registry.LocalMachine.Name, MssqlRegistrySubkey, subkeyName, @"MSSQLServer\\SuperSocketNetLib"), @"ProtocolList", null);
					    if (protocolList == null)
						    continue;
					    var srv = new ServerInstancePresent{
						                                       InstanceName = subkeyName, CurrentVersion = curVer as string, ProtocolList = protocolList as string[]
						                                   };
					    res.Add(srv);
				    }
			    }
		    }
		    catch (Exception ex)
		    {
			    LastException = ex;
			    return null;
		    }
		    // An empty list comes back at once as an empty array, without polling any services.
		    if (!res.Any())
			    return res.ToArray();
		    // Polls once a second, up to 60 times. With now true, the first result is returned
		    // even if it is empty. Otherwise it waits for at least one running instance and gives
		    // null after about a minute.
		    for (var i = 0; i < 60; i++)
		    {
			    var r = res.Where(srv => IsStartedSqlServer(srv.InstanceName, out var _)).ToArray();
			    if (now || r.Any())
				    return r;
			    Thread.Sleep(1000);
		    }
		    return null;
	    }

	    /// <summary>
	    /// Stops the service and waits for Stopped, then starts it and waits for Running. Returns
	    /// false if the service was not running or if any step throws.
	    /// </summary>
	    protected static bool RestartSqlServer(string sqlInstanceName)
	    {
		    if (!IsStartedSqlServer(sqlInstanceName, out var srvName))
		    {
			    return false;
		    }
		    try
		    {
			    var srvContr = new ServiceController(srvName);
			    srvContr.Stop();
			    srvContr.WaitForStatus(ServiceControllerStatus.Stopped);
			    srvContr.Start();
			    srvContr.WaitForStatus(ServiceControllerStatus.Running);
			    return true;
		    }
		    catch (Exception)
		    {
			    return false;
		    }
	    }

	    /// <summary>
	    /// Tries the service name MSSQL$ plus the instance name first, and falls back to SQL Server
	    /// (instance) if that throws. When both throw, name is null and the result is true.
	    /// </summary>
	    private static bool IsStartedSqlServer(string sqlInstanceName, out string name)
	    {
		    try
		    {
			    name = $"MSSQL${sqlInstanceName}";
			    var sc = new ServiceController(name);
			    return sc.Status == ServiceControllerStatus.Running;
		    }
		    catch (Exception)
		    {
			    try
			    {
				    name = $"SQL Server ({sqlInstanceName})";
				    var sc = new ServiceController(name);
				    return sc.Status == ServiceControllerStatus.Running;
			    }
			    catch (Exception)
			    {
				    name = null;
				    return true;
			    }
		    }
	    }
    }
}
