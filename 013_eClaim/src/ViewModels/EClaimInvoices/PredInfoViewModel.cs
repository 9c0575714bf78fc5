/*
 * Editable counterpart of the read-only PredInfo view model. It uses the same resource dictionary
 * but names a different view template, and resolves the model template once during construction.
 */
using Client.Base.ViewModels;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using System.Windows;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class PredInfoViewModel<T> : AbstractEclaimBelongingViewModel<T>
        where T : AbstractEclaimViewModel
    {
        public PredInfoViewModel(Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager,
            object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/PredInfoView.xaml";
            ViewTemplate = "PredInfoViewTemplate";

            // Reads TemplatesResourceDictionary and ViewTemplate, so both must be assigned before
            // this call.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

        }


    }
}
