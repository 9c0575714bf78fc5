// Replacement for the template-library SOAP server (TxTemplateLib.asmx) that 021 TxTemplateLibrary calls:
// started by hand, it serves the operations of the client's proxy on the loopback prefix of its setting.
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace TxTemplateLib
{
    public static class Program
    {
        public static void Main()
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataFolder"]);
            var server = new LibraryServer(ConfigurationManager.AppSettings["Prefix"], folder);
            server.Start();
            Console.WriteLine($"TxTemplateLib listening on {server.Prefix}, data in {folder}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
