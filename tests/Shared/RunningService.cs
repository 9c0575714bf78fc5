// Test helper, linked into the test projects whose jobs go through the service: the service (026) started as its
// Program does, with its shipped App.config (linked in as UniversalService.shipped.config) and the settings a test
// sets on top, written beside UniversalService.exe. The service reads its config once: one instance per test assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Linq;
using BaseCommunications.TCP.AbstractLayer;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;

namespace Tests.Shared
{
    public sealed class RunningService : IDisposable
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly UniversalService.Service _service;

        public RunningService(params (string Key, string Value)[] appSettings)
        {
            var dir = Path.GetDirectoryName(typeof(UniversalService.Service).Assembly.Location);
            var config = XDocument.Load(Path.Combine(dir, "UniversalService.shipped.config"));
            var settings = config.Root.Element("appSettings");
            foreach (var (key, value) in appSettings)
            {
                settings.Elements("add").Where(e => (string)e.Attribute("key") == key).Remove();
                settings.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", value)));
            }
            config.Save(Path.Combine(dir, "UniversalService.exe.config"));
            Directory.SetCurrentDirectory(dir);
            _service = new UniversalService.Service();
            typeof(ServiceBase).GetMethod("OnStart", Flags).Invoke(_service, new object[] { new string[0] });
        }

        /// <summary>Waits until GetServiceInfo reports the named processes Running (the hosts start after OnStart).</summary>
        public void WaitForRunning(params string[] processes)
        {
            var client = new UniversalCommunications.UniversalTransport.Client("127.0.0.1", AbstractProcessCommunicator.UniversalTransportHostPort);
            var deadline = DateTime.Now.AddSeconds(30);
            while (true)
            {
                try
                {
                    if (client.IsOpen || client.OpenChannel(60000, 5000) == null)
                    {
                        var info = (ServiceInfo)AbstractCommunicator.ObjectFromByteArray(client.SendData("GetServiceInfo", AbstractCommunicator.ObjectToByteArray(null)));
                        var running = new HashSet<string>(info.Processes.Where(p => p.State == ProcessInfo.States.Running).Select(p => p.Name));
                        if (processes.All(running.Contains))
                            return;
                    }
                }
                catch (Exception) when (DateTime.Now < deadline)
                {
                }
                if (DateTime.Now > deadline)
                    throw new System.TimeoutException("not running: " + string.Join(", ", processes));
                Thread.Sleep(200);
            }
        }

        public void Dispose() => typeof(ServiceBase).GetMethod("OnStop", Flags).Invoke(_service, null);
    }
}
