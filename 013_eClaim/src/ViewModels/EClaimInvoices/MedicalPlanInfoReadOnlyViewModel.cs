/*
 * View model for medical plan information in read-only form. It names the MedicalPlanInfoView.xaml
 * resource dictionary and its read-only template, then loads the view template from them.
 */
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using eClaim.Models;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using System.Windows;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class MedicalPlanInfoReadOnlyViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {


        public MedicalPlanInfoReadOnlyViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager,
           object instance)
            : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/MedicalPlanInfoView.xaml";
            ViewTemplate = "MedicalPlanInfoReadOnlyViewTemplate";

            // This line runs after both names are set, because the lookup takes them as its
            // arguments.
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

    }

}
