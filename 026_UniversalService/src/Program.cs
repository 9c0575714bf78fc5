/*
 * Entry point that runs Service either under the service control manager or, when started
 * interactively, as a console program. In interactive mode the protected OnStart and OnStop are
 * called through reflection on ServiceBase. This lets the same startup and shutdown code run
 * without installing the service, stopping on a key press.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace UniversalService
{
    static class Program
    {
        [DllImport("kernel32.dll")]
        static extern bool AllocConsole();

        static void Main(string[] args)
        {
            var servicesToRun = new ServiceBase[]
            {
                new Service()
            };
            if (Environment.UserInteractive)
            {
                // Gives the process a console window, so Console output and ReadKey work when it
                // is launched interactively.
                AllocConsole();
                var t = typeof(ServiceBase);
                var method = t.GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (var service in servicesToRun)
                {
                    // Service.OnStart only queues its work and returns, so the key wait below is
                    // what keeps the process alive while the hosts and processes run on pool
                    // threads.
                    method.Invoke(service, new object[] { args });
                }
                Console.WriteLine("Press any key to exit");
                Console.ReadKey();
                var onStopMethod = t.GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (var service in servicesToRun)
                {
                    onStopMethod.Invoke(service, null);
                }
            }
            else
            {
                ServiceBase.Run(servicesToRun);
            }
        }
    }
}
