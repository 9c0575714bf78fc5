/*
 * Read-only billing items panel for an eClaim owner; it is built only by loading the read-only
 * template from the billing items dictionary and exposes no commands of its own.
 */
using eClaim.ViewModels.AbstractLayer;
using System.Windows;
using eClaim.Resources;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class BillingItemsInfoReadOnlyViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {
        public BillingItemsInfoReadOnlyViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/BillingItemsInfoView.xaml";
            ViewTemplate = "BillingItemsInfoReadOnlyViewTemplate";
            // The lookup depends on both values assigned above, so this assignment has to stay
            // after them.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
    }
}
