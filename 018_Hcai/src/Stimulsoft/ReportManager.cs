using Stimulsoft.Report;

namespace Hcai.Stimulsoft
{
    /// <summary>
    /// Module-level front for the shared report library. It fixes this assembly's template folder
    /// and viewer icon, so callers pass only the report name and its data source.
    /// </summary>
    public static class ReportManager
    {
        /// <summary>
        /// Pack URI into this assembly's resources. Report names passed by callers are resolved
        /// relative to this folder.
        /// </summary>
        private const string ReportTemplatesAddress = "/Hcai;component/Resources/Templates/Reports/";
        /// <summary>
        /// Icon shown on the report viewer window. It is passed only to OpenReport, because the
        /// designer and the in-memory report calls take no icon.
        /// </summary>
        private const string ReportViewerIconPath = "/Hcai;component/Resources/Images/module-icon.png";

        #region Public

        /// <summary>
        /// Отображение окна конструктора
        /// </summary>
        /// <param name="reportName">Имя отчёта</param>
        /// <param name="sourceName">Имя источника</param>
        /// <param name="source">Источник</param>
        /// <param name="owner">Родительское окно</param>
        /// <param name="asDialog">Режим отображения</param>
        /// <systemOwner>None</systemOwner>
        static public void OpenDesigner(string reportName, string sourceName, dynamic source, object owner, bool asDialog)
        {
            // Arguments are forwarded in the library's order, with the template folder first.
            // sourceName is the name under which source is registered in the report.
            ReportLib.Stimulsoft.ReportManager.OpenDesigner(ReportTemplatesAddress, reportName, sourceName, source, owner, asDialog);
        }

        /// <summary>
        /// Создание отчета
        /// </summary>
        /// <param name="reportName">Имя отчёта</param>
        /// <param name="sourceName">Имя источника</param>
        /// <param name="source">Источник</param>
        /// <returns>Отчет</returns>
        /// <systemOwner>System</systemOwner>
        static public StiReport CreateReport(string reportName, string sourceName, dynamic source)
        {
            // Returns the report object without showing any window, so it can be exported or
            // printed in code.
            return ReportLib.Stimulsoft.ReportManager.CreateReport(ReportTemplatesAddress, reportName, sourceName, source);
        }

        /// <summary>
        /// Отображение отчёта
        /// </summary>
        /// <param name="reportName">Имя отчёта</param>
        /// <param name="sourceName">Имя источника</param>
        /// <param name="source">Источник</param>
        /// <param name="owner">Родительское окно</param>
        /// <param name="asDialog">Режим отображения</param>
        /// <systemOwner>None</systemOwner>
        static public void OpenReport(string reportName, string sourceName, dynamic source, object owner, bool asDialog)
        {
            // Same as OpenDesigner but opens the viewer, adding this module's icon.
            ReportLib.Stimulsoft.ReportManager.OpenReport(ReportTemplatesAddress, reportName, sourceName, source, ReportViewerIconPath, owner, asDialog);
        }

        /// <summary>
        /// получение отчета
        /// </summary>
        /// <param name="reportName">Имя отчёта</param>
        /// <param name="sourceName">Имя источника</param>
        /// <param name="source">Источник</param>
        /// <returns>Отчет</returns>
        /// <systemOwner>System</systemOwner>
        static public StiReport GetReport(string reportName, string sourceName, dynamic source)
        {
            // Also returns a report without UI, built from the same template folder and source
            // arguments as CreateReport.
            return ReportLib.Stimulsoft.ReportManager.GetReport(ReportTemplatesAddress, reportName, sourceName, source);
        }

        #endregion
    }
}
