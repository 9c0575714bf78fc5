/*
 * Loads one existing eClaim invoice into an editing view model so the user can change it, save it
 * as a draft, submit it or discard the changes. The constructor builds the section view models,
 * which all share this instance, and chooses header commands from the user's role and the preview
 * flag. OnRefresh reads lookup lists, the invoice, its case and its charges on a worker task, then
 * passes them to the UI thread. There the collections are filled before SetSelectedProp maps the
 * stored invoice values onto the form selections. The charge IDs found at load time let OnDiscard
 * put charges back as they were, and IsSaveAsDraftOrDiscard decides whether closing the window
 * asks for confirmation.
 */
using Client.Base.Models;
using Client.Base.ViewModels;
using CustomElements.Commands;
using eClaim.Models;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;
using UniversalCommunications.Notifications;
using Window = System.Windows.Window;
using UniversalCommunications;
using System.Collections.ObjectModel;
using System.Data.Entity.Validation;
using GeneralLogInfrastructure;

namespace eClaim.ViewModels.EClaimInvoices
{
  using CommonData = eClaim.Resources.CommonData;
    public class EClaimEditViewModel : EClaimViewModel
    {
        /// <summary>
        /// Key of the invoice being edited. OnRefresh compares it with InvoiceID on both the
        /// invoice row and the charge rows.
        /// </summary>
        private readonly double _invoiceId;

        /// <summary>
        /// Charge IDs that were on the invoice when it was loaded, filled in OnRefresh. OnDiscard
        /// uses them to tell original charges from ones added during editing.
        /// </summary>
        public List<decimal> ChargesBakUpIds=new List<decimal>();

        /// <summary>
        /// When isOnlyPreview is true, the save-draft and submit commands are left out.
        /// submitValidError is kept in SubmittionErrors.
        /// </summary>
        public EClaimEditViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, double invoceId, bool isOnlyPreview = false, string submitValidError=""):base(ownerWindow, tableOfContentViewModelViewManager,false)
        {
            IsOnlyPreview = isOnlyPreview;
            LogOperationName = "Modified";
            GeneralLogCategory = GeneralLogManager.LogCategories.Change;
            _invoiceId = invoceId;
            SubmittionErrors = submitValidError;
            // Each section view model gets this instance, so all sections read and change the same
            // invoice state. BillInfo also gets the invoice key.
            BillInfo = new BillInfoViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this, _invoiceId);
            PolicyInfo = new PolicyInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
         
