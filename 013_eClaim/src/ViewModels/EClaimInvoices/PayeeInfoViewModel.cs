/*
 * View model for payee information in editable form. It uses the same PayeeInfoView.xaml
 * dictionary as the read-only variant but selects the editable template.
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
    public class PayeeInfoViewModel<T> :  AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {


        public PayeeInfoViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager,
           object instance)
         : base(ownerWindow, tableOfContentViewModelViewManager, instance) 
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/PayeeInfoView.xaml";
            ViewTemplate = "PayeeInfoViewTemplate";
             
            // The lookup reads the two values assigned just above, so it has to come after them.
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
         


    }
  
}
