// Stand-in for ReportLib.Stimulsoft.ReportManager, the shared adapter between the modules and the
// Stimulsoft engine: it joins the template folder and name, registers the data source and opens the viewer.
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Stimulsoft.Report;
using Stimulsoft.Report.Viewer;

namespace ReportLib.Stimulsoft
{
    public static class ReportManager
    {
        public static StiReport CreateReport(string templatesAddress, string reportName, string sourceName, object source)
        {
            var report = new StiReport { ReportFile = templatesAddress + reportName };
            report.RegData(sourceName, source);
            return report;
        }

        public static StiReport GetReport(string templatesAddress, string reportName, string sourceName, object source)
        {
            return CreateReport(templatesAddress, reportName, sourceName, source);
        }

        public static void OpenReport(string templatesAddress, string reportName, string sourceName, object source,
            string iconPath, object owner, bool asDialog)
        {
            var viewer = new StiWpfViewerWindow(CreateReport(templatesAddress, reportName, sourceName, source));
            if (!string.IsNullOrEmpty(iconPath))
            {
                viewer.Icon = new BitmapImage(new Uri("pack://application:,,," + iconPath));
            }
            Show(viewer, owner, asDialog);
        }

        public static void OpenDesigner(string templatesAddress, string reportName, string sourceName, object source,
            object owner, bool asDialog)
        {
            Show(new StiWpfViewerWindow(CreateReport(templatesAddress, reportName, sourceName, source)), owner, asDialog);
        }

        private static void Show(Window viewer, object owner, bool asDialog)
        {
            if (owner is Window window)
            {
                viewer.Owner = window;
            }
            if (asDialog)
            {
                viewer.ShowDialog();
            }
            else
            {
                viewer.Show();
            }
        }
    }
}
