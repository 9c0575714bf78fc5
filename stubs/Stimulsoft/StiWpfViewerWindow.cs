// Stand-in for Stimulsoft.Report.Viewer.StiWpfViewerWindow (Stimulsoft Reports.Wpf): a plain window
// naming the report and its data; the report page itself is not rendered.
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Stimulsoft.Report.Viewer
{
    public class StiWpfViewerWindow : Window
    {
        public StiWpfViewerWindow(StiReport report)
        {
            Report = report;
            Title = report.ReportFile;
            Width = 640;
            Height = 480;
            Content = new TextBlock
            {
                Margin = new Thickness(12),
                Text = $"{report.ReportFile}\n{string.Join(", ", report.DataSources.Keys)}"
            };
        }

        public StiReport Report { get; }
    }
}
