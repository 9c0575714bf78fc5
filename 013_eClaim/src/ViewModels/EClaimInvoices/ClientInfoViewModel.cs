using eClaim.ViewModels.AbstractLayer;
using System.Windows;
using eClaim.Resources;
using System.Windows.Controls;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Client panel of an invoice screen; it only selects its view template.
    /// </summary>
    public class ClientInfoViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {

        public ClientInfoViewModel(System.Windows.Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/ClientInfoView.xaml";
            ViewTemplate = "ClientInfoViewTemplate";
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

    }
}
