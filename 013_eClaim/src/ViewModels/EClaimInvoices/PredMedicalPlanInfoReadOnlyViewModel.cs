/*
 * Sets up a read-only belonging view model for medical plan data. Its constructor points at the
 * read-only template in the PredMedicalPlanInfoView dictionary and resolves the model template
 * from those two values.
 */
using Client.Base.ViewModels;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using System.Windows;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class PredMedicalPlanInfoReadOnlyViewModel<T> : AbstractEclaimBelongingViewModel<T>
        where T : AbstractEclaimViewModel
    {
        public PredMedicalPlanInfoReadOnlyViewModel(Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager,
            object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/PredMedicalPlanInfoView.xaml";
            ViewTemplate = "PredMedicalPlanInfoReadOnlyViewTemplate";

            // Must follow the two assignments above, since the lookup takes both of them as its
            // arguments.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

        }



    }
}
