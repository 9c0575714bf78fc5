/*
 * Sets up the window for a new predetermination on one client case, and creates its database
 * record as soon as the reference data has loaded. The constructor builds the child panels and
 * header commands and starts Refresh. OnRefresh runs LoadRequiredData on a background task, which
 * reads lookup lists, the case, its active coverages and the next report number from the shared
 * DbContext, then posts them to the dispatcher. There GetCompleteData fills the bindable
 * collections and calls GetPatient, which builds and saves the PaperWork with its EClaimsPred and
 * CasePlan, prefills the insurance panels and locks the record. Discard and window closing both
 * end in DiscardCurrentPred unless a save or discard has already happened.
 */
using Client.Base.Models;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using eClaim.Models;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using eClaim.ViewModels.EClaimInvoices;
using GeneralLogInfrastructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Veldenia.Models;
using UniversalCommunications.Notifications;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Create-mode predetermination view model. The record is inserted while loading, so leaving
    /// the window without saving has to remove it again.
    /// </summary>
    public class EClaimPredCreateViewModel : EClaimPredViewModel
    {
        /// <summary>
        /// Next report number, written on the background task in LoadRequiredData and read in
        /// GetPatient for the PaperWork, the EClaimsPred and the CasePlan alike. It is assigned
        /// before BeginInvoke, so the dispatcher call always sees it set.
        /// </summary>
        double _predNumber;

        public EClaimPredCreateViewModel(Window ownerWindow, Client.Base.ViewModels.ITableOfContentViewModelManager tableOfContentViewModelViewManager, ClientCaseForSearch selectedClientCase) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            LogOperationName = "Created";
            GeneralLogCategory = GeneralLogManager.LogCategories.eClaim;
            TemplatesResourceDictionary = "EClaimInvoices/EclaimPredCreateView.xaml";
            ViewTemplate = "EclaimPredCreateViewTemplate";

            // Looks up the template from the dictionary and template names assigned just above, so
            // those two assignments must stay before this line.
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            // Only the id is kept here. The full Client_Case is fetched again on the background
            // task with Find(CaseId).
            CaseId = selectedClientCase.CaseID;

            WindowTitle = "New Predetermination " + CommonData.LoggedInInformation;

            // Each child panel gets this view model as its parent through the third argument.
            PredInfo = new PredInfoViewModel<AbstractEclaimViewModel>(null, this.TableOfContentViewModelManager, this);
            PolicyInfo = new PolicyInfoViewModel<AbstractEclaimViewModel>(null, this.TableOfContentViewModelManager, this);
            ClientInfo = new ClientInfoViewModel<AbstractEclaimViewModel>(null, this.TableOfContentViewModelManager, this);
            PredMedicalPlanInfo = new PredMedicalPlanInfoViewModel<AbstractEclaimViewModel>(null, this.TableOfContentViewModelManager, this);
            PredItemsInfo = new PredItemsInfoViewModel<AbstractEclaimViewModel>(null, this.TableOfContentViewModelManager, this);

            // Discard is offered to every user, while Submit appears only for users with submit
            // rights.
            HeaderPanelCommands.Add(DiscardCommand);
            // A user without create rights gets no Save Draft button. Closing the window then
            // discards the draft without the prompt.
            if (CommonData.eClaimsUserRole.CreateClaim)
                HeaderPanelCommands.Add(SaveDraftCommand);
            if (CommonData.eClaimsUserRole.SubmitClaim)
                HeaderPanelCommands.Add(SubmitCommand);

            NotifyCommand = new NotificationCommand(Guid.NewGuid().ToString(), EClaimCommandsModel.NewClaimName + "-InvoceGeneralInfo/PaperWork", Environment.MachineName, CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);
            InvolveModificationListener();
            // Refresh only starts the load. The lists, the case and the new record are all set
            // later on the dispatcher, so none of them is available yet when the constructor
            // returns.
            Refresh(SearchObject);
        }

        protected override void GetPatient(IEnumerable<ClientCaseEHCCoverage> policies, Referral referral)
        {
            // Coverages are matched on WhichEHC. If two coverages share a slot, the first one
            // wins; if a slot has no coverage, the result is null.
            var firstEHC = policies.FirstOrDefault(p => p.WhichEHC == FirstInsurance);
            var secondEHC = policies.FirstOrDefault(p => p.WhichEHC == SecondInsurance);

            var policyTypesList = CommonData.DbConstants.Where(cons => cons.Name == PolicyTypeConstantName).ToList();

            // The case counts as an accident when its CaseType is in AccidentsCaseTypes. The flag
            // feeds both NotifyIsResultOfAccident and the accident type selection below.
            var isResultOfPersonalInjury = AccidentsCaseTypes.Contains(ClientCase.CaseType);

            // Slip-and-fall cases are shown with the Other accident type, and other accident cases
            // with the type whose Value equals the case type. AccidentType below still stores the
            // raw CaseType in both cases.
            if (isResultOfPersonalInjury)
                SelectedAccidentType = ClientCase.CaseType == CaseTypeSlipAndFall ?
                    AccidentTypes.FirstOrDefault(type => type.Value == AccidentTypeOther) :
                    AccidentTypes.FirstOrDefault(type => type.Value == ClientCase.CaseType);
            // One timestamp is taken so that the PaperWork date (time stripped) and the
            // EClaimsPred time agree.
            DateTime now = DateTime.Now;
            Predetermination = new PaperWork
            {
                ReportID = _predNumber,
                ReportType = CurrentPredType,
                CreateDate = now.Date,
                CaseID = ClientCase.CaseID,
                Client_Case = ClientCase,
                ReportStatus = 1,
                EClaimsPred = new EClaimsPred
                {
                    ReportID = _predNumber,
                    CreateDate = now,
                    IsParsed = true,
                    PolicyType = policyTypesList.FirstOrDefault(type => type.Value == "EHCPOL").Value,
                    NotifyIsResultOfAccident = isResultOfPersonalInjury,
                    AccidentType = ClientCase.CaseType,
                    DateOfLoss = ClientCase.DOL.HasValue ? ClientCase.DOL : null,
                    CasePlan = new CasePlan
                    {
                        ReportID = _predNumber,
                    }
                }
            };

            if (firstEHC != null)
            {
                //if all required data of referral came from cpr than we can add referral to pred and also fill referral field in UI
                if (!string.IsNullOrEmpty(firstEHC.RefFirstName?.Trim()) && !string.IsNullOrEmpty(firstEHC.RefLastName?.Trim()))
                {
                    // The salutation and initial are copied even when empty, because only first
                    // and last name are required for the referral to be used.
                    Predetermination.EClaimsPred.ReferralFistName = firstEHC.RefFirstName;
                    Predetermination.EClaimsPred.ReferralLastName = firstEHC.RefLastName;
                    Predetermination.EClaimsPred.ReferralSolutation = firstEHC.RefSalutation;
                    Predetermination.EClaimsPred.ReferralInitial = firstEHC.RefInitial;
                    // The specialty is not read from the coverage; it is always the MD specialty.
                    Predetermination.EClaimsPred.ReferralSpecialty = ReferralSpecialtyMD;
                    // Runs after every referral field above is assigned, so it sees the complete
                    // name.
                    Predetermination.EClaimsPred.GetReferralName();
                }

                // TPIDs are compared as strings, so an EHCTPID of 512 must match a list entry
                // "512". With no match the first insurer panel goes to search mode and nothing is
                // prefilled.
                if (RegisteredInsuranceList.Any(item => item.TPID == firstEHC.EHCTPID.ToString()))
                {
                    SelectedFirstInsurancePolicyInfo.TPID = firstEHC.EHCTPID.ToString();
                    SelectedFirstInsurancePolicyInfo.TPName = firstEHC.EHCCompanyName;
                    SelectedFirstInsurancePolicyInfo.PGroupNo = firstEHC.EHCPGroupNo;
                    SelectedFirstInsurancePolicyInfo.IDCertNo = firstEHC.EHCIDCertNo;
                    SelectedFirstInsurancePolicyInfo.PatientId = firstEHC.PatientID;
                    SelectedFirstInsurancePolicyInfo.phIsSame = (byte?)firstEHC.EHCPolicyHolder;
                    SelectedFirstInsurancePolicyInfo.ClaimantFirstName = firstEHC.EHCFirstName;
                    SelectedFirstInsurancePolicyInfo.ClaimantLastName = firstEHC.EHCLastName;
                    SelectedFirstInsurancePolicyInfo.ClaimantDOB = firstEHC.EHCDOB;
                    SelectedFirstInsurancePolicyInfo.ClaimantInitial = firstEHC.EHCInitial;
                    SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder =
                        RelationshipToPolicyHolderList.FirstOrDefault(item => item.Description == firstEHC.cmbRelationshipToPH);

                    // The dependant type is looked up only when the relationship description
                    // matched an entry.
                    if (SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder != null)
                    {
                        SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType =
                            PersonalRelationshipTypeList.FirstOrDefault(item => item.Description == firstEHC.cmbPHDependant);
                    }

                    IsFistInsuranceInSearchMode = false;

                    // When phIsSame is 0, the policy holder is added as a further payee.
                    // SelectedPayee was already set to the first entry in GetCompleteData, so the
                    // selection stays on the business center when one exists.
                    if (SelectedFirstInsurancePolicyInfo.phIsSame == 0)
                    {
                        PayeeList.Add(new PolicyHolderPayee
                        {
                            LastName = firstEHC.EHCLastName,
                            FirstName = firstEHC.EHCFirstName,
                            DateOfBirth = firstEHC.EHCDOB
                        });
                    }

                    SelectedFirstInsuranceCompany = RegisteredInsuranceList.FirstOrDefault(item => item.TPID == firstEHC.EHCTPID.ToString());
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

            // The second insurer is matched against AllInsuranceList, which also holds companies
            // with Status 1 that are not eClaims-available. Only on a match is a new
            // InsurancePolicyInfo created; otherwise the property is left untouched.
            if (secondEHC != null && AllInsuranceList.Any(item => item.TPID == secondEHC.EHCTPID.ToString()))
            {
                SelectedSecondInsurancePolicyInfo = new InsurancePolicyInfo();
                SelectedSecondInsurancePolicyInfo.TPID = secondEHC.EHCTPID.ToString();
                SelectedSecondInsurancePolicyInfo.TPName = secondEHC.EHCCompanyName;
                SelectedSecondInsurancePolicyInfo.PGroupNo = secondEHC.EHCPGroupNo;
                SelectedSecondInsurancePolicyInfo.IDCertNo = secondEHC.EHCIDCertNo;
                SelectedSecondInsurancePolicyInfo.PatientId = secondEHC.PatientID;
                SelectedSecondInsurancePolicyInfo.phIsSame = (byte?)secondEHC.EHCPolicyHolder;
                SelectedSecondInsurancePolicyInfo.ClaimantFirstName = secondEHC.EHCFirstName;
                SelectedSecondInsurancePolicyInfo.ClaimantLastName = secondEHC.EHCLastName;
                SelectedSecondInsurancePolicyInfo.ClaimantDOB = secondEHC.EHCDOB;
                SelectedSecondInsurancePolicyInfo.ClaimantInitial = secondEHC.EHCInitial;
                SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault(item => item.Description == secondEHC.cmbRelationshipToPH);

                if (SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder != null)
                {
                    SelectedSecondInsurancePolicyInfo.SelectedPersonalRelationshipType =
                        PersonalRelationshipTypeList.FirstOrDefault(item => item.Description == secondEHC.cmbPHDependant);
                }

                SelectedSecondInsuranceCompany = AllInsuranceList.FirstOrDefault(item => item.TPID == secondEHC.EHCTPID.ToString());
            }

            // The record is saved here during load, before the user edits anything. Leaving the
            // window without a save therefore has to go through DiscardCurrentPred.
            DbContext.PaperWorks.Add(Predetermination);
            DbContext.SaveChanges();

            // Locking happens after SaveChanges, so the label carries the saved number, e.g. "Pred
            // 42".
            Locker = CreateLocker();
            Lock(Locker, $"Pred {Predetermination.ReportID}", true);
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            // The work runs on a pool thread, and WhenAny waits for it without rethrowing a
            // failure.
            var task = new Task(LoadRequiredData);
            task.Start();
            await Task.WhenAny(task);
            // InnerException unwraps the AggregateException and is null on success. Failures
            // inside GetCompleteData or GetPatient never reach this result, because they run later
            // on the dispatcher.
            return task.Exception?.InnerException;
        }

        protected override void OnDiscard(object commandParameter)
        {
            // The flag is set first, so the closing handler returns without asking once the
            // discard closes the window.
            IsSaveAsDraftOrDiscard = true;
            DiscardCurrentPred();
        }

        protected override void OnOwnerWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The question is skipped once the user has saved or discarded. A user without create
            // rights gets the draft discarded without asking.
            // Answering No cancels the close and keeps the draft. Answering Yes discards it.
            if (IsSaveAsDraftOrDiscard)
                return;

            if (!CommonData.eClaimsUserRole.CreateClaim)
            {
                DiscardCurrentPred();
                return;
            }

            if (MessageBox.Show(DiscardDraftMessage, DiscardDraftHeader, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }
            DiscardCurrentPred();
        }
        /// <summary>
        /// Runs on the background task. It reads everything in sequence from the shared DbContext
        /// and finishes by posting the results to the UI thread.
        /// </summary>
        void LoadRequiredData()
        {
            var context = DbContext;
            // Each step returns early if the context is disposing. Nothing is then posted, so
            // GetPatient never runs and no record is created.
            if (context.Disposing) return;
            // Only service codes whose group type is "eClaims" are loaded, ordered by code.
            var serviceCodes = context.ServiceCodes.Where(service => service.ServiceCodesGroup.Type == "eClaims").OrderBy(item => item.ServiceCode1).ToList();
            foreach (var code in serviceCodes)
            {
                if (context.Disposing) return;
                foreach (var hcaiEClaimsStaffType in code.EClaimsServeCodeToProviderTypeRelations)
                {
                    if (context.Disposing) return;
                    // Each relation's StaffType is read here on the background task, so any
                    // loading this triggers happens off the UI thread.
                    var x = hcaiEClaimsStaffType.StaffType;
                }
            }
            if (context.Disposing) return;
            var insuranceCompanies = context.Third_Party.ToList();

            if (context.Disposing) return;
            var clientCase = context.Client_Case.Find(CaseId);

            if (context.Disposing) return;
            // Only this case's coverages whose Status is 1 are passed on to GetPatient.
            var policies = context.ClientCaseEHCCoverages.Where(insurance => insurance.CaseID == clientCase.CaseID && insurance.Status == 1).ToList();
            
            if (context.Disposing) return;
            var providers = context.eClaimsProviderRegistrations.Where(provider => provider.IsAvailable).ToList();

            if (context.Disposing) return;
            // Takes the first business center that has an eClaims OIN. It may be null, and
            // GetCompleteData then leaves the payee list empty.
            var businessCenter = context.Business_Center.FirstOrDefault(company => !string.IsNullOrEmpty(company.eClaimsOIN));
            if (context.Disposing) return;
            // Only entries with a positive ehcFee are kept. In the combined list, activities come
            // first and products after, each ordered by ItemId.
            var activities = context.Activities.Where(item => item.active_activity == 1 && item.ehcFee > 0).ToList();
            if (context.Disposing) return;
            var products = context.Products.Where(item => item.status == 1 && item.ehcFee > 0).ToList();
            if (context.Disposing) return;
            var items = new List<IActivityOrProduct>();
            items.AddRange(activities.OrderBy(activity => activity.ItemId));
            items.AddRange(products.OrderBy(product => product.ItemId));

            // No referral is loaded here; null is passed through to GetPatient.
            Referral referral = null;

            if (context.Disposing) return;
            // The number is the highest ReportID over all PaperWorks plus one, e.g. 41 gives 42;
            // an empty table gives 1.
            if (context.PaperWorks.Any())
                _predNumber = (context.PaperWorks.Max(invoice => invoice.ReportID)) + 1;
            else
                _predNumber = 1;

            if (context.Disposing) return;
            // BeginInvoke returns at once, so the background task ends before GetCompleteData runs
            // on the dispatcher thread with these loaded entities.
            Dispatcher.BeginInvoke(new Action<IEnumerable<ClientCaseEHCCoverage>, Referral, Client_Case, IEnumerable<Third_Party>, IEnumerable<eClaimsProviderRegistration>, Business_Center, IEnumerable<IActivityOrProduct>, IEnumerable<ServiceCode>>(GetCompleteData), policies,
                referral, clientCase, insuranceCompanies, providers, businessCenter, items, serviceCodes);
        }
        /// <summary>
        /// Runs on the UI thread. It replaces the bound collections with the loaded data and must
        /// finish those assignments before GetPatient, which reads them.
        /// </summary>
        private void GetCompleteData(IEnumerable<ClientCaseEHCCoverage> insPoliciesArg, Referral referralArg, Client_Case clCaseArg, IEnumerable<Third_Party> insuranceCompaniesAgr, IEnumerable<eClaimsProviderRegistration> providersArg, Business_Center businessCenterArg, IEnumerable<IActivityOrProduct> itemsArg, IEnumerable<ServiceCode> serviceCodesArg)
        {
            ServiceCodes = new ObservableCollection<ServiceCode>(serviceCodesArg);
            // The registered list takes only eClaims-available companies of the allowed types. The
            // wider list also admits companies with Status 1; the first insurer is matched against
            // the registered list and the second against the wider one.
            RegisteredInsuranceList = new ObservableCollection<InsuranceCompany>(GetInsuranceCompanies(insuranceCompaniesAgr.Where(item => item.eClaimsIsAvailable && InsuranceTypes.Contains(item.Type)), true));
            AllInsuranceList = new ObservableCollection<InsuranceCompany>(GetInsuranceCompanies(insuranceCompaniesAgr.Where(item => (item.eClaimsIsAvailable || item.Status == 1) && InsuranceTypes.Contains(item.Type)), false));
            ClientCase = clCaseArg;
            SelectedProvincialMedicalPlans = ProvincialMedicalPlans.FirstOrDefault();
            // A blank policy info is created here, and GetPatient fills it in place when the first
            // coverage matches.
            SelectedFirstInsurancePolicyInfo = new InsurancePolicyInfo();
            SelectedServiceRenderedLocation = ServiceRenderedLocations.FirstOrDefault(item => item.Value == DedaultServiceRenderedLocation);
            Providers = new ObservableCollection<eClaimsProviderRegistration>(providersArg.OrderBy(item => item.Name));
            // The business center, when present, is always the first payee. GetPatient may append
            // the policy holder after it.
            PayeeList = businessCenterArg == null ? new ObservableCollection<ICompanyOrProvider>() : new ObservableCollection<ICompanyOrProvider>(new List<ICompanyOrProvider> { businessCenterArg });
            Items = new ObservableCollection<IActivityOrProduct>(itemsArg);
            SelectedPayee = PayeeList.FirstOrDefault();
            SelectedProvider = null;
            // Only ClientCase is null-checked here; Client is read directly.
            HeaderTitle = $"New Predetermination for {ClientCase?.Client.ClientName}";
            RefreshPredItemsInformation();
            // Called last because it depends on the insurance lists, ClientCase, PayeeList and
            // SelectedFirstInsurancePolicyInfo assigned above.
            GetPatient(insPoliciesArg, referralArg);
        }
    }
}
