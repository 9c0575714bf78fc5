/*
 * Sets up an editable belonging view model for item data. Besides resolving its template, it
 * exposes a remove command whose Executed handler has no logic of its own and hands the sender and
 * arguments straight to the owning view model.
 */
using Client.Base.ViewModels;
using CustomElements.Commands;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using System.Windows;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class PredItemsInfoViewModel<T> : AbstractEclaimBelongingViewModel<T>
        where T : AbstractEclaimViewModel
    {
        public NamedModelCommand DeleteChargeCommand { get; }

        public PredItemsInfoViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/PredItemsInfoView.xaml";
            ViewTemplate = "PredItemsInfoViewTemplate";
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            // Name is the only command property set here.
            DeleteChargeCommand = new NamedModelCommand { Name = "Remove" };
            // Owner is read each time the command fires, not when the handler is attached. If
            // Owner is null at that moment, the request is dropped without error.
            DeleteChargeCommand.Executed += (sender, e) => Owner?.DeletePredItemCommand_Executed(sender, e);
        }
    }
}
