using eClaim.Models;
using eClaim.Resources;
using eClaim.ViewModels.EClaimInvoices;
using ReportLib.Stimulsoft;
using Stimulsoft.Report;
using Stimulsoft.Report.Viewer;

namespace eClaim.Stimulsoft
{
    /// <summary>
    /// Represents report manager
    /// </summary>
    public static class ReportManager
    {
        #region Constants

        /// <summary>
        /// Pack URI prefix for report templates in this assembly; the shared report library
        /// resolves each reportName against it.
        /// </summary>
        private const string ReportTemplatesAddress = "/eClaim;component/Resources/Templates/Reports/";
        /// <summary>
        /// Window icon shown on report viewers opened through OpenReport.
        /// </summary>
        private const string ReportViewerIconPath = "/eClaim;component/Resources/Images/eClaims-module-icon.png";

        #endregion

        /// <summary>
        /// Creates report by report name and data source
        /// </summary>
        /// <param name="reportName">report name</param>
        /// <param name="sourceName">data source name</param>
        /// <param name="source">data source</param>
        /// <returns>report</returns>
        public static StiReport CreateReport(string reportName, string sourceName, object source)
        {
            return ReportLib.Stimulsoft.ReportManager.CreateReport(ReportTemplatesAddress, reportName, sourceName, source);
        }

        /// <summary>
        /// Creates report by report name and data sources
        /// </summary>
        /// <param name="reportName">report name</param>
        /// <param name="sourceName">data source name</param>
        /// <param name="source">data source</param>
        /// <param name="owner">owner</param>
        /// <param name="asDialog">as dialog</param>
        public static void OpenReport(string reportName, string sourceName, object source, object owner, bool asDialog = true)
        {
            // When asDialog is true (the default), the viewer is opened as a dialog for the given
            // owner.
            ReportLib.Stimulsoft.ReportManager.OpenReport(ReportTemplatesAddress, reportName, sourceName, source, ReportViewerIconPath, owner, asDialog);
        }

        /// <summary>
        /// Gets report by report name and data sources
        /// </summary>
        /// <param name="reportName">report name</param>
        /// <param name="sourceName">data source name</param>
        /// <param name="source">data source</param>
        public static StiReport GetReport(string reportName, string sourceName, object source)
        {
            return ReportLib.Stimulsoft.ReportManager.GetReport(ReportTemplatesAddress, reportName, sourceName, source);
        }
    }
}
