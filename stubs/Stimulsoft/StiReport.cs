// Stand-in for Stimulsoft.Report (Stimulsoft Reports.Wpf): a report holds its template address and the
// data registered for it; rendering, printing and export belong to the engine, which is not rebuilt.
using System;
using System.Collections.Generic;

namespace Stimulsoft.Report
{
    public enum StiExportFormat
    {
        None,
        Pdf
    }

    public class StiReport
    {
        public string ReportFile { get; set; }

        public Dictionary<string, object> DataSources { get; } = new Dictionary<string, object>();

        public void RegData(string name, object data)
        {
            DataSources[name] = data;
        }

        public void Print()
        {
            throw NotRendered();
        }

        public void PrintWithWpf()
        {
            throw NotRendered();
        }

        public void ExportDocument(StiExportFormat format, string fileName)
        {
            throw NotRendered();
        }

        private Exception NotRendered()
        {
            return new NotSupportedException($"Report engine stand-in: '{ReportFile}' can't be rendered here.");
        }
    }
}

