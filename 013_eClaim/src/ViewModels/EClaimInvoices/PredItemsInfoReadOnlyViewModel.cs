/*
 * Sets up a read-only belonging view model for item data. Its constructor selects the read-only
 * template from the PredItemsInfoView dictionary and resolves the model template from that
 * dictionary and template name.
 */
using Client.Base.ViewModels;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using System.Windows;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class PredItemsInfoReadOnlyViewModel<T> : AbstractEclaimBelongingViewModel<T>
        where T : AbstractEclaimViewModel
    {
        public PredItemsInfoReadOnlyViewModel(Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager,
            object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/PredItemsInfoView.xaml";
            ViewTemplate = "PredItemsInfoReadOnlyViewTemplate";

            // Keep this after the two assignments above, because the lookup is built from both of
            // those values.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

        }

    }
}
