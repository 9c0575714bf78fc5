/*
 * Loads a stored predetermination and its charges into the predetermination form for editing. The
 * public constructor builds the edit panels and the header commands the user's role allows, then
 * starts the load. The protected constructor holds the setup shared with the preview subclass and
 * does not load. OnRefresh reads the lookup lists, the PaperWork row with its EClaimsPred, and the
 * stored goods-and-services rows on a worker task, then queues SetLoadedData on the UI thread.
 * SetLoadedData fills the lists first and only then matches each stored value against them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.Models;
using Client.Base.ViewModels;
using eClaim.Models;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using GeneralLogInfrastructure;
using UniversalCommunications.Notifications;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Opens a stored predetermination draft in the predetermination form: the draft, its items
    /// and the lookup lists are read on a worker thread, and the selections are set back from the
    /// stored EClaimsPred fields, so a save writes back what was loaded.
    /// </summary>
    public class EClaimPredEditViewModel : EClaimPredViewModel
    {
        /// <summary>
        /// Key of the PaperWork row (ReportID) and of its OCFGoodsAndServices rows; set once, in
        /// the protected constructor.
        /// </summary>
        protected readonly double PredId;

        public EClaimPredEditViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, double predId, bool isOnlyPreview = false, string submitValidError = "")
            : this(ownerWindow, tableOfContentViewModelViewManager, predId, isOnlyPreview, submitValidError, "EClaimInvoices/EclaimPredCreateView.xaml", "EclaimPredCreateViewTemplate")
        {
            // These four panels are created only here, so a subclass that calls the protected
            // constructor gets ClientInfo but none of them.
            PredInfo = new PredInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            PolicyInfo = new PolicyInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            PredMedicalPlanInfo = new PredMedicalPlanInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            PredItemsInfo = new PredItemsInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            WindowTitle = "Edit Predetermination " + CommonData.LoggedInInformation;
            if (CommonData.eClaimsUserRole.PreviewDocumentAuditLog)
                HeaderPanelCommands.Add(ViewLogCommand);
            HeaderPanelCommands.Add(DiscardCommand);
            // Without create rights, or in preview only, closing never asks about unsaved changes.
            if (CommonData.eClaimsUserRole.CreateClaim && !isOnlyPreview)
                HeaderPanelCommands.Add(SaveDraftCommand);
            else
                IsSaveAsDraftOrDiscard = true;
            if (CommonData.eClaimsUserRole.SubmitClaim && !isOnlyPreview)
                HeaderPanelCommands.Add(SubmitCommand);
            // The load starts only once the panels and commands above exist.
            Refresh(SearchObject);
        }

        /// <summary>
        /// Common part of the edit and preview screens; the caller picks the template and starts
        /// the load once its own child view models exist.
        /// </summary>
        protected EClaimPredEditViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, double predId, bool isOnlyPreview, string submitValidError,
            string templatesResourceDictionary, string viewTemplate)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            PredId = predId;
            IsOnlyPreview = isOnlyPreview;
            SubmittionErrors = submitValidError;
            LogOperationName = "Modified";
            GeneralLogCategory = GeneralLogManager.LogCategories.Change;
            TemplatesResourceDictionary = templatesResourceDictionary;
            ViewTemplate = viewTemplate;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            // ClientInfo is the one panel built here, so the edit and preview screens both get it.
            ClientInfo = new ClientInfoViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            // Uses the same key string that EClaimBatchPreViewViewModel listens on, so an open
            // batch window can reload when a notification with it is sent.
            NotifyCommand = new NotificationCommand(Guid.NewGuid().ToString(), EClaimCommandsModel.NewClaimName + "-InvoceGeneralInfo/PaperWork", Environment.MachineName, CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);
            InvolveModificationListener();
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            var task = new Task(() =>
            {
                try
                {
                    var dbContext = DbContext;
                    // Disposing is checked between queries so that a window closed mid-load stops
                    // early; returning leaves exception null and never queues SetLoadedData.
                    if (dbContext.Disposing) return;
                    var serviceCodes = dbContext.ServiceCodes.Where(service => service.ServiceCodesGroup.Type == "eClaims").OrderBy(item => item.ServiceCode1).ToList();
                    // The provider-type relations are read here, on the worker thread.
                    foreach (var relation in serviceCodes.SelectMany(service => service.EClaimsServeCodeToProviderTypeRelations))
                    {
                        if (dbContext.Disposing) return;
                        var staff = relation.StaffType;
                    }
                    if (dbContext.Disposing) return;
                    var insuranceCompanies = dbContext.Third_Party.ToList();
                    // Include loads EClaimsPred with the row, since SetLoadedData reads its fields
                    // at once.
                    var pred = dbContext.PaperWorks.Include(item => item.EClaimsPred).FirstOrDefault(item => item.ReportID == PredId);
                    // A missing row becomes an exception that the catch below returns to the
                    // caller, so nothing is shown.
                    if (pred == null)
                        throw new InvalidOperationException($"Predetermination {PredId} is not found");
                    var clientCase = dbContext.Client_Case.Find(pred.CaseID);
                    if (dbContext.Disposing) return;
                    // Only available registrations are listed, so a stored provider that is no
                    // longer available finds no match in SetLoadedData.
                    var providers = dbContext.eClaimsProviderRegistrations.Where(provider => provider.IsAvailable).ToList();
                    // The first business center with a non-empty eClaimsOIN is the only payee
                    // candidate; if there is none, the payee list is empty.
                    var businessCenter = dbContext.Business_Center.FirstOrDefault(company => !string.IsNullOrEmpty(company.eClaimsOIN));
                    var items = new List<IActivityOrProduct>();
                    // Activities come before products; each set is filtered in the query (active
                    // or status 1, and ehcFee above 0) and sorted by ItemId in memory after
                    // ToList.
                    items.AddRange(dbContext.Activities.Where(item => item.active_activity == 1 && item.ehcFee > 0).ToList().OrderBy(activity => activity.ItemId));
                    items.AddRange(dbContext.Products.Where(item => item.status == 1 && item.ehcFee > 0).ToList().OrderBy(product => product.ItemId));
                    if (dbContext.Disposing) return;
                    // Stored rows come back in ItemOrder, which keeps the saved line order.
                    var predItems = dbContext.OCFGoodsAndServices.Where(item => item.ReportID == PredId).OrderBy(item => item.ItemOrder).ToList();

                    // All results go over in one queued call so the properties are set together on
                    // the UI thread; BeginInvoke does not wait, so the task can complete first.
                    Dispatcher.BeginInvoke((Action)(() => SetLoadedData(pred, clientCase, insuranceCompanies, providers, businessCenter, items, predItems, serviceCodes)));
                }
                catch (Exception e)
                {
                    exception = e;
                }
            });
            task.Start();
            await task;
            return exception;
        }

        private void SetLoadedData(PaperWork pred, Client_Case clientCase, IEnumerable<Third_Party> insuranceCompanies, IEnumerable<eClaimsProviderRegistration> providers,
            Business_Center businessCenter, IEnumerable<IActivityOrProduct> items, IEnumerable<OCFGoodsAndService> predItems, IEnumerable<ServiceCode> serviceCodes)
        {
            var ePred = pred.EClaimsPred;
            ServiceCodes = new ObservableCollection<ServiceCode>(serviceCodes);
            // Registered insurers need eClaimsIsAvailable; the wider list below also takes any
            // with Status 1.
            RegisteredInsuranceList = new ObservableCollection<InsuranceCompany>(GetInsuranceCompanies(insuranceCompanies.Where(item => item.eClaimsIsAvailable && InsuranceTypes.Contains(item.Type)), true));
            AllInsuranceList = new ObservableCollection<InsuranceCompany>(GetInsuranceCompanies(insuranceCompanies.Where(item => (item.eClaimsIsAvailable || item.Status == 1) && InsuranceTypes.Contains(item.Type)), false));
            ClientCase = clientCase;
            CaseId = pred.CaseID;
            Providers = new ObservableCollection<eClaimsProviderRegistration>(providers.OrderBy(item => item.Name));
            // The payee list holds at most the business center found above, and it is preselected;
            // with none, SelectedPayee is null.
            PayeeList = businessCenter == null ? new ObservableCollection<ICompanyOrProvider>() : new ObservableCollection<ICompanyOrProvider>(new List<ICompanyOrProvider> { businessCenter });
            SelectedPayee = PayeeList.FirstOrDefault();
            Items = new ObservableCollection<IActivityOrProduct>(items);
            Predetermination = pred;
            ePred.GetReferralName();
            ePred.GetReferralAddress();

            // Each selection below is looked up by its stored value. A value missing from its list
            // leaves the selection null, e.g. a provider registration that is no longer available.
            SelectedProvider = Providers.FirstOrDefault(provider => provider.Id == ePred.ProviderRegistrationId);
            SelectedProvincialMedicalPlans = ProvincialMedicalPlans.FirstOrDefault(item => item.Value == ePred.ProvincialMedicalPlan);
            // Only the service location falls back, to DedaultServiceRenderedLocation, when the
            // stored value is not in the list.
            SelectedServiceRenderedLocation = ServiceRenderedLocations.FirstOrDefault(item => item.Value == ePred.ServiceRenderedLocation)
                                              ?? ServiceRenderedLocations.FirstOrDefault(item => item.Value == DedaultServiceRenderedLocation);
            // An empty stored accident type leaves SelectedAccidentType as it was rather than
            // clearing it.
            if (!string.IsNullOrEmpty(ePred.AccidentType))
                SelectedAccidentType = AccidentTypes.FirstOrDefault(item => item.Value == ePred.AccidentType);

            // The first policy info is always a new object, filled only when a first insurer name
            // was saved; the second is replaced only when a second insurer name was saved.
            SelectedFirstInsurancePolicyInfo = new InsurancePolicyInfo();
            // An empty first insurer means none was saved; that section opens in search mode.
            if (!string.IsNullOrEmpty(ePred.EHC1CompanyName))
            {
                // A saved insurer missing from the registered list leaves the company null, but
                // the policy fields below are still restored.
                SelectedFirstInsuranceCompany = RegisteredInsuranceList.FirstOrDefault(insurance => insurance.TPID == ePred.EHC1CompanyId);
                SelectedFirstInsurancePolicyInfo.TPID = ePred.EHC1CompanyId;
                SelectedFirstInsurancePolicyInfo.TPName = ePred.EHC1CompanyName;
                SelectedFirstInsurancePolicyInfo.PGroupNo = ePred.EHC1PGroupNo;
                SelectedFirstInsurancePolicyInfo.IDCertNo = ePred.EHC1IDCertNo;
                SelectedFirstInsurancePolicyInfo.ClaimantInitial = ePred.EHC1ClaimantInitial;
                SelectedFirstInsurancePolicyInfo.PatientId = ePred.EHC1PatientId;
                SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault(item => item.Value == ePred.EHC1RelationshipToPolicyHolder);
                SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType = PersonalRelationshipTypeList.FirstOrDefault(item => item.Value == ePred.EHC1PersonalRelationshipType);
                SelectedFirstInsurancePolicyInfo.phIsSame = ePred.EHC1phIsSame;
                SelectedFirstInsurancePolicyInfo.ClaimantFirstName = ePred.EHC1ClaimantFirstName;
                SelectedFirstInsurancePolicyInfo.ClaimantLastName = ePred.EHC1ClaimantLastName;
                SelectedFirstInsurancePolicyInfo.ClaimantDOB = ePred.EHC1ClaimantDOB;
            }
            else
            {
                IsFistInsuranceInSearchMode = true;
            }

            if (!string.IsNullOrEmpty(ePred.EHC2CompanyName))
            {
                // Matched in AllInsuranceList, so an unregistered second insurer with Status 1 can
                // still be selected.
                SelectedSecondInsuranceCompany = AllInsuranceList.FirstOrDefault(insurance => insurance.TPID == ePred.EHC2CompanyId);
                SelectedSecondInsurancePolicyInfo = new InsurancePolicyInfo
                {
                    TPID = ePred.EHC2CompanyId,
                    TPName = ePred.EHC2CompanyName,
                    PGroupNo = ePred.EHC2PGroupNo,
                    IDCertNo = ePred.EHC2IDCertNo,
                    ClaimantInitial = ePred.EHC2ClaimantInitial,
                    PatientId = ePred.EHC2PatientId,
                    SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault(item => item.Value == ePred.EHC2RelationshipToPolicyHolder),
                    SelectedPersonalRelationshipType = PersonalRelationshipTypeList.FirstOrDefault(item => item.Value == ePred.EHC2PersonalRelationshipType),
                    phIsSame = ePred.EHC2phIsSame,
                    ClaimantFirstName = ePred.EHC2ClaimantFirstName,
                    ClaimantLastName = ePred.EHC2ClaimantLastName,
                    ClaimantDOB = ePred.EHC2ClaimantDOB
                };
            }

            // Stored rows get their item, tax and service code back, and minutes from the hours.
            foreach (var item in predItems)
            {
                // Each stored row is rematched by item ID, tax code and service code; a code no
                // longer in its list leaves that selection null.
                item.SelectedItem = Items.FirstOrDefault(i => i.ItemId == item.ItemID);
                item.SelectedTax = Taxes.FirstOrDefault(tax => tax.TaxCode == item.ItemTaxID);
                item.SelectedServiceCode = ServiceCodes.FirstOrDefault(code => code.ServiceCode1 == item.ItemServiceCode);
                // Only hourly rows get minutes: the base unit times 60, rounded half to even, e.g.
                // 0.75 hr gives 45 and 1.5 hr gives 90; a null base unit or any other measure
                // gives 0.
                item.NotifyItemMin = item.ItemMeasure == "hr" ? (int)Math.Round((item.ItemBaseUnit ?? 0) * 60, MidpointRounding.ToEven) : 0;
            }
            PredItems = new ObservableCollection<OCFGoodsAndService>(predItems);
            if (!IsOnlyPreview)
                PredAddNewCharge();
            // Runs after PredItems holds the restored rows and any added charge row.
            RefreshPredItemsInformation();
            // The header reads "Predetermination" in preview and "Edit Predetermination"
            // otherwise, then the client's name, which is empty when the case or client is null.
            HeaderTitle = $"{(IsOnlyPreview ? "Predetermination" : "Edit Predetermination")} for {ClientCase?.Client?.ClientName}";
        }
    }
}
