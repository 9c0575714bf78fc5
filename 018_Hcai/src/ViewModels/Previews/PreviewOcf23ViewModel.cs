/*
 * Shows a preview of an OCF 23 report. The constructor loads the preview template and starts a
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
using Hcai.Report.Model.Ocf23;
using Hcai.Resources;
using Hcai.ViewModels.AbstractLayer;

namespace Hcai.ViewModels.Previews
{
	/// <summary>
	/// OCF 23 Preview view model  .
	/// </summary>
	public class PreviewOcf23ViewModel : AbstractPreviewViewModel
	{
		#region Construction

		/// <summary>
		/// PreviewOcf23ViewModel view model constructor.
		/// </summary>
		/// <param name="ownerWindow">Owner window.</param>
		public PreviewOcf23ViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager,
			HcaiTableLineItem item, HcaiQueue queue) : base(ownerWindow, tableOfContentViewModelViewManager, item, queue)
		{
			// The path is kept because each refresh reloads the template from it after setting the
			// model.
			TemplatesResourceDictionary = "Previews/Ocf23PreviewView.xaml";
			ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
			Refresh(null);
		}

		#endregion //Construction

		#region Properties
		/// <summary>
		/// Report model shown in the preview.
		/// </summary>
		public ReportOcf23 ReportModel
		{
			get => (ReportOcf23)GetValue(ReportModelProperty);
			set => SetValue(ReportModelProperty, value);
		}

		/// <summary>
		/// Identifies the ReportModel dependency property.
		/// </summary>
		public static readonly DependencyProperty ReportModelProperty =
			DependencyProperty.Register(nameof(ReportModel), typeof(ReportOcf23), typeof(PreviewOcf23ViewModel));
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
					ReportOcf23 repModel;
					using (var dbWork = new HcaiDbWork(DbContext))
					{
						// The database work is disposed before the UI update is queued. The `as`
						// cast gives null for a model of another type.
						repModel = dbWork.FillOcfReportModel(Item) as ReportOcf23;
					}

					// Dependency properties belong to the UI thread, so the update is posted there
					// and may finish after OnRefresh has already returned.
					Dispatcher.BeginInvoke(new Action<ReportOcf23>(repMdel =>
					{
						ReportModel = repMdel;
						ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
					}), repModel);
				}
				catch (Exception ex) { error = ex; }
			});

			task.Start();
			await task;


			// The catch takes every exception, so the result is null after a successful fill and
			// the caught exception otherwise.
			return error ?? task.Exception;
		}
		#endregion //Overrides of AbstractViewModel

	}
}
