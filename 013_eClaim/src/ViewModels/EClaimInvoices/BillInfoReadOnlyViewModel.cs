/*
 * Read-only bill information panel for an eClaim owner view model; its constructor only selects
 * the read-only template from the bill info dictionary and resolves it.
 */
using Client.Base.ViewModels;
using eClaim.ViewModels.AbstractLayer;
using eClaim.Resources;
using Client.Base.ViewModels.AbstractLayer;
using System.Windows;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class BillInfoReadOnlyViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {
        public BillInfoReadOnlyViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance,  double nInvoice =0)
            : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {;
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/BillInfoView.xaml";
            ViewTemplate = "BillInfoReadOnlyViewTemplate";
            // Resolved last because the lookup needs both the dictionary path and the template key
            // set above.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
    }
}
