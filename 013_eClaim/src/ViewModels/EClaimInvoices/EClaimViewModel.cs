/*
 * Drives the window that creates or edits one eClaims invoice. Dependency properties hold the
 * invoice, its comments text, the terms acceptance and the editable charge list, and the
 * constructor connects every command to a handler that changes them. Picking an item on the
 * selected charge fills in that charge's code, tax, rate and minutes, and every change on it
 * recomputes the billed totals. Saving first copies payee, provider, accident, plan, comments and
 * terms onto Invoice. It then deletes the stored invoice and inserts a fresh clone that carries
 * the charges and new item details. Submitting does the same save, sends the request and replaces
 * the window's view model with one chosen by the resulting delivery status.
 */
namespace eClaim.ViewModels.EClaimInvoices
{
    using System;
    using Client.Base.ViewModels;
    using eClaim.Models;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using Client.Base.Extensions;
    using Client.Base.Models;
    using Client.Base.ViewModels.AbstractLayer;
    using CustomElements.Commands;
    using CustomElements.Validation.Management;
    using Dialogs;
    using eClaim.Resources;
    using eClaim.ViewModels.AbstractLayer;
    using GeneralLogInfrastructure;
    using Requests;
    using UniversalInfrastructure.Communication.EClaimsProcess;
    using UniversalCommunications.Notifications;
    using Veldenia.Models;

    /// <summary>
    /// The commands, lookup lists, DbContext, selections, MaxItems and state members used below are
    /// not declared in this class and come from the base hierarchy; this class subscribes handlers
    /// to them and overrides some of them.
    /// </summary>
    public class EClaimViewModel : AbstractEclaimViewModel
    {
        /// <summary>
        /// Main Invoice
        /// </summary>
        public static readonly DependencyProperty InvoiceProperty = DependencyProperty.Register("Invoice", typeof(InvoceGeneralInfo), typeof(EClaimViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Invoice Comments
        /// </summary>
        public static readonly DependencyProperty InvoiceCommentsProperty = DependencyProperty.Register(
            "InvoiceComments",
            typeof(string),
            typeof(EClaimViewModel),
            new PropertyMetadata((d, e) => { if (e.NewValue != null) { EClaimViewModel currEClaim = d as EClaimViewModel; if (currEClaim != null)
                        currEClaim.InvoiceCommentsInformationString = string.Format("{0} {1}", InvoiceCommentsMaxLength - ((string)e.NewValue).Length, CharactersRemaining); } }));

        /// <summary>
        /// Invoice Comments Information
        /// </summary>
        public static readonly DependencyProperty InvoiceCommentsInformationStringProperty = DependencyProperty.Register("InvoiceCommentsInformationString", typeof(string), typeof(EClaimViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Is Edit Invoice Comments Mode
        /// </summary>
        public static readonly DependencyProperty IsInvoiceCommentsInEditModeProperty = DependencyProperty.Register(
            "IsInvoiceCommentsInEditMode",
            typeof(bool),
            typeof(EClaimViewModel),
            new PropertyMetadata());

        /// <summary>
        /// Is Terms and conditions Accepted
        /// </summary>
        public static readonly DependencyProperty IsTermsAndConditionsAcceptedProperty = DependencyProperty.Register(
            "IsTermsAndConditionsAccepted",
            typeof(bool),
            typeof(EClaimViewModel),
            new PropertyMetadata());

        /// <summary>
        /// Claim Charges
        /// </summary>
        public static readonly DependencyProperty ClientCaseChargesProperty = DependencyProperty.Register("ClientCaseCharges", typeof(ObservableCollection<ClientCaseCharge>), typeof(EClaimViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Selected Claim Charge
        /// </summary>
        public static readonly DependencyProperty SelectedClientCaseChargeProperty = DependencyProperty.Register(
            "SelectedClientCaseCharge",
            typeof(ClientCaseCharge),
            typeof(EClaimViewModel),
            new PropertyMetadata((d, e) =>
            {
                // d is the view model whose selection changed. The handler is moved from the old
                // charge to the new one because ClientCaseChargePropertyChanged edits
                // SelectedClientCaseCharge rather than the sender.
                EClaimViewModel currEClaim = d as EClaimViewModel;

                // Unsubscribing the previous charge matters: if it stayed subscribed, an edit on
                // that row would run the handler and rewrite fields on whichever charge is
                // selected now.
                if (e.OldValue != null)
                {
                    ((ClientCaseCharge)e.OldValue).IsSelected = false;
                    ((ClientCaseCharge)e.OldValue).PropertyChanged -= currEClaim.ClientCaseChargePropertyChanged;
                }

                // The new charge gets the IsSelected flag and the subscription. Setting the
                // selection to null leaves no charge subscribed through this callback.
                if (e.NewValue != null)
                {
                    ((ClientCaseCharge)e.NewValue).IsSelected = true;
                    ((ClientCaseCharge)e.NewValue).PropertyChanged += currEClaim.ClientCaseChargePropertyChanged;
                }
            }));

        /// <summary>
        /// Holds the medical plan section view model, typed with this class as its generic
        /// argument; with empty metadata the default value is null.
        /// </summary>
        public static readonly DependencyProperty MedicalPlanInfoProperty = DependencyProperty.Register(
            "MedicalPlanInfo",
            typeof(MedicalPlanInfoViewModel<EClaimViewModel>),
            typeof(AbstractEclaimViewModel),
            new PropertyMetadata());

        /// <summary>
        /// Like the medical plan section, the bill, billing items and change-item sections are
        /// dependency properties with a null default and a plain CLR wrapper below.
        /// </summary>
        public static readonly DependencyProperty BillInfoProperty = DependencyProperty.Register("BillInfo", typeof(BillInfoViewModel<EClaimViewModel>), typeof(EClaimViewModel), new PropertyMetadata());

        public static readonly DependencyProperty BillingItemsInfoProperty = DependencyProperty.Register("BillingItemsInfo", typeof(BillingItemsInfoViewModel<EClaimViewModel>), typeof(EClaimViewModel), new PropertyMetadata());

        public static readonly DependencyProperty ChangeBillingItemProperty = DependencyProperty.Register("ChangeBillingItem", typeof(ChangeBillingItemViewModel<EClaimViewModel>), typeof(EClaimViewModel), new PropertyMetadata());

        public const string InvoiceVersion = "eClaims";

        /// <summary>
        /// Suffix for the remaining-characters text that the InvoiceComments change callback
        /// builds, as in "1000 characters remaining".
        /// </summary>
        private const string CharactersRemaining = "characters remaining";

        /// <summary>
        /// Set once from forNewObject. After a successful save, the charges-invoiced notice is sent
        /// only when this is true.
        /// </summary>
        private readonly bool _isNew;
        /// <summary>
        /// The InvoiceComments callback subtracts the new text length from this value: 12
        /// characters give "988 characters remaining" and an empty string gives "1000 characters
        /// remaining". A null new value leaves the information text as it was. The preset handler
        /// cuts the comments to this length.
        /// </summary>
        private const int InvoiceCommentsMaxLength = 1000;
        /// <summary>
        /// Passed as the same fixed argument to the follow-up view models that
        /// ProcessingRequestCommand and ProcessingVoidRequestCommand create.
        /// </summary>
        private const bool InOtherThread = false;

        /// <summary>
        /// Passed to Notify after a draft save and when a submission or void result is processed.
        /// This class reads it but does not assign it.
        /// </summary>
        protected NotificationCommand NotifyCommand;

        /// <summary>
        /// Plain auto property. It is passed as the first argument to both TermsAndConditionsDialog
        /// instances, the one opened from the terms command and the one opened during submit.
        /// </summary>
        public bool IsTermsAndConditionsReadOnly { get; set; }

        /// <summary>
        /// Insert invoice present comments
        /// </summary>
        public NamedModelCommand AddInvoiceCommentsCommand { get; }

        /// <summary>
        /// Delete free text comments
        /// </summary>
        public NamedModelCommand RemoveInvoiceCommentsCommand { get; }

        /// <summary>
        /// Insert invoice present comments
        /// </summary>
        public NamedModelCommand AddInvoiceCommentsFromPresetCommand { get; }

        /// <summary>
        /// Opens the terms dialog with ACCEPT and CLOSE buttons. Accepting sets
        /// IsTermsAndConditionsAccepted; closing leaves any earlier acceptance in place.
        /// </summary>
        public NamedModelCommand ShowTermsAndConditionsCommand { get; }

        /// <summary>
        /// Creates the comment and terms commands and joins every claim command to its handler.
        /// forNewObject tells a new claim from one loaded for editing.
        /// </summary>
        public EClaimViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, bool forNewObject)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // The field is readonly, so the new-versus-edit choice is fixed for the life of this
            // view model and only affects the notice sent after saving.
            _isNew = forNewObject;
            // The four commands created here get fixed display names. The commands subscribed
            // further down are inherited and only receive their handlers here.
            AddInvoiceCommentsCommand = new NamedModelCommand { Name = "Add comments" };
            RemoveInvoiceCommentsCommand = new NamedModelCommand { Name = "Remove" };
            AddInvoiceCommentsFromPresetCommand = new NamedModelCommand { Name = "Add from preset" };
            ShowTermsAndConditionsCommand = new NamedModelCommand { Name = "Terms and conditions" };

            AddInvoiceCommentsCommand.Executed += AddInvoiceCommentsCommand_Executed;
            RemoveInvoiceCommentsCommand.Executed += RemoveInvoiceCommentsCommand_Executed;
            AddInvoiceCommentsFromPresetCommand.Executed += AddInvoiceCommentsFromPresetCommand_Executed;
            ShowTermsAndConditionsCommand.Executed += ShowTermsAndConditionsCommand_Executed;
            // Each handler is subscribed once, in the constructor. Any earlier subscriber on an
            // inherited command keeps running as well.
            ViewLogCommand.Executed += ViewLogCommand_Executed;
            ShowPredCommand.Executed += ShowPredCommand_Executed;
            // AddChargeCommand_Executed and DeleteChargeCommand_Executed are overrides. A delegate
            // to a virtual method dispatches to the most derived override, so a subclass that
            // overrides them changes what these subscriptions run.
            AddChargeCommand.Executed += AddChargeCommand_Executed;
            DeleteChargeCommand.Executed += DeleteChargeCommand_Executed;
            PreviewAndTransferChargesCommand.Executed += PreviewAndTransferChargesCommand_Executed;
            AddReferralCommand.Executed += AddReferralCommand_Executed;
            EditReferralCommand.Executed += EditReferralCommand_Executed;
            DeleteReferralCommand.Executed += DeleteReferralCommand_Executed;
            SelectProviderCommand.Executed += SelectProviderCommand_Executed;
            ChangeProviderCommand.Executed += ChangeProviderCommand_Executed;
            AddPayeeAddressCommand.Executed += AddPayeeAddressCommand_Executed;
            EditPayeeAddressCommand.Executed += EditPayeeAddressCommand_Executed;
            DeletePayeeAddressCommand.Executed += DeletePayeeAddressCommand_Executed;
            // Submit and save-draft both end up in SaveInvoiceDataToDb. Submit also validates,
            // asks for terms acceptance and sends the request.
            SubmitCommand.Executed += SubmitCommand_Executed;
            // Save-draft goes to the overridden SaveCommandHandler, which saves, logs a draft
            // entry and closes the window.
            SaveDraftCommand.Executed += SaveCommandHandler;
        }

        /// <summary>
        /// Each CLR property below only wraps GetValue and SetValue. Bindings write to the
        /// dependency property directly and skip these setters, so any reaction to a change must
        /// live in the metadata callbacks above.
        /// </summary>
        public InvoceGeneralInfo Invoice
        {
            get { return (InvoceGeneralInfo)GetValue(InvoiceProperty); }
            set { SetValue(InvoiceProperty, value); }
        }

        public string InvoiceComments
        {
            get { return (string)GetValue(InvoiceCommentsProperty); }
            set { SetValue(InvoiceCommentsProperty, value); }
        }

        public string InvoiceCommentsInformationString
        {
            get { return (string)GetValue(InvoiceCommentsInformationStringProperty); }
            set { SetValue(InvoiceCommentsInformationStringProperty, value); }
        }

        public bool IsInvoiceCommentsInEditMode
        {
            get { return (bool)GetValue(IsInvoiceCommentsInEditModeProperty); }
            set { SetValue(IsInvoiceCommentsInEditModeProperty, value); }
        }

        public bool IsTermsAndConditionsAccepted
        {
            get { return (bool)GetValue(IsTermsAndConditionsAcceptedProperty); }
            set { SetValue(IsTermsAndConditionsAcceptedProperty, value); }
        }

        /// <summary>
        /// SetNewCopyCharges replaces this collection, while the other handlers change it in place.
        /// RefreshBilledChargesInformation and AddNewCharge read it without a null check, so it has
        /// to be set before either of them runs.
        /// </summary>
        public ObservableCollection<ClientCaseCharge> ClientCaseCharges
        {
            get { return (ObservableCollection<ClientCaseCharge>)GetValue(ClientCaseChargesProperty); }
            set { SetValue(ClientCaseChargesProperty, value); }
        }

        /// <summary>
        /// Setting this runs the selection callback, which moves the IsSelected flag and the
        /// PropertyChanged subscription from the previous charge to the new one.
        /// </summary>
        public ClientCaseCharge SelectedClientCaseCharge
        {
            get { return (ClientCaseCharge)GetValue(SelectedClientCaseChargeProperty); }
            set { SetValue(SelectedClientCaseChargeProperty, value); }
        }

        public MedicalPlanInfoViewModel<EClaimViewModel> MedicalPlanInfo
        {
            get { return (MedicalPlanInfoViewModel<EClaimViewModel>)GetValue(MedicalPlanInfoProperty); }
            set { SetValue(MedicalPlanInfoProperty, value); }
        }

        public BillInfoViewModel<EClaimViewModel> BillInfo
        {
            get { return (BillInfoViewModel<EClaimViewModel>)GetValue(BillInfoProperty); }
            set { SetValue(BillInfoProperty, value); }
        }

        public BillingItemsInfoViewModel<EClaimViewModel> BillingItemsInfo
        {
            get { return (BillingItemsInfoViewModel<EClaimViewModel>)GetValue(BillingItemsInfoProperty); }
            set { SetValue(BillingItemsInfoProperty, value); }
        }

        public ChangeBillingItemViewModel<EClaimViewModel> ChangeBillingItem
        {
            get { return (ChangeBillingItemViewModel<EClaimViewModel>)GetValue(ChangeBillingItemProperty); }
            set { SetValue(ChangeBillingItemProperty, value); }
        }

        /// <summary>
        /// Runs when a property of the selected charge changes. It copies derived values onto
        /// SelectedClientCaseCharge, then recomputes the billed totals. Because it reads the
        /// selected charge and not the sender, it relies on the selection callback keeping only the
        /// selected row subscribed.
        /// </summary>
        private void ClientCaseChargePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A chosen service code copies its code and eClaims display name onto the charge. A
            // null selection returns early, so the totals are not refreshed for that change.
            if (e.PropertyName == "SelectedServiceCode")
            {
                if (SelectedClientCaseCharge.SelectedServiceCode == null)
                {
                    return;
                }

                SelectedClientCaseCharge.NotifyItemServiceCode = SelectedClientCaseCharge.SelectedServiceCode.ServiceCode1;
                SelectedClientCaseCharge.ItemServiceCodeDescription = SelectedClientCaseCharge.SelectedServiceCode.eClaimsServiceCodeDisplayName;
            }

            // A chosen tax copies its code and its GST and PST rates. Choosing no tax returns
            // before the refresh and leaves the old tax code and rates on the charge.
            if (e.PropertyName == "SelectedTax")
            {
                if (SelectedClientCaseCharge.SelectedTax == null)
                {
                    return;
                }

                SelectedClientCaseCharge.NotifyItemTaxId = SelectedClientCaseCharge.SelectedTax.TaxCode;
                SelectedClientCaseCharge.NotifyGst = SelectedClientCaseCharge.SelectedTax.GSTRate;
                SelectedClientCaseCharge.NotifyPst = SelectedClientCaseCharge.SelectedTax.PSTRate;
            }

            // Choosing a catalogue item fills the charge from that item. A null item returns
            // without changes or a refresh.
            if (e.PropertyName == "SelectedItem")
            {
                if (SelectedClientCaseCharge.SelectedItem == null)
                {
                    return;
                }

                // The first item chosen on the placeholder row turns it into a real charge.
                // AddNewCharge then appends a fresh placeholder, unless real charges now number
                // MaxItems.
                if (SelectedClientCaseCharge.IsNewEntity)
                {
                    SelectedClientCaseCharge.IsNewEntity = false;
                    AddNewCharge();
                }

                IActivityOrProduct item = SelectedClientCaseCharge.SelectedItem;
                // Items in the "Activity" category look up service-type codes; all other
                // categories look up product-type codes. Either list falls back to ServiceCodes
                // only when it is null. An empty filtered list is kept, so the lookup finds no
                // code.
                ServiceCode serviceCode = item.Category == "Activity"
                    ? (this.ServiceCodesService ?? this.ServiceCodes).FirstOrDefault(code => code.ServiceCode1 == item.ServiceCode)
                    : (this.ServiceCodesProduct ?? this.ServiceCodes).FirstOrDefault(code => code.ServiceCode1 == item.ServiceCode);

                SelectedClientCaseCharge.NotifyItemID = item.ItemId;
                SelectedClientCaseCharge.NotifyItemCategory = item.Category;
                SelectedClientCaseCharge.ItemType = item.Type;
                SelectedClientCaseCharge.NotifyItemDescription = item.Description;
                SelectedClientCaseCharge.NotifyItemRate = item.EhcFee;
                // The item's ehcTaxID selects the tax. A null Taxes list or no matching tax code
                // gives a null SelectedTax.
                SelectedClientCaseCharge.SelectedTax = this.Taxes?.FirstOrDefault(tax => tax?.TaxCode == item.ehcTaxID);
                SelectedClientCaseCharge.ItemMeasure = item.UnitOfMeasure;
                // Items measured in "hr" store minutes: Unit 1.5 gives 90 and a null Unit gives 0.
                // Rounding is to even, so a raw 2.5 minutes becomes 2. Every other measure stores
                // 0 minutes.
                SelectedClientCaseCharge.NotifyItemMin = item.UnitOfMeasure == "hr" ? (int)Math.Round(item.Unit.GetValueOrDefault() * 60, MidpointRounding.ToEven) : 0;
                // The service code is assigned after the tax. An unmatched code also sets the code
                // and description text to empty strings rather than leaving the previous item's
                // values.
                SelectedClientCaseCharge.SelectedServiceCode = serviceCode;
                SelectedClientCaseCharge.NotifyItemServiceCode = serviceCode == null ? string.Empty : serviceCode.ServiceCode1;
                SelectedClientCaseCharge.ItemServiceCodeDescription = serviceCode == null ? string.Empty : serviceCode.eClaimsServiceCodeDisplayName;
            }

            // Editing the minutes switches the measure. For example, 90 minutes gives "hr" with
            // base unit 1.5, and 0 or fewer minutes give "pr" with base unit 1.
            if (e.PropertyName == "NotifyItemMin")
            {
                SelectedClientCaseCharge.ItemMeasure = SelectedClientCaseCharge.NotifyItemMin > 0 ? "hr" : "pr";
                SelectedClientCaseCharge.ItemBaseUnit = SelectedClientCaseCharge.ItemMeasure == "hr" ? SelectedClientCaseCharge.NotifyItemMin / 60d : 1d;
            }

            // Reached for every property name that did not return early, including names none of
            // the branches handle, so most edits on the selected charge refresh the totals.
            this.RefreshBilledChargesInformation();
        }

        /// <summary>
        /// The acceptance flag is only ever set to true here. Closing the dialog does not withdraw
        /// an earlier acceptance.
        /// </summary>
        private void ShowTermsAndConditionsCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var dialog = new TermsAndConditionsDialog(this.IsTermsAndConditionsReadOnly, false, "ACCEPT", "CLOSE") { Owner = OwnerWindow };
            dialog.ShowDialog();

            if (dialog.Result)
            {
                IsTermsAndConditionsAccepted = true;
            }
        }

        /// <summary>
        /// Shows the log for the current invoice number under the "Invoice" document type, the same
        /// type the log queries, moves and deletions in this class use. Invoice must be set.
        /// </summary>
        private void ViewLogCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var dialog = new LogDialog(Invoice.InvoiceID, "Invoice") { Owner = OwnerWindow };
            dialog.ShowDialog();
        }

        /// <summary>
        /// A missing or zero ReferenceToPredId means there is no linked record to show, so nothing
        /// opens.
        /// </summary>
        private void ShowPredCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (!ReferenceToPredId.HasValue || ReferenceToPredId.Value == 0)
            {
                return;
            }

            // The preview opens in a separate window, so the claim being edited stays open and
            // keeps this view model.
            OwnerWindow.CreateSeparateWindow(window => new EClaimPredPreviewViewModel(window, this.TableOfContentViewModelManager, ReferenceToPredId.Value, false, string.Empty)).Show();
        }

        private void AddInvoiceCommentsFromPresetCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var dialog = new AddInvoiceCommentsDialog { Owner = OwnerWindow };
            dialog.ShowDialog();

            if (dialog.Result == null)
            {
                return;
            }

            // Preset text goes on a new line after existing comments, or becomes the whole text
            // when the comments are null or empty.
            InvoiceComments = !string.IsNullOrEmpty(InvoiceComments) ? InvoiceComments + Environment.NewLine + dialog.Result : dialog.Result;

            // Text within the limit is kept as is. For example, 990 existing characters plus a
            // two-character newline plus a 20-character preset make 1012; that is cut to the first
            // 1000 and the message is shown.
            if (InvoiceComments.Length <= InvoiceCommentsMaxLength)
            {
                return;
            }

            // The cut always removes the tail, so the newly added preset may be cut partway
            // through.
            InvoiceComments = InvoiceComments.Substring(0, InvoiceCommentsMaxLength);
            MessageBox.Show("Maximum length is reached.");
        }

        /// <summary>
        /// Empties the text and turns edit mode off. The change callback then shows "1000
        /// characters remaining".
        /// </summary>
        private void RemoveInvoiceCommentsCommand_Executed(object sender, DoWorkEventArgs e)
        {
            InvoiceComments = string.Empty;
            IsInvoiceCommentsInEditMode = false;
        }