            ClientInfo = new ClientInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            MedicalPlanInfo = new MedicalPlanInfoViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this);
            PayeeInfo = new PayeeInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            BillingItemsInfo = new BillingItemsInfoViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this);
            ChangeBillingItem = new ChangeBillingItemViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this);

            WindowTitle = "Edit Claim " + CommonData.LoggedInInformation;
            TemplatesResourceDictionary = "EClaimInvoices/EclaimEditView.xaml";
            ViewTemplate = "EclaimEditViewTemplate";
            DiscardCommand.Name = "Discard changes";
            if (CommonData.eClaimsUserRole.PreviewDocumentAuditLog)
            {
                HeaderPanelCommands.Add(ViewLogCommand);
            }
            HeaderPanelCommands.Add(DiscardCommand);
            // Without the save-draft command there is nothing to save, so IsSaveAsDraftOrDiscard
            // is set at once and OnOwnerWindowClosing lets the window close without asking.
            if (CommonData.eClaimsUserRole.CreateClaim && !isOnlyPreview)
            {
                HeaderPanelCommands.Add(SaveDraftCommand);
            }
            else
            {
                IsSaveAsDraftOrDiscard = true;
            }
            // Submit is offered only to roles with SubmitClaim, and never in preview mode.
            if (CommonData.eClaimsUserRole.SubmitClaim && !isOnlyPreview)
            {
                HeaderPanelCommands.Add(SubmitCommand);
            }

            NotifyCommand = new NotificationCommand(Guid.NewGuid().ToString(), EClaimCommandsModel.NewClaimName + "-InvoceGeneralInfo/PaperWork", Environment.MachineName, CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            this.InvolveModificationListener();
            // The section view models, commands and templates are all set up before this refresh
            // call.
            this.Refresh(SearchObject);
        }

       
        /// <summary>
        /// Copies stored invoice values onto the selections the form binds to. It runs on the UI
        /// thread from OnRefresh, only after Items, Taxes, PayeeList, the insurance lists and
        /// ClientCaseCharges are filled, because every lookup here searches those collections. A
        /// stored value with no match leaves that selection null.
        /// </summary>
        private void SetSelectedProp()
        {
            // If the stored location has no match, the default location is chosen instead, so an
            // unknown or empty value still shows a selection.
            SelectedServiceRenderedLocation = ServiceRenderedLocations.FirstOrDefault(item => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation) ?? ServiceRenderedLocations.FirstOrDefault(items => items.Value == DedaultServiceRenderedLocation);
            IsTermsAndConditionsAccepted = Invoice.EHCInvoice.EClaimsEHCInvoice.IsTermsAndConditionsAccepted;
            // An empty stored accident type leaves SelectedAccidentType unchanged, so no lookup
            // with an empty key is made.
            if (!string.IsNullOrEmpty(Invoice.EHCInvoice.EClaimsEHCInvoice.AccidentType))
            {
                SelectedAccidentType = AccidentTypes.FirstOrDefault((item) => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.AccidentType);
            }

            SelectedProvincialMedicalPlans = ProvincialMedicalPlans.FirstOrDefault((p) => p.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.ProvincialMedicalPlan);
            SelectedFirstInsurancePolicyInfo = new InsurancePolicyInfo();

            foreach (var item in ClientCaseCharges)
            {
                item.SelectedItem = Items.FirstOrDefault(i => i.ItemId == item.ItemID);
                // The base unit is in hours and is turned into whole minutes, with midpoint values
                // rounded to even. For example, 1.5 gives 90 and 0.25 gives 15, while a null unit
                // gives 0. Only items measured in "hr" keep this value; every other item gets 0.
                var totalMinutes = Math.Round((item.ItemBaseUnit ?? 0) * 60, MidpointRounding.ToEven);
                item.NotifyItemMin = item.ItemMeasure == "hr" ? (int)totalMinutes : 0;
                item.SelectedTax = Taxes.FirstOrDefault(tax => tax.TaxCode == item.ItemTaxID);
            }
            SelectedFirstInsurancePolicyInfo = new InsurancePolicyInfo();
            // A first policy counts as present when TPName is set. Its company is searched only
            // among RegisteredInsuranceList, the eClaims-enabled companies.
            if (!string.IsNullOrEmpty(Invoice.EHCInvoice.TPName))
            {
                SelectedFirstInsurancePolicyInfo.TPID = Invoice.EHCInvoice.TPID;
                SelectedFirstInsurancePolicyInfo.TPName = Invoice.EHCInvoice.TPName;
                SelectedFirstInsurancePolicyInfo.PGroupNo = Invoice.EHCInvoice.PGroupNo;
                SelectedFirstInsurancePolicyInfo.IDCertNo = Invoice.EHCInvoice.IDCertNo;
                SelectedFirstInsurancePolicyInfo.ClaimantInitial = Invoice.EHCInvoice.ClaimantInitial;
                SelectedFirstInsurancePolicyInfo.PatientId = Invoice.EHCInvoice.eClaimsEHC1PatientId;
                SelectedFirstInsuranceCompany =
                    RegisteredInsuranceList.FirstOrDefault(insurance =>
                        insurance.TPID == Invoice.EHCInvoice.TPID);
                SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault(item => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder);

                SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType = PersonalRelationshipTypeList.FirstOrDefault(item => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType);

                SelectedFirstInsurancePolicyInfo.phIsSame = Invoice.EHCInvoice.phIsSame;
                SelectedFirstInsurancePolicyInfo.ClaimantFirstName = Invoice.EHCInvoice.ClaimantFirstName;
                SelectedFirstInsurancePolicyInfo.ClaimantLastName = Invoice.EHCInvoice.ClaimantLastName;
                SelectedFirstInsurancePolicyInfo.ClaimantDOB = Invoice.EHCInvoice.ClaimantDOB;
            }
            else
            {
                // With no stored first policy, the first insurance section opens in search mode so
                // that a company can be picked.
                IsFistInsuranceInSearchMode = true;
            }
            // The payee is matched by PayeeType against PayeeList, which OnRefresh fills with at
            // most the business center.
            var payee = PayeeList.FirstOrDefault(companyOrProvider => companyOrProvider.PayeeType == Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeType);
            // A policy-holder payee has its address fields overwritten from the invoice, and the
            // combined address text is rebuilt before the payee is selected. This changes the
            // object held in PayeeList itself.
            if (payee is PolicyHolderPayee)
            {
                var policyHolderPayee = payee as PolicyHolderPayee;
                policyHolderPayee.Address = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet;
                policyHolderPayee.City = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity;
                policyHolderPayee.Country = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCountry;
                policyHolderPayee.PostalCode = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal;
                policyHolderPayee.Province = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeProvince;
                policyHolderPayee.GetFullAddressPhoneEmail();
                SelectedPayee = policyHolderPayee;
            }
            else
            {
                SelectedPayee = payee;
            }
            // The second policy is loaded only when TPName2 is set. Otherwise
            // SelectedSecondInsurancePolicyInfo is not assigned here.
            if (!string.IsNullOrEmpty(Invoice.EHCInvoice.TPName2))
            {
                SelectedSecondInsurancePolicyInfo = new InsurancePolicyInfo();
                // Unlike the first policy, the company is searched in AllInsuranceList, which also
                // holds companies with Status 1 that are not enabled for eClaims.
                SelectedSecondInsuranceCompany =
                    AllInsuranceList.FirstOrDefault(insurance =>
                        insurance.TPID == Invoice.EHCInvoice.TPID2);
                SelectedSecondInsurancePolicyInfo.TPID = Invoice.EHCInvoice.TPID2;
                SelectedSecondInsurancePolicyInfo.TPName = Invoice.EHCInvoice.TPName2;
                SelectedSecondInsurancePolicyInfo.PGroupNo = Invoice.EHCInvoice.PGroupNo2;
                SelectedSecondInsurancePolicyInfo.IDCertNo = Invoice.EHCInvoice.IDCertNo2;

                SelectedSecondInsurancePolicyInfo.phIsSame = Invoice.EHCInvoice.phIsSame2;

                SelectedSecondInsurancePolicyInfo.ClaimantFirstName = Invoice.EHCInvoice.ClaimantFirstName2;
                SelectedSecondInsurancePolicyInfo.ClaimantLastName = Invoice.EHCInvoice.ClaimantLastName2;
                SelectedSecondInsurancePolicyInfo.ClaimantDOB = Invoice.EHCInvoice.ClaimantDOB2;
                SelectedSecondInsurancePolicyInfo.ClaimantInitial = Invoice.EHCInvoice.ClaimantInitial2;

                SelectedSecondInsurancePolicyInfo.PatientId = Invoice.EHCInvoice.eClaimsEHC2PatientId;
                SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault(item => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder);
                SelectedSecondInsurancePolicyInfo.SelectedPersonalRelationshipType = PersonalRelationshipTypeList.FirstOrDefault(item => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType);

                SelectedSecondInsurancePolicyInfo.ClaimantFirstName = Invoice.EHCInvoice.ClaimantFirstName2;
                SelectedSecondInsurancePolicyInfo.ClaimantLastName = Invoice.EHCInvoice.ClaimantLastName2;
                SelectedSecondInsurancePolicyInfo.ClaimantDOB = Invoice.EHCInvoice.ClaimantDOB2;
            }
        }
        /// <summary>
        /// Loads everything the edit form needs and returns any exception instead of throwing it.
        /// The database reads run on a worker task, and the results are applied on the UI thread
        /// through the Dispatcher.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // A Task made with a constructor and started with Start runs on the default scheduler,
            // so these queries stay off the UI thread.
            Task task = new Task((() =>
            {
                try
                {
                    var dbContext = DbContext;
                    // Before each step, the loader checks whether the context is being disposed
                    // and returns early. In that case exception stays null and the caller sees no
                    // error, even though nothing was applied.
                    if (dbContext.Disposing) return;

                    var serviceCodes = dbContext.ServiceCodes.Where(service => service.ServiceCodesGroup.Type == "eClaims").OrderBy(item => item.ServiceCode1).ToList();
                    foreach (var service in serviceCodes)
                    {
                        if (dbContext.Disposing) return;

                        // Reading StaffType on each relation makes Entity Framework fetch these
                        // related rows here, on the worker thread, when lazy loading is on.
                        foreach (var eclaimsStaffType in service.EClaimsServeCodeToProviderTypeRelations)
                        {
                            if (dbContext.Disposing) return;

                            var staff = eclaimsStaffType.StaffType;
                        }
                    }

                    if (dbContext.Disposing) return;

                    var insuranceCompanies = dbContext.Third_Party.ToList();

                    if (dbContext.Disposing) return;

                    // If no invoice matches, invoice is null and the next dereference throws. The
                    // catch below then turns that into the returned exception.
                    var invoice = dbContext.InvoceGeneralInfoes.FirstOrDefault(p => p.InvoiceID == _invoiceId);

                    if (dbContext.Disposing) return;

                    var ehc = invoice.EHCInvoice.EClaimsEHCInvoice;
                    var clCase = dbContext.Client_Case.Find(invoice.CaseID);

                    if (dbContext.Disposing) return;

                    var insPolicies = dbContext.ClientCaseEHCCoverages.Where(insurance => insurance.CaseID == clCase.CaseID && insurance.Status == (int)ClientCaseEHCCoverage.CoverageStatus.Active).ToList();

                    if (dbContext.Disposing) return;

                    // Only the first business center that has an eClaims OIN and is marked
                    // available is used. It becomes the only possible payee.
                    var businessCenter = dbContext.Business_Center.FirstOrDefault(company => !string.IsNullOrEmpty(company.eClaimsOIN) && company.eClaimsIsAvailable);

                    if (dbContext.Disposing) return;

                    var providers = dbContext.eClaimsProviderRegistrations.Where(provider => provider.IsAvailable).ToList();

                    if (dbContext.Disposing) return;
                    var activityList = dbContext.Activities.Where(item => item.active_activity == 1 && item.ehcFee > 0).ToList();

                    if (dbContext.Disposing) return;
                    var productList = dbContext.Products.Where(item => item.status == 1 && item.ehcFee > 0).ToList();

                    if (dbContext.Disposing) return;

                    // The item list holds activities first and then products, each sorted by
                    // ItemId. Only active rows with an EHC fee above zero are included.
                    var items = new List<IActivityOrProduct>();


                    items.AddRange(activityList.OrderBy(activity => activity.ItemId));
                    items.AddRange(productList.OrderBy(product => product.ItemId));

                    if(dbContext.Disposing) return;
                    var charges
                        = dbContext.ClientCaseCharges.Where(p => p.InvoiceID == _invoiceId).ToList();


                    // BeginInvoke queues the delegate and returns at once, so the task finishes
                    // before the UI part runs. Exceptions thrown inside the delegate are therefore
                    // not caught by the catch here.
                    Dispatcher.BeginInvoke((Action<IEnumerable<ClientCaseEHCCoverage>, Client_Case, IEnumerable<Third_Party>, IEnumerable<eClaimsProviderRegistration>, Business_Center, IEnumerable<IActivityOrProduct>, IEnumerable<ClientCaseCharge>, InvoceGeneralInfo, IEnumerable<ServiceCode>>)((insPoliciesArg, clCaseArg, insuranceCompaniesAgr, providersArg, businessCenterArg, itemsArg, chargesArg, invoiceArg, serviceCodesArg) =>
                    {
                      
                        ServiceCodes = new ObservableCollection<ServiceCode>(serviceCodesArg);
                        // Registered companies must be eClaims-enabled and of a type listed in
                        // InsuranceTypes.
                        RegisteredInsuranceList = new ObservableCollection<InsuranceCompany>(GetInsuranceCompanies(insuranceCompaniesAgr.Where(item=>item.eClaimsIsAvailable &&  InsuranceTypes.Contains(item.Type)), true));
                        // The full list also takes companies with Status 1, provided their type is
                        // listed in InsuranceTypes.
                        AllInsuranceList =
                            new ObservableCollection<InsuranceCompany>(
                                GetInsuranceCompanies(
                                    insuranceCompaniesAgr.Where(item => (item.eClaimsIsAvailable || (item.Status != null && (int)item.Status == 1) )&& InsuranceTypes.Contains(item.Type)),
                                    false));
                     
                        ClientCase = clCaseArg;

                        Providers = new ObservableCollection<eClaimsProviderRegistration>(providersArg.OrderBy(item => item.Name));
                        // PayeeList is empty when no business center qualified. In that case
                        // SetSelectedProp selects a null payee.
                        PayeeList = businessCenterArg == null
                            ? new ObservableCollection<ICompanyOrProvider>()
                            : new ObservableCollection<ICompanyOrProvider>(
                                new List<ICompanyOrProvider> {businessCenterArg});
                        BusinessCenter = businessCenterArg;
                        Items = new ObservableCollection<IActivityOrProduct>(itemsArg);
                        Invoice = invoiceArg;
                        CaseId = Invoice.CaseID;
                        // InitialInvoiceNumber records the loaded invoice's key, and OnDiscard
                        // returns the charges to it.
                        InitialInvoiceNumber = invoiceArg.InvoiceID;
                        InvoiceComments = string.IsNullOrEmpty(invoiceArg.EHCInvoice?.Comments) ? string.Empty : invoiceArg.EHCInvoice.Comments;

                        // Comments start in edit mode only when the invoice already has some.
                        IsInvoiceCommentsInEditMode = !string.IsNullOrEmpty(invoiceArg.EHCInvoice?.Comments);
                        Invoice.EHCInvoice.EClaimsEHCInvoice.GetReferralName();
                        Invoice.EHCInvoice.EClaimsEHCInvoice.GetReferralAddress();

                        ClientCaseCharges = new ObservableCollection<ClientCaseCharge>(chargesArg);
                        
                        // This snapshot of the charge IDs loaded now is what OnDiscard restores
                        // later.
                        ChargesBakUpIds = chargesArg.Select(item => item.ChargeID).ToList();


                        ReferenceToPredId = invoice.EHCInvoice.EClaimsEHCInvoice.PredId;
                        // SetSelectedProp needs the collections assigned above, so it must stay
                        // after them and before the charge summaries are refreshed.
                        SetSelectedProp();
                        RefreshBilledChargesInformation();
                        RefreshUnbilledChargesInformation();
                        HeaderTitle = $"Edit Claim for {ClientCase?.Client?.ClientName}";
                        ShowPredCommand.Name = $"{ShowPredCommand.Name} {ReferenceToPredId}";

                        SelectedProvider = Providers.FirstOrDefault(provider =>
                            provider.Id == Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderRegistrationId);

                        // A new charge row is added only when the stored provider registration
                        // matches an available provider.
                        if (SelectedProvider != null)
                        {
                            AddNewCharge();
                        }
                    }), insPolicies, clCase, insuranceCompanies, providers, businessCenter, items, charges, invoice, serviceCodes);


                }
                catch (Exception e)
                {
                    // The exception is captured in the closure and returned after the task ends,
                    // so it does not escape the task.
                    exception = e;
                }
            }));
            task.Start();
            await task;
            return exception;
        }
        /// <summary>
        /// Puts the invoice's charges back to their state at load time, using a new database
        /// context that is separate from DbContext.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            // When InitialInvoiceNumber is zero, the current Invoice key is used instead. Both
            // loops below use this same rule.
            var invoiceNumber =
                InitialInvoiceNumber == 0 ? Invoice.InvoiceID : InitialInvoiceNumber;
            using (var context = new UniversalCPRContext())
            {

                // Charges now on the invoice but missing from the snapshot were added while
                // editing. They are released back to Accepted with no invoice. The query runs
                // first, and the snapshot check is then done in memory.
                foreach (var item in context.ClientCaseCharges
                    .Where(charge => charge.InvoiceID == (double?)invoiceNumber).ToList().Where(c => !ChargesBakUpIds.Contains(c.ChargeID)))
                {
                    item.BilledToStatus = (short)ClientCaseCharge.ChargeStatus.Accepted;
                    item.InvoiceID = null;
                }

                // Every snapshot charge is set back to Billed on the invoice, including charges
                // removed during editing. For example, if the snapshot is {10, 11} and the invoice
                // now holds {10, 12}, then 12 is released while 10 and 11 are billed again. An ID
                // that no longer exists is skipped.
                foreach (var id in ChargesBakUpIds)
                {
                    var item = context.ClientCaseCharges.Find(id);
                    if (item != null)
                    {
                        item.BilledToStatus = (short)ClientCaseCharge.ChargeStatus.Billed;
                        item.InvoiceID = InitialInvoiceNumber == 0
                            ? Invoice.InvoiceID
                            : InitialInvoiceNumber;
                    }
                }

                // Both loops share a single SaveChanges call, so the release and the restore are
                // saved together.
                context.SaveChanges();
            }
            // After discarding, closing the window no longer asks for confirmation.
            IsSaveAsDraftOrDiscard = true;
        }

       
        /// <summary>
        /// Asks before closing unless the user saved, discarded or could not save. Answering No
        /// cancels the close. Answering Yes lets the window close, and this method does not call
        /// OnDiscard.
        /// </summary>
        protected override void OnOwnerWindowClosing(object sender, CancelEventArgs e)
        {
            if (IsSaveAsDraftOrDiscard) return;
            if (MessageBox.Show(DiscardChangesMessage, DiscardChangesHeader, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }
    }
}
