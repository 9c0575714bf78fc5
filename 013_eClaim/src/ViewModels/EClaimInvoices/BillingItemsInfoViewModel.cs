/*
 * Editable billing items panel for an eClaim owner that reuses the owner's delete charge command
 * instead of creating one, so the owner performs the deletion.
 */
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
    public class BillingItemsInfoViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {
        /// <summary>
        /// Holds the owner's command instance; it is null when there is no owner or the owner's
        /// command is null.
        /// </summary>
        private NamedModelCommand deleteChargeCommand;

        public NamedModelCommand DeleteChargeCommand
        {
            get { return deleteChargeCommand; }
        }

        /// <summary>
        /// Editable billing items panel; its delete button runs the owner's delete charge handler.
        /// </summary>
        public BillingItemsInfoViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/BillingItemsInfoView.xaml";
            ViewTemplate = "BillingItemsInfoViewTemplate";
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            // Copied once at construction, so a command the owner assigns later is not picked up
            // here.
            deleteChargeCommand = Owner?.DeleteChargeCommand;
        }

    }
}