        /// <summary>
        /// Only switches edit mode on. Any existing comments text is kept.
        /// </summary>
        private void AddInvoiceCommentsCommand_Executed(object sender, DoWorkEventArgs e)
        {
            IsInvoiceCommentsInEditMode = true;
        }

        /// <summary>
        /// Deletes a draft invoice by number without needing an open view model. Its charges are
        /// released rather than deleted, and the eClaims detail row, the invoice logs and the
        /// invoice row are removed.
        /// </summary>
        public static void DeleteEClaimDraft(double invoiceNumber)
        {
            // Uses its own context, and all changes are written by the one SaveChanges at the end.
            // A failure there leaves none of them stored.
            using (var dbContext = new UniversalCPRContext())
            {
                // Find looks the number up by primary key. An unknown number returns without any
                // change and without a notice.
                var invoice = dbContext.InvoceGeneralInfoes.Find(invoiceNumber);

                if (invoice == null)
                {
                    return;
                }

                List<ClientCaseCharge> charges = dbContext.ClientCaseCharges.Where(charge => charge.InvoiceID == invoice.InvoiceID).ToList();
                // The uninvoiced notice is sent before the charges are cleared. The charges then
                // go back to BilledToStatus 0 with no invoice, which is what the unbilled-charges
                // count looks for.
                if (charges.Any())
                {
                    SendAboutChargesIsUnInvoiced(dbContext, invoice.InvoiceID);

                    foreach (ClientCaseCharge charge in charges)
                    {
                        charge.InvoiceID = null;
                        charge.BilledToStatus = 0;
                    }
                }

                // The eClaims detail row shares the invoice's key and is removed only if it
                // exists.
                var eClaimsEHCInvoice = dbContext.EClaimsEHCInvoices.Find(invoiceNumber);
                if (eClaimsEHCInvoice != null)
                {
                    dbContext.EClaimsEHCInvoices.Remove(eClaimsEHCInvoice);
                }

                // Only log rows for this number with DocumentType "Invoice" are deleted. Other
                // document types stay.
                var eClaimsLogs = dbContext.EClaimsLogs.Where<EClaimsLog>(item => item.InvoiceId == invoice.InvoiceID && item.DocumentType == "Invoice").ToList<EClaimsLog>();
                if (eClaimsLogs.Any())
                {
                    dbContext.EClaimsLogs.RemoveRange(eClaimsLogs);
                }

                dbContext.InvoceGeneralInfoes.Remove(invoice);
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Recomputes the unbilled-charges text in the background.
        /// </summary>
        protected override void RefreshUnbilledChargesInformation()
        {
            // The query runs on a worker task with a second connection, opened from the current
            // context's server and database names, so the UI thread is not blocked.
            var t = new global::System.Threading.Tasks.Task(() =>
            {
                // Selects this case's charges of CurrentType with BilledToStatus 0 and takes
                // quantity times rate for each. A null quantity or null rate gives a null product.
                var unbilledChargesNumber = UniversalCPR.Open(this.DbContext.GetServerName(), this.DbContext.GetDatabaseName())
                    .ClientCaseCharges.Where(charge => charge != null && charge.CaseID == this.CaseId && charge.CaseType == CurrentType && charge.BilledToStatus == 0)
                    .Select(item => item.ItemQty * item.ItemRate).ToList();

                // The result goes back through this object's Dispatcher, because its properties
                // may only be set on the thread that owns it.
                this.Dispatcher.BeginInvoke(new Action<IEnumerable<double?>>(unbilledChargesNumberArg =>
                {
                    // The count includes null products but the sum skips them. For example, 50,
                    // null and 25.5 show "3 charges totaling" 75.50 in the current culture's
                    // currency format. No rows gives null text.
                    this.UnbilledChargesInformation = unbilledChargesNumberArg.Any() ? $"{unbilledChargesNumberArg.Count()} charges totaling {unbilledChargesNumberArg.Sum(i => i):C} were never invoiced " : null;
                }), unbilledChargesNumber);
            });

            // Started without awaiting, so the method returns before the text changes.
            t.Start();
        }

        /// <summary>
        /// Placeholder rows, those with IsNewEntity set, are left out of every figure. Null amounts
        /// add nothing to the sums. For example, two real charges of 100 and 50 plus a placeholder
        /// give "2/" followed by MaxItems and " items added", with a total of 150.00 in currency
        /// format.
        /// </summary>
        protected void RefreshBilledChargesInformation()
        {
            int invoicedChargeNumber = ClientCaseCharges.Count(item => !item.IsNewEntity);
            // True when the list holds no charges or only placeholders.
            this.IsChargesListEmpty = invoicedChargeNumber == 0;
            var total = ClientCaseCharges.Where(item => !item.IsNewEntity).Sum(i => i.Amount);
            var taxGst = ClientCaseCharges.Where(item => !item.IsNewEntity).Sum(i => i.TaxGstAmount);
            var taxPst = ClientCaseCharges.Where(item => !item.IsNewEntity).Sum(i => i.TaxPstAmount);
            var totalNoTax = ClientCaseCharges.Where(item => !item.IsNewEntity).Sum(i => i.AmountNoTax);

            this.BilledChargesInfo = $"{invoicedChargeNumber}/{MaxItems} items added";
            this.ClientCaseChargesTotal = $"{total:C}";
            this.ClientCaseChargesTotalNoTax = $"{totalNoTax:C}";
            this.ClientCaseChargesTaxGst = $"{taxGst:C}";
            this.ClientCaseChargesTaxPst = $"{taxPst:C}";
        }

        /// <summary>
        /// Keeps the service codes linked to the selected provider's staff type code, sorted by
        /// code, and passes them on. SelectedProvider and its NotifyStaffType must be non-null.
        /// </summary>
        protected override void RefreshServiceCodeList()
        {
            var code = this.SelectedProvider.NotifyStaffType.EHCCode;
            // A relation without a StaffType yields null, so it matches only when the provider's
            // code is null too. In that case it does match.
            Veldenia.Models.ServiceCode[] serviceCodes = this.ServiceCodes.Where(service => service.EClaimsServeCodeToProviderTypeRelations.Any(registration => registration.StaffType?.EHCCode == code)).OrderBy<Veldenia.Models.ServiceCode, string>(item => item.ServiceCode1).ToArray();

            InworkServiceCodes(serviceCodes);
        }

        /// <summary>
        /// Splits the provider's codes into product and service lists and then realigns the code
        /// chosen on each charge with the new set.
        /// </summary>
        private void InworkServiceCodes(Veldenia.Models.ServiceCode[] serviceCodes)
        {
            // An empty set gives empty collections rather than null, so the item handler finds no
            // code instead of falling back to all codes. Charges keep their current codes because
            // the method returns before the charge loop.
            if (!serviceCodes.Any())
            {
                this.ServiceCodesProduct = new ObservableCollection<Veldenia.Models.ServiceCode>();
                this.ServiceCodesService = new ObservableCollection<Veldenia.Models.ServiceCode>();
                return;
            }

            // Codes are split by group description. A code whose group is null or has any other
            // description goes into neither list, but it still counts in the charge check below.
            List<Veldenia.Models.ServiceCode> productTypes = serviceCodes.Where(code => code.ServiceCodesGroup?.GroupDescription == "eClaimsProductCode" || code.ServiceCodesGroup?.GroupDescription == "HCPCS").ToList();
            List<Veldenia.Models.ServiceCode> serviceTypes = serviceCodes.Where(code => code.ServiceCodesGroup?.GroupDescription == "eClaimsServiceCode" || code.ServiceCodesGroup?.GroupDescription == "CCI").ToList();

            this.ServiceCodesProduct = new ObservableCollection<Veldenia.Models.ServiceCode>(productTypes);
            this.ServiceCodesService = new ObservableCollection<Veldenia.Models.ServiceCode>(serviceTypes);

            // Each charge whose stored code is not in the provider's set loses both its selection
            // and its code text. The others get the matching object from this set.
            foreach (ClientCaseCharge charge in this.ClientCaseCharges)
            {
                if (serviceCodes.All(serviceCode => serviceCode.ServiceCode1 != charge.NotifyItemServiceCode))
                {
                    charge.SelectedServiceCode = null;
                    charge.NotifyItemServiceCode = string.Empty;
                }
                else
                {
                    charge.SelectedServiceCode = serviceCodes.FirstOrDefault(code => code.ServiceCode1 == charge.NotifyItemServiceCode);
                }
            }
        }

        /// <summary>
        /// Trimmed before storing. Null comments stay null. Invoice.EHCInvoice must be non-null.
        /// </summary>
        private void SetInvoiceComments()
        {
            this.Invoice.EHCInvoice.Comments = this.InvoiceComments?.Trim();
        }

        /// <summary>
        /// Copies the acceptance flag onto the eClaims detail row, which must already exist on
        /// Invoice.EHCInvoice.
        /// </summary>
        private void SetTermsAndConditions()
        {
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.IsTermsAndConditionsAccepted = this.IsTermsAndConditionsAccepted;
        }

        /// <summary>
        /// Copies the payee according to its runtime type. A null payee or one of another type
        /// changes nothing. Fields that a branch does not assign keep their earlier values; for
        /// example, a policy holder leaves the phone and email as they were.
        /// </summary>
        private void SetPayee()
        {
            if (SelectedPayee is Business_Center)
            {
                Business_Center payee = SelectedPayee as Business_Center;

                // A business payee puts its company name in the last-name field and blanks the
                // first name. Street, city and province are copied without trimming.
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeType = (payee.PayeeType ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeFistName = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeLastName = (payee.CompanyOrProviderName ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet = payee.Address ?? "";
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity = payee.City ?? "";
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeProvince = payee.Province ?? "";
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal = (payee.PostalCode ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCountry = (payee.Country ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeePhone = (payee.PhoneNumber ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeEmail = (payee.Email ?? "").Trim();
            }

            // A provider registration payee uses State and Zip for province and postal code. The
            // first name is not trimmed and the email is not set.
            if (SelectedPayee is eClaimsProviderRegistration)
            {
                eClaimsProviderRegistration payee = SelectedPayee as eClaimsProviderRegistration;

                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeType = (payee.PayeeType ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeLastName = (payee.LastName ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeFistName = payee.FirstName ?? "";
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet = (payee.Street ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity = (payee.City ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeProvince = (payee.State ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal = (payee.Zip ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCountry = (payee.Country ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeePhone = (payee.PhoneNumber ?? "").Trim();
            }

            // A policy holder payee sets name and address fields only. Phone and email are not
            // touched.
            if (SelectedPayee is PolicyHolderPayee)
            {
                PolicyHolderPayee payee = SelectedPayee as PolicyHolderPayee;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeType = (payee.PayeeType ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeLastName = (payee.LastName ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeFistName = (payee.FirstName ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet = (payee.Address ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity = (payee.City ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeProvince = (payee.Province ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal = (payee.PostalCode ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCountry = (payee.Country ?? "").Trim();
            }
        }

        /// <summary>
        /// Copies the selected provider's registration, address and licence details onto the
        /// invoice. With no provider selected, every provider field keeps its stored value.
        /// </summary>
        private void SetProvider()
        {
            if (SelectedProvider == null)
            {
                return;
            }

            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderRegistrationId = SelectedProvider.Id;
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderFistName = (SelectedProvider.FirstName ?? "").Trim();
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLastName = (SelectedProvider.LastName ?? "").Trim();
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPIN = (SelectedProvider.ProviderIdentificationNumber ?? "").Trim();
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderWIN = (SelectedProvider.WorkLocationNumber ?? "").Trim();
            // Interpolating a null LicensingBodyId gives an empty string rather than an exception.
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLicensingBodyId = $"{SelectedProvider.LicensingBodyId}".Trim();
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderStreet = (SelectedProvider.Street ?? "").Trim();
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderCity = (SelectedProvider.City ?? "").Trim();
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPostal = (SelectedProvider.Zip ?? "").Trim();
            // The country is "CANADA" whenever Zip is non-empty, otherwise empty. The check uses
            // the untrimmed Zip, so a zip of spaces still gives "CANADA" with an empty postal
            // code.
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderCountry = string.IsNullOrEmpty(SelectedProvider.Zip) ? string.Empty : "CANADA";
            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderProvince = (SelectedProvider.State ?? "").Trim();

            this.Invoice.EHCInvoice.AProviderID = SelectedProvider.resource_id;
            this.Invoice.EHCInvoice.AProviderName = (SelectedProvider.CompanyOrProviderName ?? "").Trim();
            this.Invoice.EHCInvoice.ANumber = SelectedProvider.LicenseNo;
            // StaffType must be non-null here, because its code and occupation are read without a
            // check.
            this.Invoice.EHCInvoice.AType = SelectedProvider.StaffType.EHCCode;
            this.Invoice.EHCInvoice.AOccupation = SelectedProvider.StaffType.Occupation;
        }

        private void SetAccidentType()
        {
            // A null selection keeps the accident type already stored on the invoice.
            if (SelectedAccidentType != null)
            {
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.AccidentType = SelectedAccidentType.Value;
            }
        }

        /// <summary>
        /// Writes both insurance blocks onto the invoice that is passed in, which is the clone
        /// during a save. The selected company's TPID and name are also copied back onto the policy
        /// info objects shown on screen.
        /// </summary>
        protected void SetInsuranceCompanyToInvoice(InvoceGeneralInfo invoice)
        {
            // With no first insurer selected, every first-insurance field is cleared, even if
            // first policy info exists.
            if (SelectedFirstInsuranceCompany != null)
            {
                SelectedFirstInsurancePolicyInfo.TPID = SelectedFirstInsuranceCompany.TPID;
                SelectedFirstInsurancePolicyInfo.TPName = (SelectedFirstInsuranceCompany.TPName ?? "").Trim();
                invoice.EHCInvoice.TPID = SelectedFirstInsurancePolicyInfo.TPID;
                invoice.EHCInvoice.TPName = (SelectedFirstInsurancePolicyInfo.TPName ?? "").Trim();
                invoice.EHCInvoice.BillTo = (SelectedFirstInsurancePolicyInfo.TPName ?? "").Trim();
                invoice.EHCInvoice.PGroupNo = (SelectedFirstInsurancePolicyInfo.PGroupNo ?? "").Trim();
                invoice.EHCInvoice.IDCertNo = (SelectedFirstInsurancePolicyInfo.IDCertNo ?? "").Trim();
                invoice.EHCInvoice.ClaimantInitial = (SelectedFirstInsurancePolicyInfo.ClaimantInitial ?? "").Trim();
                invoice.EHCInvoice.eClaimsEHC1PatientId = SelectedFirstInsurancePolicyInfo.PatientId;
                // Missing relationship selections are stored as empty strings rather than null.
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder =
                    SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder != null ? SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder.Value : string.Empty;
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType =
                    SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType != null ? SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType.Value : string.Empty;

                invoice.EHCInvoice.phIsSame = SelectedFirstInsurancePolicyInfo.phIsSame;
                // When phIsSame is 1, the relationship is forced to "SELF", the personal type is
                // cleared and the holder and claimant data come from the case's client.
                // ClientCase.Client must be set.
                if (SelectedFirstInsurancePolicyInfo.phIsSame == 1)
                {
                    invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder = "SELF";
                    invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType = string.Empty;
                    invoice.EHCInvoice.phName = (ClientCase.Client.ClientName ?? "").Trim();
                    invoice.EHCInvoice.phDOB = ClientCase.Client.DOB;
                    invoice.EHCInvoice.ClaimantFirstName = (ClientCase.Client.first_name ?? "").Trim();
                    invoice.EHCInvoice.ClaimantLastName = (ClientCase.Client.last_name ?? "").Trim();
                    invoice.EHCInvoice.ClaimantDOB = ClientCase.Client.DOB;
                }
                else
                {
                    // Otherwise the personal relationship type is kept only for "FAMDEP". Any
                    // other relationship value clears it.
                    if (invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder != "FAMDEP")
                    {
                        invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType = string.Empty;
                    }

                    invoice.EHCInvoice.ClaimantFirstName = (SelectedFirstInsurancePolicyInfo.ClaimantFirstName ?? "").Trim();
                    invoice.EHCInvoice.ClaimantLastName = (SelectedFirstInsurancePolicyInfo.ClaimantLastName ?? "").Trim();
                    invoice.EHCInvoice.ClaimantDOB = SelectedFirstInsurancePolicyInfo.ClaimantDOB;
                    // The holder name is built from the claimant names. With both names null this
                    // is a single space, which trims to empty.
                    invoice.EHCInvoice.phName = (SelectedFirstInsurancePolicyInfo.ClaimantFirstName + " " + SelectedFirstInsurancePolicyInfo.ClaimantLastName).Trim();
                    invoice.EHCInvoice.phDOB = SelectedFirstInsurancePolicyInfo.ClaimantDOB;
                }
            }
            else
            {
                invoice.EHCInvoice.TPID = string.Empty;
                invoice.EHCInvoice.TPName = string.Empty;
                invoice.EHCInvoice.BillTo = string.Empty;
                invoice.EHCInvoice.PGroupNo = string.Empty;
                invoice.EHCInvoice.IDCertNo = string.Empty;
                invoice.EHCInvoice.ClaimantInitial = string.Empty;
                invoice.EHCInvoice.ClaimantFirstName = string.Empty;
                invoice.EHCInvoice.ClaimantLastName = string.Empty;
                invoice.EHCInvoice.ClaimantDOB = null;
                invoice.EHCInvoice.eClaimsEHC1PatientId = string.Empty;
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder = string.Empty;
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType = string.Empty;
                invoice.EHCInvoice.phIsSame = 0;
                invoice.EHCInvoice.phDOB = null;
                invoice.EHCInvoice.phName = string.Empty;
            }

            // The second block depends on the second policy info, not on the second company. No
            // policy info clears every second-insurance field.
            if (SelectedSecondInsurancePolicyInfo == null)
            {
                invoice.EHCInvoice.TPID2 = string.Empty;
                invoice.EHCInvoice.TPName2 = string.Empty;
                invoice.EHCInvoice.PGroupNo2 = string.Empty;
                invoice.EHCInvoice.IDCertNo2 = string.Empty;
                invoice.EHCInvoice.phIsSame2 = 0;
                invoice.EHCInvoice.ClaimantFirstName2 = string.Empty;
                invoice.EHCInvoice.ClaimantLastName2 = string.Empty;
                invoice.EHCInvoice.ClaimantDOB2 = null;
                invoice.EHCInvoice.ClaimantInitial2 = string.Empty;
                invoice.EHCInvoice.eClaimsEHC2PatientId = string.Empty;
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder = string.Empty;
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType = string.Empty;

                invoice.EHCInvoice.phName2 = string.Empty;
                invoice.EHCInvoice.phDOB2 = null;
            }
            else
            {
                // Without a second company, the policy info's own TPID and TPName are used as they
                // are.
                if (SelectedSecondInsuranceCompany != null)
                {
                    SelectedSecondInsurancePolicyInfo.TPID = SelectedSecondInsuranceCompany.TPID;
                    SelectedSecondInsurancePolicyInfo.TPName = (SelectedSecondInsuranceCompany.TPName ?? "").Trim();
                }

                invoice.EHCInvoice.TPID2 = SelectedSecondInsurancePolicyInfo.TPID;
                invoice.EHCInvoice.TPName2 = (SelectedSecondInsurancePolicyInfo.TPName ?? "").Trim();
                invoice.EHCInvoice.PGroupNo2 = (SelectedSecondInsurancePolicyInfo.PGroupNo ?? "").Trim();
                invoice.EHCInvoice.IDCertNo2 = (SelectedSecondInsurancePolicyInfo.IDCertNo ?? "").Trim();
                invoice.EHCInvoice.phIsSame2 = SelectedSecondInsurancePolicyInfo.phIsSame;
                invoice.EHCInvoice.ClaimantFirstName2 = (SelectedSecondInsurancePolicyInfo.ClaimantFirstName ?? "").Trim();
                invoice.EHCInvoice.ClaimantLastName2 = (SelectedSecondInsurancePolicyInfo.ClaimantLastName ?? "").Trim();
                invoice.EHCInvoice.ClaimantDOB2 = SelectedSecondInsurancePolicyInfo.ClaimantDOB;
                invoice.EHCInvoice.ClaimantInitial2 = (SelectedSecondInsurancePolicyInfo.ClaimantInitial ?? "").Trim();
                invoice.EHCInvoice.eClaimsEHC2PatientId = SelectedSecondInsurancePolicyInfo.PatientId;
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder =
                    SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder != null ? SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder.Value : string.Empty;
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType =
                    SelectedSecondInsurancePolicyInfo.SelectedPersonalRelationshipType != null ? SelectedSecondInsurancePolicyInfo.SelectedPersonalRelationshipType.Value : string.Empty;

                // Same rules as the first block: "SELF" with the client's data when phIsSame is 1,
                // otherwise the personal type is kept only for "FAMDEP".
                if (SelectedSecondInsurancePolicyInfo.phIsSame == 1)
                {
                    invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder = "SELF";
                    invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType = string.Empty;

                    invoice.EHCInvoice.phName2 = (ClientCase.Client.ClientName ?? "").Trim();
                    invoice.EHCInvoice.phDOB2 = ClientCase.Client.DOB;
                    invoice.EHCInvoice.ClaimantFirstName2 = (ClientCase.Client.first_name ?? "").Trim();
                    invoice.EHCInvoice.ClaimantLastName2 = (ClientCase.Client.last_name ?? "").Trim();
                    invoice.EHCInvoice.ClaimantDOB2 = ClientCase.Client.DOB;
                }
                else
                {
                    if (invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder != "FAMDEP")
                    {
                        invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType = string.Empty;
                    }

                    invoice.EHCInvoice.ClaimantFirstName2 = (SelectedSecondInsurancePolicyInfo.ClaimantFirstName ?? "").Trim();
                    invoice.EHCInvoice.ClaimantLastName2 = (SelectedSecondInsurancePolicyInfo.ClaimantLastName ?? "").Trim();
                    invoice.EHCInvoice.ClaimantDOB2 = SelectedSecondInsurancePolicyInfo.ClaimantDOB;
                    invoice.EHCInvoice.phName2 = (SelectedSecondInsurancePolicyInfo.ClaimantFirstName + " " + SelectedSecondInsurancePolicyInfo.ClaimantLastName).Trim();
                    invoice.EHCInvoice.phDOB2 = SelectedSecondInsurancePolicyInfo.ClaimantDOB;
                }
            }
        }

        /// <summary>
        /// A null plan keeps the stored plan. SelectedServiceRenderedLocation is read without a
        /// check and must be set.
        /// </summary>
        private void SetProvincialMedicalPlan()
        {
            if (SelectedProvincialMedicalPlans != null)
            {
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ProvincialMedicalPlan = SelectedProvincialMedicalPlans.Value;
            }

            this.Invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation = this.SelectedServiceRenderedLocation.Value;
        }

        /// <summary>
        /// Links every real charge to the invoice and provider and writes each one to the database.
        /// It then reloads the invoice's charges and builds one item detail per charge, together
        /// with the rounded invoice totals.
        /// </summary>
        protected void SetNewCopyCharges(InvoceGeneralInfo invoice, eClaimsProviderRegistration provider)
        {
            var invoiceClaimCharges = new ObservableCollection<ClientCaseCharge>();
            int itemOrder;

            // Save new copy of charges
            foreach (ClientCaseCharge item in this.ClientCaseCharges)
            {
                // Placeholders are skipped, so they are never inserted or linked to the invoice.
                if (!item.IsNewEntity)
                {
                    // ChargeDate must have a value. Its time of day is dropped.
                    var chargeDate = item.ChargeDate.Value.Date;
                    item.ChargeDate = chargeDate;
                    item.ItemProviderID = provider.resource_id;
                    item.ItemProviderEHCCode = provider.StaffType.EHCCode;
                    item.ItemProviderCode = provider.StaffType.MVACode;
                    // The display text is the provider name, followed by " - " and the code when
                    // the staff type has one.
                    item.ItemProviderDisplay = !string.IsNullOrEmpty(provider.StaffType.MVACode) ? $"{provider.CompanyOrProviderNameUO} - {provider.StaffType.MVACode}" : $"{provider.CompanyOrProviderNameUO}";

                    item.ItemOccupation = provider.StaffType.Occupation;
                    item.InvoiceID = invoice.InvoiceID;
                    item.BilledToStatus = 1;
                    item.CaseType = CurrentType;
                    // A charge already in the database is updated through its tracked copy, and
                    // all of its columns are saved by a separate context. A charge not found there
                    // is added to DbContext and saved at once, one SaveChanges per charge.
                    if (this.DbContext.ClientCaseCharges.FirstOrDefault(p => p.ChargeID == item.ChargeID) is ClientCaseCharge browseExistingItem)
                    {
                        browseExistingItem.ItemProviderID = provider.resource_id;
                        browseExistingItem.ItemProviderEHCCode = provider.StaffType.EHCCode;
                        browseExistingItem.ItemProviderCode = provider.StaffType.MVACode;
                        browseExistingItem.ItemProviderDisplay = !string.IsNullOrEmpty(browseExistingItem.ItemProviderCode) ? $"{provider.CompanyOrProviderNameUO} - {browseExistingItem.ItemProviderCode}" : $"{provider.CompanyOrProviderNameUO}";

                        browseExistingItem.ChargeDate = chargeDate;
                        browseExistingItem.ItemType = item.ItemType;
                        browseExistingItem.ItemCategory = item.ItemCategory;
                        browseExistingItem.ItemDescription = item.ItemDescription;
                        browseExistingItem.ItemOccupation = provider.StaffType.Occupation;
                        browseExistingItem.InvoiceID = invoice.InvoiceID;
                        browseExistingItem.BilledToStatus = item.BilledToStatus;
                        browseExistingItem.ItemRate = item.ItemRate;
                        browseExistingItem.ItemServiceCode = item.ItemServiceCode;
                        browseExistingItem.ItemMeasure = item.ItemMeasure;
                        browseExistingItem.ItemBaseUnit = item.ItemBaseUnit;
                        browseExistingItem.ItemQty = item.ItemQty;

                        browseExistingItem.ItemTaxID = item.ItemTaxID;
                        browseExistingItem.GST = item.GST;
                        browseExistingItem.PST = item.PST;

                        // The copy is detached from DbContext first because an entity can be
                        // tracked by only one context at a time. Afterwards DbContext no longer
                        // tracks it.
                        using (var otherThreadDbContext = new UniversalCPRContext())
                        {
                            ((IObjectContextAdapter)this.DbContext).ObjectContext.Detach(browseExistingItem);
                            otherThreadDbContext.ClientCaseCharges.Attach(browseExistingItem);
                            otherThreadDbContext.Entry(browseExistingItem).State = EntityState.Modified;
                            otherThreadDbContext.SaveChanges();
                        }

                        invoiceClaimCharges.Add(browseExistingItem);
                    }
                    else
                    {
                        // Insert in invoice
                        DbContext.ClientCaseCharges.Add(item);

                        // Commit changes.
                        DbContext.SaveChanges();
                        invoiceClaimCharges.Add(item);
                    }
                }
            }

            // The displayed list is replaced by the charges the database now links to this
            // invoice. The loop below works from that list, not from the one the user edited.
            this.ClientCaseCharges = new ObservableCollection<ClientCaseCharge>(this.DbContext.ClientCaseCharges.Where(p => p.InvoiceID == invoice.InvoiceID));

            itemOrder = 0;
            double taxesAmount = 0;
            double PSTAmount = 0;
            double invoiceTotal = 0;
            foreach (ClientCaseCharge item in this.ClientCaseCharges)
            {
                if (!item.IsNewEntity)
                {
                    itemOrder++;
                    // Each RecordID is the current database maximum plus the item order, or the item
                    // order when the table is empty. The new details are only added to the invoice and are not saved
                    // inside this loop. That means Max reads the same value on every pass.
                    var itemId = !this.DbContext.InvoiceItemDetails.Any() ? itemOrder : this.DbContext.InvoiceItemDetails.Max(c => c.RecordID) + itemOrder;
                    // For example, with a highest stored RecordID of 500 and three charges, the
                    // details get orders 1, 2 and 3 and RecordIDs 501, 502 and 503. With an empty
                    // table they get 1, 2 and 3.
                    var newItem = this.GetInvoiceItem(item, itemOrder, itemId);
                    invoice.InvoiceItemDetails.Add(newItem);

                    // Null amounts count as zero in the totals.
                    invoiceTotal = invoiceTotal + item.Amount.GetValueOrDefault();
                    taxesAmount = taxesAmount + item.TaxGstAmount.GetValueOrDefault();
                    PSTAmount = PSTAmount + item.TaxPstAmount.GetValueOrDefault();
                }
            }

            // Rounding is away from zero, so a total of 0.125 is stored as 0.13, where rounding to
            // even would give 0.12.
            invoice.InvoiceGST = Math.Round(taxesAmount, 2, MidpointRounding.AwayFromZero);
            invoice.InvoicePST = Math.Round(PSTAmount, 2, MidpointRounding.AwayFromZero);
            invoice.InvoiceTotal = Math.Round(invoiceTotal, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Builds one detail row from a saved charge. InvoiceID.Value throws when the charge has no
        /// invoice, which is why SetNewCopyCharges sets it first. The amount is the pre-tax amount,
        /// the tax rates are carried in GST and PST, and the adjusted taxes start at zero.
        /// </summary>
        private InvoiceItemDetail GetInvoiceItem(ClientCaseCharge charge, int itemOrder, decimal maxRecordId)
        {
            return new InvoiceItemDetail
            {
                RecordID = maxRecordId,
                InvoiceID = charge.InvoiceID.Value,
                ItemDate = charge.ChargeDate,
                ItemID = charge.ItemID,
                ItemCategory = charge.ItemCategory,
                ItemType = charge.ItemType,
                ItemDescription = charge.ItemDescription,
                ItemOrder = itemOrder,
                ItemQty = charge.ItemQty,
                ItemRate = charge.ItemRate,
                ItemAmount = charge.AmountNoTax,
                ItemServiceCode = charge.ItemServiceCode,
                ItemServiceCodeDescription = charge.ItemServiceCodeDescription,
                ItemMeasure = charge.ItemMeasure,
                ItemBaseUnit = charge.ItemBaseUnit,
                ItemOccupation = charge.ItemOccupation,
                ItemProviderID = charge.ItemProviderID,
                ItemProviderCode = charge.ItemProviderCode,
                RefChargeID = charge.ChargeID,
                ReportID = charge.ReportID,
                ItemTaxID = charge.ItemTaxID,
                PST = charge.PST,
                GST = charge.GST,
                aGST = 0,
                aPST = 0,
                ItemPR = "A",
                DeliveryLocationCode = "11",
                DeliveryStatus = UnknownConstant,
                AdjudicationStatus = UnknownConstant,
                LineID = UnknownConstant,
                PaymentRequestId = UnknownConstant
            };
        }

        /// <summary>
        /// Builds the placeholder row: today's date, quantity 1, rate 0, measure "pr" with base
        /// unit 1, no item and zero taxes. IsNewEntity keeps it out of totals and saves until an
        /// item is chosen. Invoice must be set, because its number is copied.
        /// </summary>
        private ClientCaseCharge GetNewCharge(Client_Case clientCase)
        {
            return new ClientCaseCharge
            {
                CaseID = clientCase.CaseID,
                CaseType = CurrentType,
                NotifyChargeDate = DateTime.Now.Date,
                NotifyItemQty = 1,
                NotifyItemRate = 0.00,
                BilledToStatus = 1,
                ItemCategory = "Activity",
                ItemMeasure = "pr",
                NotifyItemMin = 0,
                ItemBaseUnit = 1.00,
                InvoiceID = this.Invoice.InvoiceID,
                SelectedItem = null,
                OHIPServiceLocationIndicator = "",
                OHIPStatus = "0",
                RecordCreationDate = DateTime.Now,
                GST = 0,
                PST = 0,
                IsNewEntity = true
            };
        }

        /// <summary>
        /// Accepts any object. An InvoiceReferral fills the referral fields; anything else,
        /// including the empty string the delete command passes and null, clears all of them,
        /// including the combined name and address.
        /// </summary>
        private void GetReferral(object referral)
        {
            if (referral is InvoiceReferral)
            {
                var invoiceReferral = (InvoiceReferral)referral;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralFistName = (invoiceReferral.ReferralFistName ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralLastName = (invoiceReferral.ReferralLastName ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSolutation = (invoiceReferral.ReferralSolutation ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSpecialty = (invoiceReferral.ReferralSpecialty ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralInitial = (invoiceReferral.ReferralInitial ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralStreet = (invoiceReferral.ReferralStreet ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralCity = (invoiceReferral.ReferralCity ?? "").Trim();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralPostal = (invoiceReferral.ReferralPostal ?? "").Trim(); 
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralProvince = (invoiceReferral.ReferralProvince ?? "").Trim(); 

                // The country is "CANADA" whenever a postal code was given, otherwise empty.
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralCountry = string.IsNullOrEmpty(invoiceReferral.ReferralPostal) ? string.Empty : "CANADA";
                // The combined referral name and address are recomputed from the parts, so these
                // calls must come after every part has been set.
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.GetReferralName();
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.GetReferralAddress();
            }
            else
            {
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralFistName = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralLastName = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSolutation = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSpecialty = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralInitial = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralStreet = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralCity = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralPostal = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralProvince = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralCountry = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralName = string.Empty;
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralAddress = string.Empty;
            }
        }

        /// <summary>
        /// Returns null when Clone yields an object of another type.
        /// </summary>
        protected ClientCaseCharge CloneCharge(ClientCaseCharge charge)
        {
            return charge.Clone() as ClientCaseCharge;
        }

        /// <summary>
        /// Replaces the stored invoice with a copy under the number now on screen. The copy is
        /// taken while Invoice still carries that number, and Invoice is then pointed at the
        /// initial number so that the old row is the one deleted.
        /// </summary>
        private void SaveNewEditedInvoiceGeneralInfo()
        {
            InvoceGeneralInfo newInvoice = this.CloneInvoiceGeneralInfo(Invoice);

            //copy log items
            this.Invoice.InvoiceID = this.InitialInvoiceNumber;

            // Logs are loaded under the initial number and, when the number changed, moved in
            // memory; for example, initial 1001 renamed to 1005 moves each log to 1005.
            // DiscardCurrentInvoice deletes these same rows, and AddRange below inserts them again
            // with the new invoice.
            var logItems = this.DbContext.EClaimsLogs.Where(item => item.InvoiceId == InitialInvoiceNumber && item.DocumentType == "Invoice").ToList();
            if (newInvoice.InvoiceID != this.InitialInvoiceNumber)
            {
                foreach (EClaimsLog item in logItems)
                {
                    item.InvoiceId = newInvoice.InvoiceID;
                }
            }

            // The old invoice is removed and saved, which releases its charges, before
            // SetNewCopyCharges links them to the new invoice.
            this.DiscardCurrentInvoice();
            this.SetNewCopyCharges(newInvoice, this.SelectedProvider);

            // The new invoice and the re-added logs are written by the caller's SaveChanges.
            this.DbContext.InvoceGeneralInfoes.Add(newInvoice);
            this.DbContext.EClaimsLogs.AddRange(logItems);

            // Invoice keeps the same object but now carries the new number. Logs, notices and the
            // submission request use that number.
            this.Invoice.InvoiceID = newInvoice.InvoiceID;
        }

        /// <summary>
        /// Returns false only when a changed invoice number is already taken. Exceptions from the
        /// steps below propagate to the caller.
        /// </summary>
        private bool SaveInvoiceDataToDb(bool isSubmit)
        {
            var invoiceSaved = false;
            // An unchanged number skips this check, since the invoice's own row exists under it. A
            // changed number that is already taken shows an error and stops before anything is
            // written.
            if (this.Invoice.InvoiceID != this.InitialInvoiceNumber)
            {
                if (this.DbContext.InvoceGeneralInfoes.FirstOrDefault(p => p.InvoiceID == this.Invoice.InvoiceID) != null)
                {
                    CommonData.ErrorMessage("This invoice number" + $" ({this.Invoice.InvoiceID}) " + "already exists", "Error");
                    return invoiceSaved;
                }
            }

            // The screen state is copied onto Invoice before the clone is taken, so the clone, its
            // insurance data and its item details reflect the current edits.
            this.SetPayee();
            this.SetProvider();
            this.SetAccidentType();
            this.SetProvincialMedicalPlan();
            this.SetInvoiceComments();
            this.SetTermsAndConditions();
            this.SaveNewEditedInvoiceGeneralInfo();

            // This second SaveChanges commits the new invoice, its details and the re-added logs.
            // The old invoice was already deleted by an earlier SaveChanges.
            this.DbContext.SaveChanges();
            invoiceSaved = true;
            // Only a new claim sends the charges-invoiced notice, under the number the invoice
            // carries now.
            if (this._isNew)
            {
                SendAboutChargesIsInvoiced(this.DbContext, this.Invoice.InvoiceID);
            }

            return invoiceSaved;
        }

        /// <summary>
        /// Adds a placeholder only while real charges number fewer than MaxItems. Existing
        /// placeholders are not counted, so each call can add another one.
        /// </summary>
        protected void AddNewCharge()
        {
            if (ClientCaseCharges.Count(item => !item.IsNewEntity) < MaxItems)
            {
                ClientCaseCharges.Add(GetNewCharge(ClientCase));
            }
        }

        /// <summary>
        /// Builds untracked copies of the general, EHC and eClaims rows under the invoice's current
        /// number. The edit date is set to today and chkDisplayClaimantInfo is forced to 1.
        /// </summary>
        private InvoceGeneralInfo CloneInvoiceGeneralInfo(InvoceGeneralInfo invoice)
        {
            InvoceGeneralInfo result = new InvoceGeneralInfo
            {
                InvoiceID = invoice.InvoiceID,
                Version = invoice.Version,
                InvoiceType = invoice.InvoiceType,
                InvoiceDate = invoice.InvoiceDate,
                InvoiceStatus = invoice.InvoiceStatus,
                InvoiceSentDate = invoice.InvoiceSentDate,
                InvoiceEditDate = DateTime.Now.Date,
                CaseID = invoice.CaseID,
                Client_Case = invoice.Client_Case,
                AcknowledgementErrorCode = invoice.AcknowledgementErrorCode,
                PaymentRequestUid = invoice.PaymentRequestUid,
                AdjudicationStatus = invoice.AdjudicationStatus,
                DeliveryStatus = invoice.DeliveryStatus,
                AdjudicatorsInvoiceReferenceId = invoice.AdjudicatorsInvoiceReferenceId,
                ConfirmationNumber = invoice.ConfirmationNumber,
                chkShowProviders = invoice.chkShowProviders,
                InvoiceTotal = invoice.InvoiceTotal,
                InvoiceGST = invoice.InvoiceGST,
                InvoicePST = invoice.InvoicePST,
                InvoiceComments = invoice.InvoiceComments,
                chkDisplayClaimantInfo = 1,
                BatchNo = invoice.BatchNo,
                eClaimsBatchNo = invoice.eClaimsBatchNo,
            };

            EHCInvoice invoiceProperties = new EHCInvoice
            {
                InvoiceID = invoice.InvoiceID,
                TPID = invoice.EHCInvoice.TPID,
                TPName = invoice.EHCInvoice.TPName,
                BillTo = invoice.EHCInvoice.BillTo,
                PGroupNo = invoice.EHCInvoice.PGroupNo,
                IDCertNo = invoice.EHCInvoice.IDCertNo,
                ClaimantInitial = invoice.EHCInvoice.ClaimantInitial,
                eClaimsEHC1PatientId = invoice.EHCInvoice.eClaimsEHC1PatientId,
                phIsSame = invoice.EHCInvoice.phIsSame,
                phName = invoice.EHCInvoice.phName,
                phDOB = invoice.EHCInvoice.phDOB,
                ClaimantFirstName = invoice.EHCInvoice.ClaimantFirstName,
                ClaimantLastName = invoice.EHCInvoice.ClaimantLastName,
                ClaimantDOB = invoice.EHCInvoice.ClaimantDOB,
                TPID2 = invoice.EHCInvoice.TPID2,
                TPName2 = invoice.EHCInvoice.TPName2,
                PGroupNo2 = invoice.EHCInvoice.PGroupNo2,
                IDCertNo2 = invoice.EHCInvoice.IDCertNo2,
                phIsSame2 = invoice.EHCInvoice.phIsSame2,
                ClaimantFirstName2 = invoice.EHCInvoice.ClaimantFirstName2,
                ClaimantLastName2 = invoice.EHCInvoice.ClaimantLastName2,
                ClaimantDOB2 = invoice.EHCInvoice.ClaimantDOB2,
                ClaimantInitial2 = invoice.EHCInvoice.ClaimantInitial2,
                eClaimsEHC2PatientId = invoice.EHCInvoice.eClaimsEHC2PatientId,
                phName2 = invoice.EHCInvoice.phName2,
                phDOB2 = invoice.EHCInvoice.phDOB2,
                AProviderName = invoice.EHCInvoice.AProviderName,
                AProviderID = invoice.EHCInvoice.AProviderID,
                ANumber = invoice.EHCInvoice.ANumber,
                AOccupation = invoice.EHCInvoice.AOccupation,
                AType = invoice.EHCInvoice.AType,
                Comments = invoice.EHCInvoice.Comments
            };

            // The accident type and date of loss are kept only when NotifyIsResultOfAccident is
            // true; otherwise both are null.
            EClaimsEHCInvoice eClaimInvoiceProperties = new EClaimsEHCInvoice
            {
                InvoiceID = invoice.InvoiceID,
                InvoiceDate = invoice.EHCInvoice.EClaimsEHCInvoice.InvoiceDate,
                InvoiceSentDate = invoice.EHCInvoice.EClaimsEHCInvoice.InvoiceSentDate,
                IsParsed = invoice.EHCInvoice.EClaimsEHCInvoice.IsParsed,
                PolicyType = invoice.EHCInvoice.EClaimsEHCInvoice.PolicyType,
                NotifyIsResultOfAccident = invoice.EHCInvoice.EClaimsEHCInvoice.NotifyIsResultOfAccident,
                AccidentType = invoice.EHCInvoice.EClaimsEHCInvoice.NotifyIsResultOfAccident ? invoice.EHCInvoice.EClaimsEHCInvoice.AccidentType : null,
                ProvincialMedicalPlan = invoice.EHCInvoice.EClaimsEHCInvoice.ProvincialMedicalPlan,
                ServiceRenderedLocation = invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation,
                IsResultOfAccident = invoice.EHCInvoice.EClaimsEHCInvoice.IsResultOfAccident,
                DateOfLoss = invoice.EHCInvoice.EClaimsEHCInvoice.NotifyIsResultOfAccident ? invoice.EHCInvoice.EClaimsEHCInvoice.DateOfLoss : null,
                ReferralFistName = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralFistName,
                ReferralLastName = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralLastName,
                ReferralStreet = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralStreet,
                ReferralCity = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralCity,
                ReferralPostal = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralPostal,
                ReferralProvince = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralProvince,
                ReferralCountry = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralCountry,
                ReferralSolutation = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSolutation,
                ReferralInitial = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralInitial,
                ReferralSpecialty = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSpecialty,
                ReferralName = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralName,
                ReferralAddress = invoice.EHCInvoice.EClaimsEHCInvoice.ReferralAddress,
                PayeeType = invoice.EHCInvoice.EClaimsEHCInvoice.PayeeType,
                PayeeFistName = invoice.EHCInvoice.EClaimsEHCInvoice.PayeeFistName,
                PayeeLastName = invoice.EHCInvoice.EClaimsEHCInvoice.PayeeLastName,
                PayeeInitial = invoice.EHCInvoice.EClaimsEHCInvoice.PayeeInitial,
                PayeeCity = invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity,
                PayeeStreet = invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet,
                PayeePostal = invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal,
                PayeeProvince = invoice.EHCInvoice.EClaimsEHCInvoice.PayeeProvince,
                PayeeCountry = invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCountry,
                PayeePhone = invoice.EHCInvoice.EClaimsEHCInvoice.PayeePhone,
                PayeeEmail = invoice.EHCInvoice.EClaimsEHCInvoice.PayeeEmail,
                EHC1RelationshipToPolicyHolder = invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder,
                EHC1PersonalRelationshipType = invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType,
                EHC2RelationshipToPolicyHolder = invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder,
                EHC2PersonalRelationshipType = invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType,
                ProviderRegistrationId = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderRegistrationId,
                ProviderFistName = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderFistName,
                ProviderLastName = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLastName,
                ProviderSpecialty = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderSpecialty,

                ProviderCity = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderCity,
                ProviderStreet = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderStreet,
                ProviderPostal = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPostal,
                ProviderProvince = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderProvince,
                ProviderCountry = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderCountry,
                ProviderPIN = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPIN,
                ProviderWIN = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderWIN,
                ProviderLicensingBodyId = invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLicensingBodyId,
                MessageId = invoice.EHCInvoice.EClaimsEHCInvoice.MessageId,
                PredAdjudicatedResultsIdentifierOID = invoice.EHCInvoice.EClaimsEHCInvoice.PredAdjudicatedResultsIdentifierOID,
                PredAdjudicatedResultsIdentifierEXT = invoice.EHCInvoice.EClaimsEHCInvoice.PredAdjudicatedResultsIdentifierEXT,
                PredId = invoice.EHCInvoice.EClaimsEHCInvoice.PredId,
                IsTermsAndConditionsAccepted = invoice.EHCInvoice.EClaimsEHCInvoice.IsTermsAndConditionsAccepted
            };

            invoiceProperties.EClaimsEHCInvoice = eClaimInvoiceProperties;
            result.EHCInvoice = invoiceProperties;

            // Starts empty. SetNewCopyCharges adds one detail per real charge.
            result.InvoiceItemDetails = new HashSet<InvoiceItemDetail>();

            // Insurance data is taken again from the screen selections and overwrites the values
            // copied above.
            this.SetInsuranceCompanyToInvoice(result);

            return result;
        }

        /// <summary>
        /// Releases every charge on screen that exists in the database back to unbilled, deletes
        /// this invoice's "Invoice" logs and the invoice row, and saves at once.
        /// </summary>
        private void DiscardCurrentInvoice()
        {
            var charges = ClientCaseCharges.Select(charge => charge.ChargeID).ToList();

            var existingCharges = this.DbContext.ClientCaseCharges.Where(charge => charges.Contains(charge.ChargeID)).ToList();
            foreach (ClientCaseCharge clientCaseCharge in existingCharges)
            {
                clientCaseCharge.InvoiceID = null;
                clientCaseCharge.BilledToStatus = 0;
            }

            var logItems = this.DbContext.EClaimsLogs.Where(item => item.InvoiceId == Invoice.InvoiceID && item.DocumentType == "Invoice").ToList();
            DbContext.EClaimsLogs.RemoveRange(logItems);

            DbContext.InvoceGeneralInfoes.Remove(Invoice);
            this.DbContext.SaveChanges();
        }

        public override void DeleteChargeCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The confirmation is asked before the argument is checked, so saying yes on a
            // placeholder row still changes nothing.
            bool removeChargeConfirmation = CommonData.Confirm("Are you sure you want to remove this billing item from the list?", "Remove billing item");
            if (!removeChargeConfirmation)
            {
                return;
            }

            var clickedClientCaseCharge = e.Argument as ClientCaseCharge;
            if (clickedClientCaseCharge == null)
            {
                return;
            }

            if (clickedClientCaseCharge.IsNewEntity)
            {
                return;
            }

            // A stored charge is released in the database straight away, through a second context,
            // without waiting for the invoice to be saved. It is detached first for the same
            // one-context rule as in SetNewCopyCharges.
            if (this.DbContext.ClientCaseCharges.FirstOrDefault(p => p.ChargeID == clickedClientCaseCharge.ChargeID) is ClientCaseCharge browseExistingItem)
            {
                browseExistingItem.BilledToStatus = 0;
                browseExistingItem.InvoiceID = null;
                using (var otherThreadDbContext = new UniversalCPRContext())
                {
                    ((IObjectContextAdapter)this.DbContext).ObjectContext.Detach(browseExistingItem);
                    otherThreadDbContext.ClientCaseCharges.Attach(browseExistingItem);
                    otherThreadDbContext.Entry(browseExistingItem).State = EntityState.Modified;
                    otherThreadDbContext.SaveChanges();
                }
            }

            ClientCaseCharges.Remove(clickedClientCaseCharge);

            // A placeholder is added back when the list is empty, or when none is present and
            // fewer than MaxItems rows remain. For example, deleting one of MaxItems real charges
            // leaves MaxItems−1 rows and adds a placeholder.
            if (!ClientCaseCharges.Any() || (ClientCaseCharges.Any(i => i.IsNewEntity) == false && ClientCaseCharges.Count < this.MaxItems))
            {
                ClientCaseCharges.Add(GetNewCharge(ClientCase));
            }

            this.RefreshBilledChargesInformation();
            this.RefreshUnbilledChargesInformation();
        }

        /// <summary>
        /// Inserts a charge passed as the argument and selects it. When the limit is reached, it
        /// adds the limit notice to ErrorInfo instead.
        /// </summary>
        public override void AddChargeCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var newCharge = e.Argument as ClientCaseCharge;
            if (newCharge == null)
            {
                return;
            }

            int invoicedChargeNumber = ClientCaseCharges.Count(item => !item.IsNewEntity);
            // The new charge is inserted right after the real charges, so the placeholder stays
            // last. If MaxItems were 3 and two real charges existed, the placeholder at index 2
            // would be removed and the new charge would take that index.
            if (invoicedChargeNumber < this.MaxItems)
            {
                if (invoicedChargeNumber == this.MaxItems - 1)
                {
                    ClientCaseCharges.RemoveAt(invoicedChargeNumber);
                }

                ClientCaseCharges.Insert(invoicedChargeNumber, newCharge);
                this.SelectedClientCaseCharge = newCharge;
                this.RefreshBilledChargesInformation();
                return;
            }

            // At the limit the notice is added once. Repeated attempts find it in ErrorInfo and do
            // not add it again.
            var noticeText = "The system must allow to submit between 1 and 31 claim details in a given invoice request.";
            if (string.IsNullOrEmpty(this.ErrorInfo))
            {
                this.ErrorInfo = noticeText;
                return;
            }

            if (!this.ErrorInfo.Contains(noticeText))
            {
                this.ErrorInfo += "\n" + noticeText;
            }
        }

        private void PreviewAndTransferChargesCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Charges on screen with a positive ChargeID, together with the current count of real
            // charges, are passed to the dialog along with the case, type and provider.
            List<decimal> visibleInvoiceChargesIds = ClientCaseCharges.Where(p => p.ChargeID > decimal.Zero).Select(p => p.ChargeID).ToList();
            int invoicedChargeNumber = ClientCaseCharges.Count(item => !item.IsNewEntity);

            var dialog = new UnbilledChargesDialog(Invoice.CaseID, CurrentType, SelectedProvider, invoicedChargeNumber, visibleInvoiceChargesIds) { Owner = OwnerWindow };
            dialog.ShowDialog();

            // A null or empty result means no charge was transferred, so only the unbilled text is
            // refreshed.
            if (dialog.Result.Value == null || !dialog.Result.Value.Any())
            {
                // Nothing was tranfered
                this.RefreshUnbilledChargesInformation();
                return;
            }

            // Chosen charges are linked to this invoice and saved at once in a separate context.
            // Minutes are rebuilt from the base unit; for example, "hr" with base unit 0.5 gives
            // 30.
            using (var dbContext = new UniversalCPRContext())
            {
                foreach (ClientCaseCharge charge in dialog.Result.Value)
                {
                    charge.InvoiceID = Invoice.InvoiceID;
                    charge.BilledToStatus = 1;
                    charge.IsTransfered = true;
                    charge.NotifyItemMin = charge.ItemMeasure == "hr" ? (int)Math.Round((charge.ItemBaseUnit ?? 0) * 60, MidpointRounding.ToEven) : 0;

                    dbContext.ClientCaseCharges.Attach(charge);
                    dbContext.Entry(charge).State = EntityState.Modified;
                }

                dbContext.SaveChanges();
            }

            dialog.Dispose();
            // The placeholder is removed so that the transferred charges are appended before a
            // fresh one at the end.
            var emptyCharge = ClientCaseCharges.FirstOrDefault(charge => charge.IsNewEntity);

            if (emptyCharge != null)
            {
                ClientCaseCharges.Remove(emptyCharge);
            }

            // With no provider selected, the dialog result's Key chooses one from Providers by Id.
            if (SelectedProvider == null)
            {
                SelectedProvider = Providers.FirstOrDefault(provider => provider.Id == dialog.Result.Key);
            }

            // Charges are appended newest first.
            foreach (ClientCaseCharge charge in dialog.Result.Value.OrderByDescending(item => item.ChargeDate))
            {
                charge.IsSelected = false;

                if (Items.FirstOrDefault(item => item.ItemId == charge.ItemID) != null)
                {
                    charge.SelectedItem = Items.FirstOrDefault(item => item.ItemId == charge.ItemID);
                }

                // Unlike the item handler, an empty filtered code list also falls back to
                // ServiceCodes here. An unmatched code clears the code text.
                charge.SelectedServiceCode = charge.IsActivity ? (this.ServiceCodesService != null && this.ServiceCodesService.Any() ? this.ServiceCodesService : this.ServiceCodes).FirstOrDefault(code => code.ServiceCode1 == charge.NotifyItemServiceCode)
                    : (this.ServiceCodesProduct != null && this.ServiceCodesProduct.Any() ? this.ServiceCodesProduct : this.ServiceCodes).FirstOrDefault(code => code.ServiceCode1 == charge.NotifyItemServiceCode);
                if (charge.SelectedServiceCode == null)
                {
                    charge.NotifyItemServiceCode = string.Empty;
                }

                // With Taxes loaded, an unknown tax code clears the rates and the code. When Taxes
                // is null, the charge keeps its stored tax data.
                if (this.Taxes != null)
                {
                    charge.SelectedTax = this.Taxes.FirstOrDefault(tax => tax.TaxCode == charge.NotifyItemTaxId);

                    if (charge.SelectedTax == null)
                    {
                        charge.NotifyGst = 0;
                        charge.NotifyPst = 0;
                        charge.NotifyItemTaxId = string.Empty;
                    }
                }

                ClientCaseCharges.Add(charge);
            }

            // A placeholder is added back only if real charges remain under MaxItems.
            if (!ClientCaseCharges.Any(charge => charge.IsNewEntity))
            {
                AddNewCharge();
            }

            this.RefreshBilledChargesInformation();
            this.RefreshUnbilledChargesInformation();
        }

        private void AddReferralCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var dialog = new AddReferralDialog { Owner = OwnerWindow };
            dialog.ShowDialog();

            if (dialog.Result != null)
            {
                GetReferral(dialog.Result);
            }
        }

        /// <summary>
        /// Passing an empty string sends GetReferral to its clearing branch.
        /// </summary>
        private void DeleteReferralCommand_Executed(object sender, DoWorkEventArgs e)
        {
            GetReferral(string.Empty);
        }

        private void EditReferralCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var invoiceReferral = new InvoiceReferral
            {
                ReferralSpecialty = this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSpecialty,
                ReferralSolutation = this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSolutation,
                ReferralFistName = this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralFistName,
                ReferralLastName = this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralLastName,
                ReferralInitial = this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralInitial,
                ReferralCity = this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralCity,
                ReferralStreet = this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralStreet,
                ReferralProvince = this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralProvince,
                ReferralPostal = this.Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralPostal
            };

            var dialog = new EditReferralDialog(invoiceReferral) { Owner = OwnerWindow };
            dialog.ShowDialog();
            // The result is applied only when the dialog returns a different object from the one
            // passed in. A null result counts as different and clears every referral field.
            if ((object)dialog.Result != invoiceReferral)
            {
                GetReferral(dialog.Result);
            }
        }

        private void SelectProviderCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var selectProviderDialog = new SelectProviderDialog(this.Providers, null) { Owner = OwnerWindow };
            selectProviderDialog.ShowDialog();

            if (selectProviderDialog.Result == null)
            {
                return;
            }

            // The chosen provider is looked up again in Providers by Id. A placeholder row is then
            // added without the MaxItems check that AddNewCharge makes.
            SelectedProvider = Providers.FirstOrDefault(provider => provider.Id == selectProviderDialog.Result.Id);
            ClientCaseCharges.Add(this.GetNewCharge(ClientCase));
        }

        private void ChangeProviderCommand_Executed(object sender, DoWorkEventArgs e)
        {
            SelectProviderDialog selectProviderDialog = new SelectProviderDialog(this.Providers, SelectedProvider) { Owner = OwnerWindow };
            selectProviderDialog.ShowDialog();
            // Cancelling or picking the current provider does nothing. SelectedProvider must be
            // non-null here.
            if (selectProviderDialog.Result == null || this.SelectedProvider.Id == selectProviderDialog.Result.Id)
            {
                return;
            }

            // Confirmation is asked only when real charges exist, since those are the ones whose
            // provider changes.
            if (ClientCaseCharges.Count(item => !item.IsNewEntity) > 0 && !CommonData.Confirm("If you continue, the provider for listed billing items will be changed. Are you sure you want to change the provider?", "Change provider"))
            {
                return;
            }

            // The dialog's object is assigned directly, unlike SelectProviderCommand_Executed,
            // which looks it up in Providers.
            SelectedProvider = selectProviderDialog.Result;
        }

        private void AddPayeeAddressCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var dialog = new AddAddressDialog { Owner = OwnerWindow };
            dialog.ShowDialog();

            if (dialog.Result == null)
            {
                return;
            }

            GetPayeeAddress(dialog.Result);
        }

        private void DeletePayeeAddressCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Passes an empty string instead of an address.
            GetPayeeAddress(string.Empty);
        }

        /// <summary>
        /// SelectedPayee must be a PolicyHolderPayee here, because each field is read through that
        /// cast.
        /// </summary>
        private void EditPayeeAddressCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var address = new Address
            {
                Street = ((PolicyHolderPayee)this.SelectedPayee).Address,
                City = ((PolicyHolderPayee)this.SelectedPayee).City,
                Province = ((PolicyHolderPayee)this.SelectedPayee).Province,
                Postal = ((PolicyHolderPayee)this.SelectedPayee).PostalCode,
            };

            var dialog = new EditAddressDialog(address) { Owner = OwnerWindow };
            dialog.ShowDialog();

            if (dialog.Result == null)
            {
                return;
            }

            GetPayeeAddress(dialog.Result);
        }

        /// <summary>
        /// async void, so exceptions are caught inside and the caller cannot await the result. The
        /// order is validation, terms, save, request, then a view swap.
        /// </summary>
        private async void SubmitCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // IsSubmitPressed is set before validation runs. OwnerWindow must implement
            // IValidationGroupContainer.
            this.IsSubmitPressed = true;
            ValidationManager.ValidateAll(((IValidationGroupContainer)this.OwnerWindow).ValidationGroup);
            if (this.NoErrors == false)
            {
                return;
            }

            // Submission cannot go ahead without acceptance. Declining the dialog returns before
            // any save.
            if (!this.IsTermsAndConditionsAccepted)
            {
                var dialog = new TermsAndConditionsDialog(this.IsTermsAndConditionsReadOnly, false, "ACCEPT AND SUBMIT", "DON'T SUBMIT") { Owner = OwnerWindow };
                dialog.ShowDialog();

                if (dialog.Result)
                {
                    this.IsTermsAndConditionsAccepted = true;
                }
                else
                {
                    return;
                }
            }

            
            // The busy state is restored in finally, including after a failed save or an
            // exception.
            var lastState = State;
            State = ViewModelState.busy;

            try
            {
                this.ChargesValidationError = String.Empty;
                this.SubmittionErrors = String.Empty;

                // The message ID is created once and kept, so a later submission reuses the same
                // uppercase GUID.
                if (String.IsNullOrEmpty(this.Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId))
                {
                    this.Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId = Guid.NewGuid().ToString().ToUpper();
                }

                // The sent date is set before the save, so it is stored with the invoice.
                this.Invoice.EHCInvoice.EClaimsEHCInvoice.InvoiceSentDate = DateTime.Now;
                var messageId = this.Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId;

                // False means a changed invoice number was already taken. The error has already
                // been shown, so nothing is sent.
                if (!this.SaveInvoiceDataToDb(true))
                {
                    return;
                }

                // Execution continues on this thread after the awaited request completes.
                RequestCommand result = await ViewModelRequest.Request<RequestCommand>(OwnerWindow, SubmissionProgressDialog.Headings.submission, Invoice.InvoiceID, messageId, null);

                this.GeneralLogCategory = GeneralLogManager.LogCategories.UserAction | GeneralLogManager.LogCategories.Success;
                this.LogManager.AddItemToLog("InvoceGeneralInfo", $"{this.Invoice.InvoiceID}", this.GeneralLogCategory, eClaim.Models.EClaimCommandsModel.NewClaimName, string.Format("Claim No {0} is {1}", this.Invoice.InvoiceID, this.LogAction));

                StringBuilder resultErrorSb = new StringBuilder();
                resultErrorSb.Append(result.SubmittionErrors);
                resultErrorSb.Append(result.ChannelError);
                resultErrorSb.Append(result.ExceptionMessage);
                // The three error fields are joined without separators and trimmed, so an
                // all-empty result passes an empty string. This call then replaces the window's
                // view model.
                this.ProcessingRequestCommand(result.InvoiceId, resultErrorSb.ToString().Trim());

                (this.OwnerWindow.OwnerModule?.CurrentViewModel as global::Client.Base.ViewModels.Interfaces.IRefreshable)?.ExternalRefreshCommand?.Execute(null);
            }
            catch (Exception exception)
            {
                CommonData.ErrorMessage(exception);
            }
            finally
            {
                this.State = lastState;
            }
        }

        /// <summary>
        /// Reads the delivery status the request left and hands the window to the matching view
        /// model under a new lock, then disposes this view model.
        /// </summary>
        protected void ProcessingRequestCommand(double invoiceId, string submissionError)
        {
            using (var dbContext = new UniversalCPRContext())
            {
                // A fresh context reads the stored row, not the copy this view model holds.
                var eClaimsInvoice = dbContext.EClaimsEHCInvoices.Find(invoiceId);
                // When the row is missing, only the message is shown. The lock and the current
                // view model stay as they are.
                if (eClaimsInvoice == null)
                {
                    MessageBox.Show("Error. invoice not found");
                    return;
                }

                // Unlock all locked items
                this.Locker.Unlock();

                // The old locks are released before a new locker is made. Statuses that lead to
                // the edit or preview views lock the claim again in that mode.
                UniversalCommunications.Locking.Locker locker = TableOfContentsViewModel.CreateLocker();
                this.Notify(this.NotifyCommand);

                // A null or empty status opens the editable claim view. "Submission Failed" and
                // "Void" open the claim preview. Any other status opens the response preview,
                // without locking it here.
                switch (eClaimsInvoice.DeliveryStatus)
                {
                    case "":
                    case null:
                        {
                            // Lock again in submiited mode.
                            TableOfContentsViewModel.Lock(locker, CommonData.CreateDocumentId("Claim", string.Format("{0}", eClaimsInvoice.InvoiceID)), true);

                            this.OwnerWindow.ViewModel = new EClaimEditViewModel(this.OwnerWindow, this.TableOfContentViewModelManager, eClaimsInvoice.InvoiceID, InOtherThread, submissionError) { Locker = locker };
                            break;
                        }

                    case "Submission Failed":
                    case "Void":
                        {
                            // Lock again in submiited mode.
                            TableOfContentsViewModel.Lock(locker, CommonData.CreateDocumentId("Claim", string.Format("{0}", eClaimsInvoice.InvoiceID)), true);

                            this.OwnerWindow.ViewModel = new EclaimPreviewViewModel(this.OwnerWindow, this.TableOfContentViewModelManager, eClaimsInvoice.InvoiceID, InOtherThread, submissionError) { Locker = locker };
                            break;
                        }

                    default:
                        {
                            this.OwnerWindow.ViewModel = new EResponsePreviewViewModel(this.OwnerWindow, this.TableOfContentViewModelManager, eClaimsInvoice.ResponseMessageId, eClaimsInvoice.InvoiceID, true);
                            break;
                        }
                }

                // The window now holds another view model, so this one must not be used after this
                // call.
                this.Dispose();
            }
        }

        /// <summary>
        /// The same hand-over as after a submission, except that it always opens the claim preview
        /// and always locks it.
        /// </summary>
        protected void ProcessingVoidRequestCommand(double invoiceId, string submissionError)
        {
            using (var dbContext = new UniversalCPRContext())
            {
                var eClaimsInvoice = dbContext.EClaimsEHCInvoices.Find(invoiceId);
                if (eClaimsInvoice == null)
                {
                    MessageBox.Show("Error. invoice not found");
                    return;
                }

                // A status other than "Void" shows the error, and the preview still opens
                // afterwards.
                if (eClaimsInvoice.DeliveryStatus != "Void")
                {
                    MessageBox.Show("Invoice is failed to void. " + submissionError);
                }

                // Unlock all locked items
                this.Locker.Unlock();

                // Lock again.
                UniversalCommunications.Locking.Locker locker = TableOfContentsViewModel.CreateLocker();
                this.Notify(this.NotifyCommand);
                TableOfContentsViewModel.Lock(locker, CommonData.CreateDocumentId("Claim", string.Format("{0}", eClaimsInvoice.InvoiceID)), true);

                this.OwnerWindow.ViewModel = new EclaimPreviewViewModel(this.OwnerWindow, this.TableOfContentViewModelManager, eClaimsInvoice.InvoiceID, InOtherThread, submissionError) { Locker = locker };
                this.Dispose();
            }
        }

        /// <summary>
        /// Saves a draft. On success it marks the draft state, writes both log entries, notifies
        /// and closes the window. On failure it restores the state.
        /// </summary>
        protected override void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            ViewModelState lastState = this.State;
            this.State = ViewModelState.busy;

            try
            {
                // The busy state is not restored on success, because the window closes. A taken
                // invoice number, or an exception, restores it.
                if (this.SaveInvoiceDataToDb(false))
                {
                    this.IsSaveAsDraftOrDiscard = true;

                    this.SaveToLog("Invoice", this.Invoice.InvoiceID, LogOperationName, "Draft", null, null);
                    this.LogManager.AddItemToLog("InvoceGeneralInfo", $"{this.Invoice.InvoiceID}", this.GeneralLogCategory, eClaim.Models.EClaimCommandsModel.NewClaimName, string.Format("Claim No {0} is {1}", this.Invoice.InvoiceID, this.LogAction));

                    this.Notify(this.NotifyCommand);

                    OwnerWindow.Close();
                }
                else
                {
                    this.State = lastState;
                }
            }
            catch (Exception exception)
            {
                this.State = lastState;
                CommonData.ErrorMessage(exception);
            }
        }
    }
}
