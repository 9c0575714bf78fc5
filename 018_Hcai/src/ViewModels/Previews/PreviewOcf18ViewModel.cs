/*
 * Shows a preview of one OCF18 line item. The constructor resolves the view template from its
 * resource dictionary and calls Refresh. The OnRefresh override fills the report model on a worker
 * task through HcaiDbWork.FillOcfReportModel. It then hands the model to the UI dispatcher, which
 * stores it in ReportModel and resolves the template again. GetReportModel returns whatever
 * ReportModel holds at that moment.
 */
namespace Hcai.ViewModels.Previews
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using Pelterel.HcaiPms.Client.Enums;
    using Client.Base.ViewModels;
    using DbWork;
    using Hcai.Models;
    using Hcai.Report.Model.Ocf18;
    using Hcai.ViewModels.AbstractLayer;
    using Resources;

    public class PreviewOcf18ViewModel : AbstractPreviewViewModel
    {
        public static readonly DependencyProperty ReportModelProperty = DependencyProperty.Register(nameof(ReportModel), typeof(ReportOcf18), typeof(PreviewOcf18ViewModel));

        public ReportOcf18 ReportModel
        {
            get => (ReportOcf18)GetValue(ReportModelProperty);
            set => SetValue(ReportModelProperty, value);
        }

        public PreviewOcf18ViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, HcaiTableLineItem item, HcaiQueue queue)
            : base(ownerWindow, tableOfContentViewModelViewManager, item, queue)
        {
            // The template is looked up here from this dictionary path and ViewTemplate, and again
            // after each load inside OnRefresh.
            TemplatesResourceDictionary = "Previews/Ocf18PreviewView.xaml";
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            Refresh();
        }

        protected override object GetReportModel() => ReportModel;

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception error = null;
            // The task is built cold and started explicitly. Exceptions thrown by the load are
            // caught into error, so they come back as the return value instead of faulting the
            // awaited task.
            var task = new Task(() =>
            {
                try
                {
                    ReportOcf18 filledModel;
                    using (var dbWork = new HcaiDbWork(DbContext))
                    {
                        // The as cast gives null when the filled model is not a ReportOcf18, and
                        // that null is then assigned to ReportModel.
                        filledModel = dbWork.FillOcfReportModel(Item) as ReportOcf18;
                    }
                    // Dependency properties have to be set on the dispatcher thread. BeginInvoke
                    // does not wait, so OnRefresh can return before ReportModel is set.
                    Dispatcher.BeginInvoke(new Action<ReportOcf18>(repModel =>
                    {
                        ReportModel = repModel;
                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                    }), filledModel);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            task.Start();
            await task;
            // Returns null when the load succeeded.
            return error ?? task.Exception;
        }
    }
}
