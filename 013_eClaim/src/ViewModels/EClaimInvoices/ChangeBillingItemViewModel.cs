/*
 * Lets the user choose or edit a single billing item for an eClaim owner. The command opens
 * ChangeChargeDialog on the current charge or on a new default one. An accepted result replaces
 * Charge, switches from the empty template to the filled one and renames the command. Picking a
 * different date writes it into the charge and sends a clone to the owner's add charge command.
 */
using System;
using System.Windows;
using eClaim.Resources;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using eClaim.Dialogs;
using eClaim.ViewModels.AbstractLayer;
using System.ComponentModel;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class ChangeBillingItemViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {
        public static readonly DependencyProperty ChargeProperty = DependencyProperty.Register("Charge", typeof(ClientCaseCharge), typeof(ChangeBillingItemViewModel<T>), null);
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(ChangeBillingItemViewModel<T>), new PropertyMetadata(null, (d, e) =>
        {
            ChangeBillingItemViewModel<T> viewModel = d as ChangeBillingItemViewModel<T>;

            // Nothing is sent when there is no charge or the date already equals the charge date,
            // so selecting the same date again adds nothing.
            if(viewModel?.Charge == null || viewModel.Charge.ChargeDate == viewModel.SelectedDate)
            {
                return;
            }

            viewModel.Charge.ChargeDate = viewModel.SelectedDate;
            // The owner receives the result of Clone rather than the Charge instance held by this
            // panel.
            var charge = (ClientCaseCharge)viewModel.Charge.Clone();
            viewModel.Owner.AddChargeCommand.Execute(charge);
        }));

        private const string ChangeBillingItemEmptyViewTemplate = "ChangeBillingItemEmptyViewTemplate";
        private const string ChangeBillingItemViewTemplate = "ChangeBillingItemViewTemplate";

        public ClientCaseCharge Charge
        {
            get { return (ClientCaseCharge)GetValue(ChargeProperty); }
            set { SetValue(ChargeProperty, value); }
        }
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }
        /// <summary>
        /// The name starts as the prompt to select and becomes "Change billing item" once a charge
        /// is accepted.
        /// </summary>
        public NamedModelCommand ChangeChargeCommand { get; } = new NamedModelCommand()
            {
                Name = "Select a billing item"
            };

        public ChangeBillingItemViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/ChangeBillingItemView.xaml";
            // Picks the empty template while Charge is null, which is the property's default
            // value.
            ViewTemplate = Charge == null ? ChangeBillingItemEmptyViewTemplate : ChangeBillingItemViewTemplate;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            ChangeChargeCommand.Executed += ChangeChargeCommand_Executed;
        }

        private void ChangeChargeCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // With no current charge a fresh default charge is edited, so the first run creates a
            // new item.
            var viewModel = Charge ?? GetNewCharge();
            // Activity charges get the owner's service code list for services, and other charges
            // get the list for products.
            Window window = new ChangeChargeDialog(viewModel, viewModel.IsActivity ? Owner.ServiceCodesService : Owner.ServiceCodesProduct, Owner.Items, Owner.Taxes);

            window.ShowDialog();

            // A null result means the dialog produced no charge, and the panel keeps its previous
            // charge, template and command name.
            if (((ChangeChargeDialog)window).Result == null)
            {
                return;
            }

            Charge = ((ChangeChargeDialog)window).Result;
            // Both reads need the result to carry a selected service code and item; their codes
            // are copied into the notify fields.
            Charge.NotifyItemServiceCode = Charge.SelectedServiceCode.ServiceCode1;
            Charge.NotifyItemID = Charge.SelectedItem.ItemId;
            ViewTemplate = ChangeBillingItemViewTemplate;
            ChangeChargeCommand.Name = "Change billing item";
            // Reassigned so the view switches to the filled template, because changing
            // ViewTemplate alone does not recompute it here.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        private ClientCaseCharge GetNewCharge()
        {
            // When the owner is not an EClaimViewModel, eClaim is null and the case and invoice
            // ids stay null.
            EClaimViewModel eClaim = Owner as EClaimViewModel;

            return new ClientCaseCharge
            {
                CaseID = eClaim?.ClientCase.CaseID,
                CaseType = "EHC",
                NotifyChargeDate = DateTime.Now.Date,
                NotifyItemQty = 1,
                NotifyItemRate = 0,
                BilledToStatus = (short)AbstractLayer.StatusState.Open,
                ItemCategory = "Activity",
                ItemMeasure = "pr",
                NotifyItemMin = 0,
                ItemBaseUnit = 1,
                InvoiceID  = eClaim?.Invoice.InvoiceID,
                SelectedItem = null,
                OHIPServiceLocationIndicator = "",
                OHIPStatus = "0",
                RecordCreationDate = DateTime.Now,
                GST = 0,
                PST = 0
            };
        }
    }
}
