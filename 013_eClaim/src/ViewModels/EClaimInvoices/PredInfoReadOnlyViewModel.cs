/*
 * Sets up a read-only belonging view model for an eClaim owner of type T. Its constructor picks
 * the read-only template in the PredInfoView resource dictionary and resolves the model template
 * from that pair.
 */
using Client.Base.ViewModels;
using eClaim.ViewModels.AbstractLayer;
using eClaim.Resources;
using System.Windows;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class PredInfoReadOnlyViewModel<T> : AbstractEclaimBelongingViewModel<T>
        where T : AbstractEclaimViewModel
    {
        public PredInfoReadOnlyViewModel(Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager,
            object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/PredInfoView.xaml";
            ViewTemplate = "PredInfoReadOnlyViewTemplate";

            // Order matters: this lookup reads the two properties assigned just above, so it must
            // come after them.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

        }


    }
}
