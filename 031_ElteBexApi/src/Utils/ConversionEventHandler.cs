using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ElteBex.Api.Utils
{
    /// <summary>
    /// Notify sink for the type library exporter (RegAsmHelper): reports the exporter's events
    /// and exports a referenced assembly's type library next to it when one is needed.
    /// </summary>
    public class ConversionEventHandler : ITypeLibExporterNotifySink
    {
        private readonly bool _verbose;

        public ConversionEventHandler(bool verbose)
        {
            _verbose = verbose;
        }

        public void ReportEvent(ExporterEventKind eventKind, int eventCode, string eventMsg)
        {
            if (_verbose || eventKind == ExporterEventKind.ERROR_REFTOINVALIDASSEMBLY)
            {
                Console.WriteLine(eventMsg);
            }
        }

        public object ResolveRef(Assembly asm)
        {
            var typeLibFilePath = Path.ChangeExtension(asm.Location, ".tlb");
            var flags = RegAsmHelper.Is32Bits() ? TypeLibExporterFlags.ExportAs32Bit : TypeLibExporterFlags.ExportAs64Bit;
            var ctl = (RegAsmHelper.ICreateTypeLib)new TypeLibConverter().ConvertAssemblyToTypeLib(asm, typeLibFilePath, flags, this);
            ctl.SaveAllChanges();
            return ctl;
        }
    }
}
