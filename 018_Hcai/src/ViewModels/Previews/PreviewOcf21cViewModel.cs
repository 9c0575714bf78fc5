/*
 * Shows a preview of an OCF 21C report. The constructor loads the preview template and starts a
 * refresh. OnRefresh fills the report model from the database on a worker task and then posts it
 * to the UI thread, where ReportModel and the template are set. GetReportModel returns that model
 * to the base class.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.ViewModels;
using Hcai.Models;
using Pelterel.HcaiPms.Client.Enums;
using Hcai.DbWork;
using Hcai.Report.Model.Ocf21c;
using Hcai.Resources;
using Hcai.ViewModels.AbstractLayer;

namespace Hcai.ViewModels.Previews
{
	/// <summary>
	/// OCF 21C Preview view model  .
	/// </summary>
	public class PreviewOcf21cViewModel : AbstractPreviewViewModel
	{
		#region Construction

		/// <summary>
		/// PreviewOcf21cViewModel view model constructor.
		/// </summary>
		/// <param name="ownerWindow">Owner window.</param>
		public PreviewOcf21cViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager,
			HcaiTableLineItem item, HcaiQueue queue) : base(ownerWindow, tableOfContentViewModelViewManager, item, queue)
		{
			// OnRefresh reloads the template from this path each time it sets a newly filled
			// model.
			TemplatesResourceDictionary = "Previews/Ocf21cPreviewView.xaml";
			ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
			Refresh(null);
		}

		#endregion //Construction

		#region Properties
		/// <summary>
		/// Report model shown in the preview.
		/// </summary>
		public ReportOcf21c ReportModel
		{
			get => (ReportOcf21c)GetValue(ReportModelProperty);
			set => SetValue(ReportModelProperty, value);
		}

		/// <summary>
		/// Identifies the ReportModel dependency property.
		/// </summary>
		public static readonly DependencyProperty ReportModelProperty =
			DependencyProperty.Register(nameof(ReportModel), typeof(ReportOcf21c), typeof(PreviewOcf21cViewModel));
		#endregion //Properties

		#region Overrides of AbstractViewModel

		protected override object GetReportModel()
		{
			return ReportModel;
		}

		protected override async Task<Exception> OnRefresh(object search)
		{
			Exception error = null;
			var task = new Task(() =>
			{
				try
				{
					ReportOcf21c repModel;
					using (var dbWork = new HcaiDbWork(DbContext))
					{
						// The `as` cast gives null if the filled model is not a ReportOcf21c, and
						// that null becomes ReportModel.
						repModel = dbWork.FillOcfReportModel(Item) as ReportOcf21c;
					}

					// The model is set through the dispatcher because a dependency object may be
					// changed only on its own thread; BeginInvoke only queues the update and does
					// not wait for it.
					Dispatcher.BeginInvoke(new Action<ReportOcf21c>(repMdel =>
					{
						ReportModel = repMdel;
						ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
					}), repModel);
				}
				catch (Exception ex) { error = ex; }
			});

			task.Start();
			await task;


			// Every exception is caught into error, so null here means the fill succeeded.
			return error ?? task.Exception;
		}
		#endregion //Overrides of AbstractViewModel

	}
}
