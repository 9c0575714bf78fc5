/*
 * Builds the view model for a new eClaim invoice from a chosen client case and writes an initial
 * draft row for it straight away. The constructor wires the sub-view-models, templates and
 * role-dependent header commands, then asks for a refresh. OnRefresh runs the database reads on a
 * background task and hands the results to the UI dispatcher. There the lists are filled and
 * GetPatient builds the invoice, fills it from the case's active coverages, adds it to the shared
 * DbContext and locks the table of contents. Discarding or closing the window deletes that draft
 * by InitialInvoiceNumber and sends NotifyCommand.
 */
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using eClaim.Models;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using TableOfContentsViewModel = Client.Base.ViewModels.AbstractLayer.TableOfContentsViewModel;
using GeneralLogInfrastructure;
using UniversalCommunications.Notifications;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class EClaimCreateViewModel : EClaimViewModel
    {
        #region constructors ==================================================================

        /// <summary>
        /// selectedClientCase must not be null, because its CaseID is read at once and later feeds
        /// the case lookup in OnRefresh.
        /// </summary>
        public EClaimCreateViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, ClientCaseForSearch selectedClientCase, string predId = null, string predRespMessageId = null)
            : base(ownerWindow, tableOfContentViewModelViewManager, true)
        {
            LogOperationName = "Created";
            GeneralLogCategory = GeneralLogManager.LogCategories.None;

            // Each section view model is given this instance as its parent, so they all edit the
            // state held here.
            BillInfo = new BillInfoViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this, 0.0);
            PolicyInfo = new PolicyInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            ClientInfo = new ClientInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            MedicalPlanInfo = new MedicalPlanInfoViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this);
            PayeeInfo = new PayeeInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            BillingItemsInfo = new BillingItemsInfoViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this);
            ChangeBillingItem = new ChangeBillingItemViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this);

            // The dictionary path and template key are only used together, when ModelTemplate is
            // resolved further down.
            TemplatesResourceDictionary = "EClaimInvoices/EclaimCreateView.xaml";
            ViewTemplate = "EclaimCreateViewTemplate";

            CaseId = selectedClientCase.CaseID;
            WindowTitle = "New Claim " + CommonData.LoggedInInformation;

            // Discard is always offered; save-draft and submit depend on the user's role flags.
            HeaderPanelCommands.Add(DiscardCommand);

            // Users who cannot create claims get no save-draft command. Closing the window then
            // deletes the draft without the discard prompt.
            if (CommonData.eClaimsUserRole.CreateClaim)
            {
                HeaderPanelCommands.Add(SaveDraftCommand);
            }

            if (CommonData.eClaimsUserRole.SubmitClaim) HeaderPanelCommands.Add(SubmitCommand);
            // A fresh GUID is made per window instance, so every create window sends its own
            // notification; the same command object is reused by discard and close.
            NotifyCommand = new NotificationCommand(Guid.NewGuid().ToString(), EClaimCommandsModel.NewClaimName
                + "-InvoceGeneralInfo/PaperWork", System.Environment.MachineName, CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            InvolveModificationListener();

            // Loading starts right away, so the window can open before its lists and invoice
            // exist.
            Refresh(SearchObject);
        }

        /// <summary>
        /// Runs last in the dispatcher callback of OnRefresh, once RegisteredInsuranceList,
        /// AllInsuranceList, ClientCase and a new SelectedFirstInsurancePolicyInfo are in place; it
        /// reads and mutates all of them.
        /// </summary>
        protected override void GetPatient(IEnumerable<ClientCaseEHCCoverage> policies, Referral referral)
        {
            // If several coverages share the same WhichEHC value, only the first one is used.
            var firstIns = policies.FirstOrDefault(p => p.WhichEHC == FirstInsurance);
            var secondIns = policies.FirstOrDefault(p => p.WhichEHC == SecondInsurance);

            // Accident cases preselect an accident type; slip-and-fall has no entry of its own and
            // maps to the "other" type.
            var isCreatioForAccident = AccidentsCaseTypes.Contains(ClientCase.CaseType);
            if (isCreatioForAccident)
            {
                SelectedAccidentType = ClientCase.CaseType == CaseTypeSlipAndFall
                    ? AccidentTypes.FirstOrDefault(type => type.Value == AccidentTypeOther)
                    : AccidentTypes.FirstOrDefault(type => type.Value == ClientCase.CaseType);
            }

            // Taken once so both invoice dates agree: the general info keeps only the date part,
            // the eClaims record keeps the full time.
            var now = DateTime.Now;
            var policyTypes = CommonData.DbConstants.Where(cons => cons.Name == PolicyTypeConstantName).ToList();
            // The invoice and both nested records share InitialInvoiceNumber, computed in
            // OnRefresh as the current highest invoice ID plus one.
            Invoice = new InvoceGeneralInfo()
            {
                InvoiceID = InitialInvoiceNumber, Version = InvoiceVersion, InvoiceType = CurrentType,
                InvoiceDate = now.Date, InvoiceStatus = 0, CaseID = ClientCase.CaseID, Client_Case = ClientCase,
                AcknowledgementErrorCode = UnknownConstant, PaymentRequestUid = UnknownConstant,
                AdjudicationStatus = UnknownConstant, DeliveryStatus = UnknownConstant, AdjudicatorsInvoiceReferenceId = UnknownConstant,
                ConfirmationNumber = UnknownConstant,
                chkShowProviders = 1, chkDisplayClaimantInfo = 1, InvoiceTotal = 0.0, InvoiceGST = 0.0, InvoicePST = 0.0,
                EHCInvoice = new EHCInvoice()
                {
                    InvoiceID = InitialInvoiceNumber,
                    EClaimsEHCInvoice = new EClaimsEHCInvoice()
                    {
                        InvoiceID = InitialInvoiceNumber,
                        InvoiceDate = now,
                        IsParsed = true,
                        PolicyType = policyTypes.FirstOrDefault(type => type.Value == "EHCPOL").Value,
                        NotifyIsResultOfAccident = isCreatioForAccident,
                        AccidentType = ClientCase.CaseType,
                        DateOfLoss = ClientCase.DOL,
                    },
                },
            };

            var errorInfo = string.Empty;
            if (firstIns != null)
            {
                // Referral data is copied only when both names are non-blank after trimming; a
                // first name of "  " skips the whole block.
                if (!string.IsNullOrEmpty(firstIns.RefFirstName?.Trim()) && !string.IsNullOrEmpty(firstIns.RefLastName?.Trim()))
                {
                    Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralFistName = firstIns.RefFirstName;
                    Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralLastName = firstIns.RefLastName;
                    Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSolutation = firstIns.RefSalutation;
                    Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralInitial = firstIns.RefInitial;
                    Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSpecialty = ReferralSpecialtyMD;
                    Invoice.EHCInvoice.EClaimsEHCInvoice.GetReferralName();
                }

                // The primary coverage is matched by TPID as a string against registered insurers
                // only. With no match or no primary coverage, search mode is turned on so the user
                // picks an insurer.
                if (RegisteredInsuranceList.Any(item => item.TPID == firstIns.EHCTPID.ToString()))
                {
                    SelectedFirstInsuranceCompany = RegisteredInsuranceList.FirstOrDefault(insurance => insurance.TPID == firstIns.EHCTPID.ToString());
                    // These writes change the empty InsurancePolicyInfo created in the dispatcher
                    // callback, not a new object.
                    SelectedFirstInsurancePolicyInfo.TPID = firstIns.EHCTPID.ToString();
                    SelectedFirstInsurancePolicyInfo.TPName = firstIns.EHCCompanyName;
                    SelectedFirstInsurancePolicyInfo.PGroupNo = firstIns.EHCPGroupNo;
                    SelectedFirstInsurancePolicyInfo.IDCertNo = firstIns.EHCIDCertNo;
                    SelectedFirstInsurancePolicyInfo.PatientId = firstIns.PatientID;
                    SelectedFirstInsurancePolicyInfo.phIsSame = (byte?)firstIns.EHCPolicyHolder;
                    SelectedFirstInsurancePolicyInfo.ClaimantFirstName = firstIns.EHCFirstName;
                    SelectedFirstInsurancePolicyInfo.ClaimantLastName = firstIns.EHCLastName;
                    SelectedFirstInsurancePolicyInfo.ClaimantDOB = firstIns.EHCDOB;
                    SelectedFirstInsurancePolicyInfo.ClaimantInitial = firstIns.EHCInitial;
                    SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault(item => item.Description == firstIns.cmbRelationshipToPH);
                    // The dependant type is looked up only when the relationship resolved, so an
                    // unknown relationship leaves both unset.
                    if (SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder != null)
                    {
                        SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType = PersonalRelationshipTypeList.FirstOrDefault(item => item.Description == firstIns.cmbPHDependant);
                    }

                    IsFistInsuranceInSearchMode = false;
                }
                else
                {
                    IsFistInsuranceInSearchMode = true;
                }
            }
            else
            {
                IsFistInsuranceInSearchMode = true;
            }

            // The secondary coverage is matched against the wider AllInsuranceList and gets a new
            // policy object. Without a match, SelectedSecondInsurancePolicyInfo keeps whatever
            // value it had.
            if (secondIns != null && AllInsuranceList.Any(item => item.TPID == secondIns.EHCTPID.ToString()))
            {
                SelectedSecondInsurancePolicyInfo = new InsurancePolicyInfo
                {
                    TPID = secondIns.EHCTPID.ToString(),
                    TPName = secondIns.EHCCompanyName,
                    PGroupNo = secondIns.EHCPGroupNo,
                    IDCertNo = secondIns.EHCIDCertNo,
                    PatientId = secondIns.PatientID,
                    phIsSame = (byte?)secondIns.EHCPolicyHolder,
                    ClaimantFirstName = secondIns.EHCFirstName,
                    ClaimantLastName = secondIns.EHCLastName,
                    ClaimantDOB = secondIns.EHCDOB,
                    ClaimantInitial = secondIns.EHCInitial,
                    SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault(item => item.Description == secondIns.cmbRelationshipToPH)
                };

                if (SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder != null)
                    SelectedSecondInsurancePolicyInfo.SelectedPersonalRelationshipType = PersonalRelationshipTypeList.FirstOrDefault(item => item.Description == secondIns.cmbPHDependant);
            }

            if (!string.IsNullOrEmpty(errorInfo)) ErrorInfo = errorInfo;

            SetInsuranceCompanyToInvoice(Invoice);
            // The invoice is added to the context and its save is queued through
            // ExecuteAfterOperation instead of SaveChanges being called here. That row is the
            // draft that discard and close later delete.
            DbContext.InvoceGeneralInfoes.Add(Invoice);
            DbContext.ExecuteAfterOperation(() => { DbContext.SaveChanges(); });

            // The table of contents stays locked under this locker, labelled with the new claim
            // ID.
            Locker = TableOfContentsViewModel.CreateLocker();
            TableOfContentsViewModel.Lock(Locker, $"Claim {Invoice.InvoiceID}", true);
        }

        /// <summary>
        /// The task is created here and started further down. Its body runs off the UI thread and
        /// checks DbContext.Disposing before each query. An early return skips the dispatcher
        /// callback, so GetPatient never runs and no draft is created.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            var task = new Task(() =>
            {
                var dbContext = DbContext;
                if (dbContext.Disposing) return;
                // Next ID is the highest existing one plus one, for example 41 gives 42; an empty
                // table gives 1.
                InitialInvoiceNumber = (dbContext.InvoceGeneralInfoes.Any()) ? dbContext.InvoceGeneralInfoes.Max(invoice => invoice.InvoiceID) + 1 : 1;
                if (dbContext.Disposing) return;
                // Service codes of this invoice version are ordered by code. The nested loop reads
                // each relation's StaffType only so that it loads here, on the background task.
                var serviceCodes = dbContext.ServiceCodes.Where(service => service.ServiceCodesGroup.Type == InvoiceVersion).OrderBy(service => service.ServiceCode1).ToList();
                foreach (var serviceCode in serviceCodes)
                {
                    if (dbContext.Disposing) return;
                    foreach (var relation in serviceCode.EClaimsServeCodeToProviderTypeRelations)
                    {
                        if (dbContext.Disposing) return;
                        var t = relation.StaffType;
                    }
                }

                if (dbContext.Disposing) return;
                var insuranceCompanies = dbContext.Third_Party.ToList();
                if (dbContext.Disposing) return;
                var clCase = dbContext.Client_Case.Find(CaseId);
                if (dbContext.Disposing) return;
                // Only coverages with Status 1 for this case are used.
                var insPolicies = dbContext.ClientCaseEHCCoverages.Where(insurance => insurance.CaseID == clCase.CaseID && insurance.Status == 1).ToList();
                if (dbContext.Disposing) return;
                var providers = dbContext.eClaimsProviderRegistrations.Where(provider => provider.IsAvailable).ToList();
                if (dbContext.Disposing) return;
                // Takes the first business center that has an eClaims OIN and is marked available;
                // it may be null, which the payee list handles.
                var businessCenter = dbContext.Business_Center.FirstOrDefault(company => !string.IsNullOrEmpty(company.eClaimsOIN) && company.eClaimsIsAvailable);

                if (dbContext.Disposing) return;
                var activities = dbContext.Activities.Where(item => item.active_activity == 1 && item.ehcFee > 0).ToList();
                if (dbContext.Disposing) return;
                var products = dbContext.Products.Where(item => item.status == 1 && item.ehcFee > 0).ToList();
                // Activities come first, then products, each group ordered by ItemId.
                var items = new List<IActivityOrProduct>();
                items.AddRange(activities.OrderBy(activity => activity.ItemId));
                items.AddRange(products.OrderBy(product => product.ItemId));

                Referral referral = null;

                // BeginInvoke only queues the callback; the loaded values go in as arguments, and
                // the task can finish before the UI work runs.
                Dispatcher.BeginInvoke(new Action<IEnumerable<ClientCaseEHCCoverage>, Referral, Client_Case, IEnumerable<Third_Party>, IEnumerable<eClaimsProviderRegistration>, Business_Center, IEnumerable<IActivityOrProduct>, IEnumerable<ServiceCode>>((insPoliciesArg, referralArg, clCaseArg, insuranceCompaniesAgr, providersArg, businessCenterArg, itemsArg, serviceCodesArg) =>
                {
                    ServiceCodes = new ObservableCollection<ServiceCode>(serviceCodesArg);
                    // Registered insurers must be eClaims-available, of an allowed type and have
                    // an OID root. The full list accepts available or Status 1 insurers of an
                    // allowed type.
                    RegisteredInsuranceList = new ObservableCollection<InsuranceCompany>(GetInsuranceCompanies(insuranceCompaniesAgr.Where(item => item.eClaimsIsAvailable
                        && InsuranceTypes.Contains(item.Type) && !string.IsNullOrEmpty(item.eClaimsOidRoot)), true));
                    AllInsuranceList = new ObservableCollection<InsuranceCompany>(GetInsuranceCompanies(insuranceCompaniesAgr.Where(item => (item.eClaimsIsAvailable || item.Status == 1)
                        && InsuranceTypes.Contains(item.Type)), false));
                    ClientCase = clCaseArg;
                    SelectedProvincialMedicalPlans = ProvincialMedicalPlans.FirstOrDefault();
                    SelectedFirstInsurancePolicyInfo = new InsurancePolicyInfo();
                    Providers = new ObservableCollection<eClaimsProviderRegistration>(providersArg.OrderBy(item => item.Name));
                    // With no business center the payee list is empty, so SelectedPayee below
                    // becomes null.
                    PayeeList = businessCenterArg is null
                        ? new ObservableCollection<ICompanyOrProvider>()
                        : new ObservableCollection<ICompanyOrProvider>(new List<ICompanyOrProvider>() { businessCenterArg });
                    InvoiceComments = string.Empty;
                    IsInvoiceCommentsInEditMode = false;
                    BusinessCenter = businessCenterArg;
                    Items = new ObservableCollection<IActivityOrProduct>(itemsArg);
                    SelectedPayee = PayeeList.FirstOrDefault();
                    SelectedProvider = null;
                    SelectedServiceRenderedLocation = ServiceRenderedLocations.FirstOrDefault(item => item.Value == DedaultServiceRenderedLocation);
                    HeaderTitle = "New Claim for " + ClientCase?.Client.ClientName;
                    // Charges are refreshed before GetPatient, which must run last because it
                    // needs the lists set above.
                    RefreshUnbilledChargesInformation();
                    RefreshBilledChargesInformation();
                    GetPatient(insPoliciesArg, referralArg);
                }), insPolicies, referral, clCase, insuranceCompanies, providers, businessCenter, items, serviceCodes);
            });

            task.Start();
            // WhenAny finishes when the task ends and does not rethrow. A failure comes back as
            // the first inner exception, and success or an early stop returns null.
            await Task.WhenAny(task);
            return task.Exception?.InnerException;
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Set first so the closing handler skips its prompt and does not delete the draft
            // again.
            IsSaveAsDraftOrDiscard = true;
            DeleteEClaimDraft(InitialInvoiceNumber);
            Notify(NotifyCommand);
        }

        /// <summary>
        /// Decides whether closing also deletes the draft row created in GetPatient.
        /// </summary>
        protected override void OnOwnerWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsSaveAsDraftOrDiscard) return;
            // Users who cannot create claims cannot keep a draft, so it is deleted without a prompt.
            if (!CommonData.eClaimsUserRole.CreateClaim)
            {
                DeleteEClaimDraft(InitialInvoiceNumber);
                Notify(NotifyCommand);
                return;
            }

            // Answering No cancels the close and keeps the window and its draft; Yes falls through
            // and deletes the draft.
            if (MessageBox.Show(DiscardDraftMessage, DiscardDraftHeader, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }

            DeleteEClaimDraft(InitialInvoiceNumber);
            Notify(NotifyCommand);
        }
    }

    #endregion functions ==================================================================
}
