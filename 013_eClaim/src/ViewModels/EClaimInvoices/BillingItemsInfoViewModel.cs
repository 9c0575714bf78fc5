using Client.Base.ViewModels;
using eClaim.ViewModels.AbstractLayer;
using eClaim.Resources;
using Client.Base.ViewModels.AbstractLayer;
using System.Windows;
using Client.Base.Models;
using CustomElements.Commands;
using eClaim.Dialogs;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Exposes the delete command through a read-only property backed by a field.
    /// </summary>
    public class BillingItemsInfoViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {
        private NamedModelCommand deleteChargeCommand;

        public NamedModelCommand DeleteChargeCommand
        {
            get { return deleteChargeCommand; }
        }

    }
}
