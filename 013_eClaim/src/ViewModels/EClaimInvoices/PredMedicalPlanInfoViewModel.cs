/*
 * Editable counterpart of the read-only medical plan view model. It shares the
 * PredMedicalPlanInfoView dictionary but selects the non-read-only template, then resolves the
 * model template once in the constructor.
 */
using Client.Base.ViewModels;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using System.Windows;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class PredMedicalPlanInfoViewModel<T> : AbstractEclaimBelongingViewModel<T>
        where T : AbstractEclaimViewModel
    {
        public PredMedicalPlanInfoViewModel(Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager,
            object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/PredMedicalPlanInfoView.xaml";
            ViewTemplate = "PredMedicalPlanInfoViewTemplate";

            // Depends on the dictionary path and template name set just above, so those two lines
            // must run first.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

        }


    }
}
