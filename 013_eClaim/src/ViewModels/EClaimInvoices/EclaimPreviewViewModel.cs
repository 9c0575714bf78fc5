/*
 * Shows one saved e-claim invoice in read-only form and offers the follow-up actions on it.
 * OnRefresh reads the invoice, its case and its charges from DbContext on a background task, then
 * switches to the Dispatcher to fill the view-model properties. Setting DeliveryStatus makes its
 * property callback work out the void, resubmit and void-status flags. Those flags, the user's
 * eClaims role and IsOnlyPreview then decide which header commands are shown. The command handlers
 * send nullify, resubmit or restore-response requests through ViewModelRequest and keep State busy
 * while they wait. They also open the EOB preview in its own window, or reset the invoice to draft
 * and put an edit view model into the same window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Client.Base.Extensions;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.Windows;
using CustomElements;
using CustomElements.Commands;
using eClaim.Models;
using eClaim.Requests;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using GeneralLogInfrastructure;
using System.Data.Entity;
using System.Data;
using Stimulsoft.Report;
using Veldenia.Models;
using UniversalCommunications.Locking;
using UniversalCommunications.Notifications;
using UniversalInfrastructure.Communication.EClaimsProcess;
using WPFCustomMessageBox;
using eClaim.Dialogs;
using static GeneralLogInfrastructure.GeneralLogManager;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Read-only preview view model for a single invoice, found by the id given to the constructor;
    /// the editable form is EClaimEditViewModel, which the convert-to-draft action switches to.
    /// </summary>
    public class EclaimPreviewViewModel : EClaimViewModel
    {

        /// <summary>
        /// Delivery statuses for which voiding is never offered; the DeliveryStatus callback checks
        /// this list before it looks at the sent date.
        /// </summary>
        static readonly List<string> StatusesNotForVoid = new List<string> { "Void", "Submission Failed" };

        #region Dependency Properties

        public static readonly DependencyProperty PayeeNameProperty = DependencyProperty.Register("PayeeName", typeof(string), typeof(EclaimPreviewViewModel));

        public static readonly DependencyProperty PayeeAddressProperty = DependencyProperty.Register("PayeeAddress", typeof(string), typeof(EclaimPreviewViewModel));

        /// <summary>
        /// The change callback recomputes IsResubmitAllowed, IsStatusVoid and IsVoidCommandAllowed
        /// from the new status, and it reads vm.Invoice, so Invoice must be assigned before
        /// DeliveryStatus is set, as OnRefresh does.
        /// </summary>
        public static readonly DependencyProperty DeliveryStatusProperty = DependencyProperty.Register("DeliveryStatus", typeof(string), typeof(EclaimPreviewViewModel), new PropertyMetadata(delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null status, or an owner of another type, leaves all three flags as they were.
            if (!(d is EclaimPreviewViewModel vm) || e.NewValue == null)
            {
                return;
            }
            // Resubmitting is allowed only for the exact string "Submission Failed"; the
            // comparison is ordinal and case-sensitive.
            vm.IsResubmitAllowed = (string)e.NewValue == "Submission Failed";
            vm.IsStatusVoid = (string)e.NewValue == "Void";
            // "Void" and "Submission Failed" turn voiding off no matter what the sent date is.
            if (StatusesNotForVoid.Contains((string)e.NewValue))
            {
                vm.IsVoidCommandAllowed = false;
                return;
            }
            // For any other status, voiding is allowed only when the invoice has no sent date or
            // was sent on today's local date. For example, a claim sent yesterday gets false,
            // while one sent earlier today, or never sent, gets true.
            if (!vm.Invoice.InvoiceSentDate.HasValue || vm.Invoice.InvoiceSentDate.Value.Date == DateTime.Now.Date)
            {
                vm.IsVoidCommandAllowed = true;
                return;
            }
            vm.IsVoidCommandAllowed = false;
        }));

        public static readonly DependencyProperty IsVoidCommandAllowedProperty = DependencyProperty.Register("IsVoidCommandAllowed", typeof(bool), typeof(EclaimPreviewViewModel));

        public static readonly DependencyProperty IsResubmitAllowedProperty = DependencyProperty.Register("IsResubmitAllowed", typeof(bool), typeof(EclaimPreviewViewModel));

        public static readonly DependencyProperty IsStatusVoidProperty = DependencyProperty.Register("IsStatusVoid", typeof(bool), typeof(EclaimPreviewViewModel));

        public static readonly DependencyProperty BillInfoReadOnlyProperty = DependencyProperty.Register("BillInfoReadOnly", typeof(BillInfoReadOnlyViewModel<AbstractEclaimViewModel>), typeof(EclaimPreviewViewModel));

        public static readonly DependencyProperty MedicalPlanInfoReadOnlyProperty = DependencyProperty.Register("MedicalPlanInfoReadOnly", typeof(MedicalPlanInfoReadOnlyViewModel<AbstractEclaimViewModel>), typeof(EclaimPreviewViewModel));

        public static readonly DependencyProperty PayeeInfoReadOnlyProperty = DependencyProperty.Register("PayeeInfoReadOnly", typeof(PayeeInfoReadOnlyViewModel<AbstractEclaimViewModel>), typeof(EclaimPreviewViewModel));

        public static readonly DependencyProperty BillingItemsInfoReadOnlyProperty = DependencyProperty.Register("BillingItemsInfoReadOnly", typeof(BillingItemsInfoReadOnlyViewModel<AbstractEclaimViewModel>), typeof(EclaimPreviewViewModel));
        #endregion

        #region Constructor
        /// <summary>
        /// Takes the invoice id to show, whether the window is preview-only (which hides the
        /// actions that change data), and a submission error text to show at first.
        /// </summary>
        public EclaimPreviewViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, double invoiceId, bool isOnlyPreview = false, string submitValidError = "") : base(ownerWindow, tableOfContentViewModelViewManager, forNewObject: false)
        {
            IsOnlyPreview = isOnlyPreview;
            TemplatesResourceDictionary = "EClaimInvoices/EclaimPreviewView.xaml";
            ViewTemplate = "EclaimPreviewViewTemplate";
            SubmittionErrors = submitValidError;
            _invoiceId = invoiceId;
            IsTermsAndConditionsReadOnly = true;
            WindowTitle = "Claim " + CommonData.LoggedInInformation;
            // Each read-only section view model gets this instance as its parent, so all of them
            // work on the same data.
            PolicyInfoReadOnly = new PolicyInfoReadOnlyViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            ClientInfo = new ClientInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            BillInfoReadOnly = new BillInfoReadOnlyViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            MedicalPlanInfoReadOnly = new MedicalPlanInfoReadOnlyViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            PayeeInfoReadOnly = new PayeeInfoReadOnlyViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            BillingItemsInfoReadOnly = new BillingItemsInfoReadOnlyViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            // The handlers are wired before Refresh runs; OnRefresh later decides which of these
            // commands go into HeaderPanelCommands.
            VoidCommand.Executed += VoidCommand_Executed;
            PreviewEOBCommand.Executed += PreviewEOBCommand_Executed;
            ResubmitCommand.Executed += ResubmitCommand_Executed;
            ConvertVoidToDraftCommand.Executed += ConvertVoidToDraftCommand_Executed;
            RestoreResponseCommand.Executed += RestoreResponseCommand_Executed;
            // The notification is keyed by a new GUID and the claim's InvoceGeneralInfo/PaperWork
            // channel, and it is sent after a claim is converted back to draft.
            NotifyCommand = new NotificationCommand(Guid.NewGuid().ToString(), EClaimCommandsModel.NewClaimName + "-InvoceGeneralInfo/PaperWork", Environment.MachineName, CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            this.InvolveModificationListener();

            // Called last, once the templates, sub view models and command handlers are all in
            // place.
            Refresh(SearchObject);
        }



        #endregion

        /// <summary>
        /// Id of the invoice to load, fixed at construction; OnRefresh filters both the invoice and
        /// its charges by it.
        /// </summary>
        private readonly double _invoiceId;

        #region Dependency Properties

        /// <summary>
        /// Payee name
        /// </summary>
        public string PayeeName
        {
            get => (string)GetValue(PayeeNameProperty);
            set
            {
                SetValue(PayeeNameProperty, value);
            }
        }

        /// <summary>
        /// Payee address
        /// </summary>
        public string PayeeAddress
        {
            get => (string)GetValue(PayeeAddressProperty);
            set
            {
                SetValue(PayeeAddressProperty, value);
            }
        }

        /// <summary>
        /// DeliveryStatus
        /// </summary>
        public string DeliveryStatus
        {
            get => (string)GetValue(DeliveryStatusProperty);
            set
            {
                // WPF runs DeliveryStatusProperty's change callback only when the new value
                // differs from the current one, so setting the same status again does not
                // recompute the flags.
                SetValue(DeliveryStatusProperty, value);
            }
        }

        /// <summary>
        /// IsVoidCommandAllowed
        /// </summary>
        public bool IsVoidCommandAllowed
        {
            get => (bool)GetValue(IsVoidCommandAllowedProperty);
            set
            {
                SetValue(IsVoidCommandAllowedProperty, value);
            }
        }

        /// <summary>
        /// IsResubmitAllowed
        /// </summary>
        public bool IsResubmitAllowed
        {
            get => (bool)GetValue(IsResubmitAllowedProperty);
            set
            {
                SetValue(IsResubmitAllowedProperty, value);
            }
        }

        /// <summary>
        /// IsStatusVoid
        /// </summary>
        public bool IsStatusVoid
        {
            get => (bool)GetValue(IsStatusVoidProperty);
            set
            {
                SetValue(IsStatusVoidProperty, value);
            }
        }

        /// <summary>
        /// Bill Info Read Only View Model
        /// </summary>
        public BillInfoReadOnlyViewModel<AbstractEclaimViewModel> BillInfoReadOnly
        {
            get => (BillInfoReadOnlyViewModel<AbstractEclaimViewModel>)GetValue(BillInfoReadOnlyProperty);
            set
            {
                SetValue(BillInfoReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// Medical Plan Info Read Only View Model
        /// </summary>
        public MedicalPlanInfoReadOnlyViewModel<AbstractEclaimViewModel> MedicalPlanInfoReadOnly
        {
            get => (MedicalPlanInfoReadOnlyViewModel<AbstractEclaimViewModel>)GetValue(MedicalPlanInfoReadOnlyProperty);
            set
            {
                SetValue(MedicalPlanInfoReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// Payee Info Read Only View Model
        /// </summary>
        public PayeeInfoReadOnlyViewModel<AbstractEclaimViewModel> PayeeInfoReadOnly
        {
            get => (PayeeInfoReadOnlyViewModel<AbstractEclaimViewModel>)GetValue(PayeeInfoReadOnlyProperty);
            set
            {
                SetValue(PayeeInfoReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// Billing Items Info Read Only View Model
        /// </summary>
        public BillingItemsInfoReadOnlyViewModel<AbstractEclaimViewModel> BillingItemsInfoReadOnly
        {
            get => (BillingItemsInfoReadOnlyViewModel<AbstractEclaimViewModel>)GetValue(BillingItemsInfoReadOnlyProperty);
            set
            {
                SetValue(BillingItemsInfoReadOnlyProperty, value);
            }
        }
        #endregion


        public const string PaymentEventTypeNew = "NEW";
        public const string PaymentEventTypeEdit = "EDIT";
        public const string PaymentEventTypeDeleted = "DELETED";
        

        /// <summary>
        /// refreshes
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        protected override async Task<Exception> OnRefresh(object search)
        {
            // Holds any exception from the background query so it can be returned instead of
            // thrown; the Task<Exception> result is how failures reach the caller.
            Exception exception = null;
            // The queries run on a thread-pool task so the UI thread is not blocked while EF loads
            // the invoice and its case.
            var task = new Task(() =>
            {
                try
                {
                    var context = DbContext;
                    // Disposing is checked between queries so the load stops quietly if the view
                    // model is closed partway through; in that case nothing is assigned and null
                    // is returned.
                    if (context.Disposing)
                    {
                        return;
                    }
                    // If no invoice has this id, the method returns early and the view keeps its
                    // empty state without reporting an error.
                    var invoice = context.InvoceGeneralInfoes.FirstOrDefault((InvoceGeneralInfo inv) => inv.InvoiceID == _invoiceId);
                    if (invoice == null)
                    {
                        return;
                    }
                    if (context.Disposing)
                    {
                        return;
                    }
                    var cl_case = context.Client_Case.Find(invoice.CaseID);
                    if (context.Disposing)
                    {
                        return;
                    }
                    // This is only a query here. It is run when ToList is called inside the
                    // Dispatcher callback, so the charges are actually read on the UI thread.
                    var charges = context.ClientCaseCharges.Where((ClientCaseCharge charge) => charge.InvoiceID == _invoiceId);
                    if (context.Disposing)
                    {
                        return;
                    }
                    // BeginInvoke queues the assignments to the UI thread, which is needed because
                    // the dependency properties are owned by the Dispatcher. It does not wait, so
                    // the task ends before this delegate runs, and exceptions thrown inside it are
                    // not stored in exception.
                    Dispatcher.BeginInvoke(new Action<Client_Case, InvoceGeneralInfo, IEnumerable<ClientCaseCharge>>(delegate (Client_Case clcaseArg, InvoceGeneralInfo invoiceArg, IEnumerable<ClientCaseCharge> chargesArg)
                    {
                        ClientCase = clcaseArg;
                        Invoice = invoiceArg;
                        // EHCInvoice and EClaimsEHCInvoice are dereferenced without null checks
                        // here and below, so the invoice must have both related records.
                        ReferenceToPredId = invoice.EHCInvoice.EClaimsEHCInvoice.PredId;
                        DeliveryStatus = invoiceArg.EHCInvoice.EClaimsEHCInvoice.DeliveryStatus;
                        InvoiceComments = ((string.IsNullOrEmpty(invoiceArg.EHCInvoice?.Comments)) ? string.Empty : invoiceArg.EHCInvoice.Comments);
                        // Comments are shown in edit mode only when the invoice already has
                        // comment text.
                        IsInvoiceCommentsInEditMode = !string.IsNullOrEmpty(invoiceArg.EHCInvoice?.Comments);
                        SelectedProviderRegistrationInformation = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderFistName + " " + Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLastName + " (" + Invoice.EHCInvoice.AType + "), College Registration # " + Invoice.EHCInvoice.ANumber;
                        // An empty plan code shows the description of the first plan constant.
                        // Otherwise the text is "Provincial Medical Plan is " followed by the
                        // matching constant's description; a code with no matching constant would
                        // make FirstOrDefault return null.
                        MedicalPlanValue = (string.IsNullOrEmpty(Invoice.EHCInvoice.EClaimsEHCInvoice.ProvincialMedicalPlan) ? ProvincialMedicalPlans.FirstOrDefault().Description : ("Provincial Medical Plan is " + ProvincialMedicalPlans.FirstOrDefault((EClaimsConstant item) => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.ProvincialMedicalPlan).Description));
                        // The accident sentence is built only when IsResultOfAccident is set, with
                        // the date formatted as, for example, "Mon, Mar 4, 2024.", and ends with a
                        // trailing space.
                        ResultOfAccident = (Invoice.EHCInvoice.EClaimsEHCInvoice.IsResultOfAccident ? ("The expenses are the result of " + Invoice.EHCInvoice.EClaimsEHCInvoice.AccidentType + " accident with date of loss on " + $"{Invoice.EHCInvoice.EClaimsEHCInvoice.DateOfLoss:ddd, MMM d, yyyy}." + " ") : string.Empty);
                        ClientCaseCharges = new ObservableCollection<ClientCaseCharge>(chargesArg.ToList());
                        foreach (var item in ClientCaseCharges)
                        {
                            // ItemBaseUnit is multiplied by 60 and rounded to even, for example
                            // 1.25 gives 75 and 0.5 gives 30. NotifyItemMin keeps that minute
                            // count only for items measured in "hr" and is 0 for every other
                            // measure.
                            double itemMin = Math.Round(item.ItemBaseUnit.GetValueOrDefault() * 60, MidpointRounding.ToEven);
                            item.NotifyItemMin = ((item.ItemMeasure == "hr") ? ((int)itemMin) : 0);
                        }
                        // SetSelectedProp reads Invoice, so it has to run after Invoice is
                        // assigned above.
                        SetSelectedProp();
                        
                        RefreshBilledChargesInformation();

                        //Setting header commands
                        HeaderPanelCommands.Clear();

                        //Void
                        if (CommonData.eClaimsUserRole.VoidClaim && IsVoidCommandAllowed && !IsOnlyPreview)
                        {
                            HeaderPanelCommands.Add(VoidCommand);
                        }
                        //Audit LOG
                        if (CommonData.eClaimsUserRole.PreviewDocumentAuditLog)
                        {
                            HeaderPanelCommands.Add(ViewLogCommand);
                        }
                        //ConvertVoidToDraftCommand
                        if (CommonData.eClaimsUserRole.CreateClaim && !IsOnlyPreview)
                        {
                            HeaderPanelCommands.Add(ConvertVoidToDraftCommand);
                        }

                        //Resubmit
                        if (CommonData.eClaimsUserRole.SubmitClaim && IsResubmitAllowed && Invoice.EHCInvoice.EClaimsEHCInvoice.IsParsed && !IsOnlyPreview)
                        {
                            HeaderPanelCommands.Add(ResubmitCommand);
                        }
                        //PreviewEOB
                        if (DeliveryStatus != "Void" && DeliveryStatus != "Submission Failed")
                        {
                            HeaderPanelCommands.Add(PreviewEOBCommand);
                        }
                        //RestoreResponseCommand
                        if (!Invoice.EHCInvoice.EClaimsEHCInvoice.IsParsed && DeliveryStatus == "Submission Failed" && !IsOnlyPreview)
                        {
                            HeaderPanelCommands.Add(RestoreResponseCommand);
                        }

                        HeaderTitle = "Claim for " + ClientCase?.Client?.ClientName;
                        // The pred id is added after the command's current name, separated by a
                        // space.
                        ShowPredCommand.Name = string.Format("{0} {1}", ShowPredCommand.Name, ReferenceToPredId);
                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                    }), cl_case, invoice, charges);
                }
                catch (Exception e)
                {
                    exception = e;
                }
            });
            task.Start();
            // WhenAny waits for the task without rethrowing, and any failure from the query phase
            // has already been stored in exception.
            await Task.WhenAny(task);
            return exception;
        }




        /// <summary>
        /// Void command
        /// </summary>
        /// <param name="sender"> sender</param>
        /// <param name="e"> e</param>
        private async void VoidCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The dialog is modal, and a null Result means the user cancelled it, so nothing is
            // sent.
            var reason = new VoidDialog()
            {
                Owner = OwnerWindow
            };
            reason.ShowDialog();
            if (reason.Result == null)
            {
                return;
            }
            // The earlier State is saved so the finally block can restore it whatever the request
            // outcome.
            var stateHolder = State;
            State = ViewModelState.busy;
            try
            {
                SubmittionErrors = string.Empty;
                // A nullify message id is created only once, as an upper-case GUID, and saved
                // right away. A later void attempt on the same invoice reuses the stored id.
                if (string.IsNullOrEmpty(Invoice.EHCInvoice.EClaimsEHCInvoice.NullifyMessageId))
                {
                    var ehcInvoice = DbContext.EClaimsEHCInvoices.Find(Invoice.InvoiceID);
                    if (ehcInvoice != null)
                    {
                        ehcInvoice.NullifyMessageId = Guid.NewGuid().ToString().ToUpper();
                        DbContext.SaveChanges();
                    }
                }
                var nullifyMessageGuid = Invoice.EHCInvoice.EClaimsEHCInvoice.NullifyMessageId;
                
                // Sends the nullify request with the invoice id, the message id and the reason
                // chosen in the dialog, while a submission progress dialog is shown in the owner
                // window.
                var response = await ViewModelRequest.Request<NullifyRequestCommand>((SeparateWindow)OwnerWindow, SubmissionProgressDialog.Headings.submission, Invoice.InvoiceID, nullifyMessageGuid, reason.Result);

                // The three error texts are joined with no separator; an empty result after
                // joining counts as success for the log message.
                var errors = new StringBuilder();
                errors.Append(response.SubmittionErrors);
                errors.Append(response.ChannelError);
                errors.Append(response.ExceptionMessage);
                GeneralLogCategory = LogCategories.AddNew;
                LogManager.AddItemToLog("InvoceGeneralInfo", $"{Invoice.InvoiceID}", GeneralLogCategory, EClaimCommandsModel.NewClaimName, (string.IsNullOrEmpty(errors.ToString()) ? $"Claim No {Invoice.InvoiceID} is voided" : $"Claim No {Invoice.InvoiceID} is failed to void"));
                // The joined errors are trimmed, so an error text made only of whitespace reaches
                // the processing step as empty.
                ProcessingVoidRequestCommand(response.InvoiceId, errors.ToString().Trim());

            }
            catch (Exception ex)
            {
                // Any exception, including one from the database save, is shown to the user and
                // not rethrown, because an async void handler has no caller that could catch it.
                CommonData.ErrorMessage(ex, 5);
            }
            finally
            {
                State = stateHolder;
            }
        }

        /// <summary>
        /// Preview EOB command
        /// </summary>
        /// <param name="sender"> sender</param>
        /// <param name="e"> e</param>
        private void PreviewEOBCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Opens a separate non-modal window for the EOB response that belongs to this
            // invoice's ResponseMessageId.
            var eobPreview = OwnerWindow.CreateSeparateWindow(window =>
            {
                return new EResponsePreviewViewModel(window, TableOfContentViewModelManager, Invoice.EHCInvoice.EClaimsEHCInvoice.ResponseMessageId, Invoice.InvoiceID, isInvoice: true);
            });
            eobPreview.Show();          
        }

        /// <summary>
        /// ResubmitCommand.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private async void ResubmitCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var stateHolder = State;
            State = ViewModelState.busy;
            try
            {
                // Resends the claim using its existing MessageId, not a new one.
                var response = await ViewModelRequest.Request<RequestCommand>((SeparateWindow)OwnerWindow, SubmissionProgressDialog.Headings.restoring, Invoice.InvoiceID, Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId);
                // This log entry is written before the response errors are looked at, so its text
                // is the same whether or not errors came back.
                LogManager.AddItemToLog("InvoceGeneralInfo", $"{Invoice.InvoiceID}", LogCategories.AddNew, EClaimCommandsModel.NewClaimName, $"Claim No {Invoice.InvoiceID} is resubmitted");
                var errors = new StringBuilder();
                errors.Append(response.SubmittionErrors);
                errors.Append(response.ChannelError);
                errors.Append(response.ExceptionMessage);
                // The response's invoice id and the trimmed, joined errors are passed on to the
                // shared processing method.
                ProcessingRequestCommand(response.InvoiceId, errors.ToString().Trim());
            }
            catch (Exception ex)
            {
                State = stateHolder;
                CommonData.ErrorMessage(ex, 5);
            }
            finally
            {
                State = stateHolder;
            }
        }


        private void SetSelectedProp()
        {           
            // When the stored service location code matches none of the options, the default
            // location is selected.
            SelectedServiceRenderedLocation = ServiceRenderedLocations.FirstOrDefault(item => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation) ?? ServiceRenderedLocations.FirstOrDefault(Items => Items.Value == DedaultServiceRenderedLocation);
            IsTermsAndConditionsAccepted = Invoice.EHCInvoice.EClaimsEHCInvoice.IsTermsAndConditionsAccepted;
            // The payee address has two lines: the street, or an empty line, then "City, Postal
            // Country". AppendLine ends each line with a newline.
            StringBuilder address = new StringBuilder();
            address.AppendLine(Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet ?? "");
            address.AppendLine(Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity + ", " + Invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal + " " + Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCountry);
            PayeeName = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeFistName + " " + Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeLastName;
            PayeeAddress = address.ToString();

            // The primary insurer object is always replaced, but it is filled only when TPName is
            // not empty, so an invoice without a primary insurer shows a blank object.
            SelectedFirstInsurancePolicyInfo = new InsurancePolicyInfo();
            if (!string.IsNullOrEmpty(Invoice.EHCInvoice.TPName))
            {
                SelectedFirstInsurancePolicyInfo.Title = "Primary Insurer";

                SelectedFirstInsurancePolicyInfo.TPName = Invoice.EHCInvoice.TPName;
                SelectedFirstInsurancePolicyInfo.PGroupNo = Invoice.EHCInvoice.PGroupNo;
                SelectedFirstInsurancePolicyInfo.IDCertNo = Invoice.EHCInvoice.IDCertNo;
                SelectedFirstInsurancePolicyInfo.ClaimantInitial = Invoice.EHCInvoice.ClaimantInitial;
                SelectedFirstInsurancePolicyInfo.PatientId = Invoice.EHCInvoice.eClaimsEHC1PatientId;
                SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault((EClaimsConstant item) => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder);
                SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType =
                    PersonalRelationshipTypeList.FirstOrDefault((EClaimsConstant item) =>
                        item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType);
                SelectedFirstInsurancePolicyInfo.phIsSame = Invoice.EHCInvoice.phIsSame;
                SelectedFirstInsurancePolicyInfo.ClaimantFirstName = Invoice.EHCInvoice.ClaimantFirstName;
                SelectedFirstInsurancePolicyInfo.ClaimantLastName = Invoice.EHCInvoice.ClaimantLastName;
                SelectedFirstInsurancePolicyInfo.ClaimantDOB = Invoice.EHCInvoice.ClaimantDOB;
            }
            // The secondary insurer object is created only when TPName2 is set. Otherwise
            // SelectedSecondInsurancePolicyInfo keeps whatever value it already had.
            if (!string.IsNullOrEmpty(Invoice.EHCInvoice.TPName2))
            {
                SelectedSecondInsurancePolicyInfo = new InsurancePolicyInfo();
                SelectedSecondInsurancePolicyInfo.Title = "Secondary Insurer";

                SelectedSecondInsurancePolicyInfo.TPName = Invoice.EHCInvoice.TPName2;
                SelectedSecondInsurancePolicyInfo.PGroupNo = Invoice.EHCInvoice.PGroupNo2;
                SelectedSecondInsurancePolicyInfo.IDCertNo = Invoice.EHCInvoice.IDCertNo2;
                SelectedSecondInsurancePolicyInfo.phIsSame = Invoice.EHCInvoice.phIsSame2;
                SelectedSecondInsurancePolicyInfo.ClaimantFirstName = Invoice.EHCInvoice.ClaimantFirstName2;
                SelectedSecondInsurancePolicyInfo.ClaimantLastName = Invoice.EHCInvoice.ClaimantLastName2;
                SelectedSecondInsurancePolicyInfo.ClaimantDOB = Invoice.EHCInvoice.ClaimantDOB2;
                SelectedSecondInsurancePolicyInfo.ClaimantInitial = Invoice.EHCInvoice.ClaimantInitial2;

                SelectedSecondInsurancePolicyInfo.PatientId = Invoice.EHCInvoice.eClaimsEHC2PatientId;
                SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault((EClaimsConstant item) => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder);
                SelectedSecondInsurancePolicyInfo.SelectedPersonalRelationshipType =
                    PersonalRelationshipTypeList.FirstOrDefault((EClaimsConstant item) =>
                        item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType);
                SelectedSecondInsurancePolicyInfo.ClaimantFirstName = Invoice.EHCInvoice.ClaimantFirstName2;
                SelectedSecondInsurancePolicyInfo.ClaimantLastName = Invoice.EHCInvoice.ClaimantLastName2;
                SelectedSecondInsurancePolicyInfo.ClaimantDOB = Invoice.EHCInvoice.ClaimantDOB2;
            }
        }


        /// <summary>
        /// Convert To draft command
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">e</param>
        private void ConvertVoidToDraftCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Converting a voided claim needs no confirmation. Any other status asks first,
            // because the payments linked to the claim are deleted or reduced.
            if (DeliveryStatus != "Void")
            {
                if (!CommonData.Confirm("This action may cause irreversible consequences." + Environment.NewLine + "USE AT YOUR OWN RISK." + Environment.NewLine + "All payments related to this claim will be deleted." + Environment.NewLine + "Are you sure you want to force Status Change?", ""))
                {
                    return;
                }
            }
            // The invoice is loaded again through DbContext so the changes below are tracked and
            // saved on that context.
            var invoice = DbContext.InvoceGeneralInfoes.Find(Invoice.InvoiceID);
            if (invoice == null)
            {
                return;
            }
            // Status 0, an empty delivery status and cleared message, sent, reply and approved
            // values put the invoice back to an unsent draft.
            invoice.InvoiceStatus = 0;
            invoice.EHCInvoice.EClaimsEHCInvoice.DeliveryStatus = "";
            invoice.EHCInvoice.EClaimsEHCInvoice.MessageId = null;
            invoice.EHCInvoice.EClaimsEHCInvoice.NullifyMessageId = null;
            invoice.EHCInvoice.EClaimsEHCInvoice.ResponseMessageId = null;
            invoice.InvoiceSentDate = null;
            invoice.InvoiceReplyDate = null;
            invoice.ApprovedAmt = null;

            //Removing Old Payment from System
            var paidRelations = DbContext.PaidInvoiceRelations.Where(item => item.InvoiceID == invoice.InvoiceID);
            // Payments left with nothing are deleted, and payments that still have money for other
            // invoices are only reduced; both lists are logged below.
            var paymentsToDelete = new List<PaymentInfo>();
            var paymentsToEdit = new List<PaymentInfo>();
            var invoiceItemsDistibutedAmounts =  DbContext.InvoiceItemDistributePayments.Where(item => item.InvoiceID == invoice.InvoiceID).ToList();
            foreach (var relation in paidRelations)
            {
                var invoicePayment = relation.PaymentInfo.PmtAmount;
                var paidAmount = relation.PaidAmount;
                // Takes this invoice's share off the payment. For example, a payment of 150 with
                // 100 paid to this invoice drops to 50.
                relation.PaymentInfo.PmtAmount = invoicePayment - paidAmount;
                // A payment is deleted only when it has no relation to another invoice and its
                // amount reaches exactly 0. For example, 100 paid entirely to this invoice becomes
                // 0 and is removed, while a payment that still has 50 for another invoice is kept
                // and logged as edited.
                if (relation.PaymentInfo.PaidInvoiceRelations.Any(item => item != relation) == false && relation.PaymentInfo.PmtAmount == 0)
                {
                    paymentsToDelete.Add(relation.PaymentInfo);
                    continue;
                }
                paymentsToEdit.Add(relation.PaymentInfo);
            }
            // Removes the invoice's payment links and item distributions together with the emptied
            // payments, so no link is left pointing at a deleted payment.
            DbContext.PaidInvoiceRelations.RemoveRange(paidRelations);
            DbContext.PaymentInfoes.RemoveRange(paymentsToDelete);
            DbContext.InvoiceItemDistributePayments.RemoveRange(invoiceItemsDistibutedAmounts);
            //Aplying delete from system
            if (paymentsToDelete.Any())
            {
                //Logging
                EClaimsLog deleteLog = new EClaimsLog
                {
                    Name = "Payment",
                    What = "Payment deleted",
                    DocumentType = "Invoice",
                    InvoiceId = invoice.InvoiceID,
                    When = DateTime.Now,
                    Who = "System",
                    ErrorDescription = "Payment Ids: [" + string.Join(", ", paymentsToDelete.Select(item => item.PaymentID.ToString())) + "]"
                };
                DbContext.EClaimsLogs.Add(deleteLog);
            }
            //Aplying Edit to system
            if (paymentsToEdit.Any())
            {
                //Logging
                EClaimsLog editLog = new EClaimsLog
                {
                    Name = "Payment",
                    What = "Payment edited",
                    DocumentType = "Invoice",
                    InvoiceId = invoice.InvoiceID,
                    When = DateTime.Now,
                    Who = "System",
                    ErrorDescription = "Payment Ids: [" + string.Join(", ", paymentsToEdit.Select(item => item.PaymentID.ToString())) + "]"
                };
                DbContext.EClaimsLogs.Add(editLog);
            }

            // One SaveChanges writes the invoice reset, the payment changes and both log rows
            // together.
            DbContext.SaveChanges();
            // Notifies other clients that this claim changed, using the command created in the
            // constructor.
            this.Notify(NotifyCommand);
            SaveToLog("Invoice", invoice.InvoiceID, "Modified", "Draft");
            GeneralLogCategory = LogCategories.Modified;
            LogManager.AddItemToLog("InvoceGeneralInfo", $"{Invoice.InvoiceID}", GeneralLogCategory, EClaimCommandsModel.NewClaimName, $"Claim No {Invoice.InvoiceID} is {LogAction}");
            // The lock held by this preview is released and a new lock is taken on the claim's
            // document id. The new lock goes to the edit view model that replaces this one in the
            // same window.
            Locker.Unlock();
            var locker = CreateLocker();
            Lock(locker, CommonData.CreateDocumentId("Claim", $"{invoice.InvoiceID}"));
            ((SeparateWindow)OwnerWindow).ViewModel = new EClaimEditViewModel(OwnerWindow, TableOfContentViewModelManager, invoice.InvoiceID)
            {
                Locker = locker
            };
            // Dispose is called last, after the window's ViewModel has been switched to the edit
            // view model.
            Dispose();
        }



        /// <summary>
        /// RestoreResponseCommand_Executed.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private async void RestoreResponseCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // State is set to busy while the restore request is waiting and is put back in
            // finally.
            var stateHolder = State;
            State = ViewModelState.busy;
            try
            {
                // Asks for the stored response again using the claim's original MessageId; the
                // null-conditional operators pass null if the related records are missing.
                var response = await ViewModelRequest.Request<RestoreResponseCommand>((SeparateWindow)OwnerWindow, SubmissionProgressDialog.Headings.restoring, Invoice.InvoiceID, Invoice.EHCInvoice?.EClaimsEHCInvoice?.MessageId);
                GeneralLogCategory = LogCategories.Add;
                var errors = new StringBuilder();
                errors.Append(response.SubmittionErrors);
                errors.Append(response.ChannelError);
                errors.Append(response.ExceptionMessage);
                // Success is judged from the joined errors after trimming, and the log text
                // changes to "is not" when any error text remains.
                var logMessage = string.IsNullOrEmpty(errors.ToString()?.Trim()) ? $"Claim No {Invoice.InvoiceID} is {LogAction}" : $"Claim No {Invoice.InvoiceID} is not {LogAction}";
                LogManager.AddItemToLog("InvoceGeneralInfo", $"{Invoice.InvoiceID}", GeneralLogCategory, EClaimCommandsModel.NewClaimName,logMessage);
                ProcessingRequestCommand(response.InvoiceId, errors.ToString().Trim());

            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, 5);
            }
            finally
            {
                State = stateHolder;
            }
        }
    }
}
