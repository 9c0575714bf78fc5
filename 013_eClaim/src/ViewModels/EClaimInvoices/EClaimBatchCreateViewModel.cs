/*
 * Builds a new eClaims batch from unbilled charges. A background load collects active
 * first-insurance policies, checks each case's patient and policy data, filters its charges
 * against registered providers and service codes, and publishes cases, valid charges, policies and
 * insurers on the UI thread. The user picks error-free cases through SelectionCommand, and
 * CalculateSummary keeps Summary and IsAllPatientsSelected in step with that choice.
 * CreateAndSubmitCommand validates the window, asks for terms acceptance, saves and locks a batch
 * row, and has GenerateInvoices and CreateInvoice turn the selection into invoices of at most 31
 * charges each. The batch is then requested for submission, and the window switches to a preview
 * view model that takes over the lock, so invoices are always built from whatever the last
 * completed refresh published.
 */
using Client.Base.ViewModels;
using Client.Base.Models;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.Windows;
using CustomElements.Commands;
using CustomElements.Validation.Management;
using eClaim.Dialogs;
using eClaim.Models;
using eClaim.Requests;
using eClaim.Resources;
using GeneralLogInfrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Veldenia.Models;
using UniversalCommunications.Locking;
using UniversalInfrastructure.Communication.EClaimsProcess;
using System.Data.Entity;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// View model for the new-batch window. Its state lives in dependency properties bound by the
    /// view template, plus a few plain collections that only the refresh fills and the submit path
    /// reads.
    /// </summary>
    public class EClaimBatchCreateViewModel : EClaimViewModel
    {
        /// <summary>
        /// Cases found by the last refresh, sorted by patient name. Each row carries the Errors and
        /// Warnings text and the IsSelected flag that drive selection and submission.
        /// </summary>
        public static readonly DependencyProperty ClientCasesProperty
            = DependencyProperty.Register("ClientCases", typeof(ObservableCollection<ClientCaseForSearch>),
                typeof(EClaimBatchCreateViewModel), null);
        /// <summary>
        /// Active first-insurance policies for cases that had charges in range, one for each listed
        /// case. GenerateInvoices matches them to selected cases by CaseID.
        /// </summary>
        public static readonly DependencyProperty ClientPoliciesProperty
            = DependencyProperty.Register("ClientPolicies", typeof(ObservableCollection<ClientCaseEHCCoverage>),
                typeof(EClaimBatchCreateViewModel), null);
        /// <summary>
        /// Active second-insurance policies, holding only those found for listed cases. A case with
        /// none gets no second-insurer fields on its invoices.
        /// </summary>
        public static readonly DependencyProperty ClientSecondPoliciesProperty
            = DependencyProperty.Register("ClientSecondPolicies", typeof(ObservableCollection<ClientCaseEHCCoverage>),
                typeof(EClaimBatchCreateViewModel), null);
        /// <summary>
        /// The change callback copies the new start date into StartDisplayDateForEndDate, so the
        /// end-date picker's display window opens at the chosen start.
        /// </summary>
        public static readonly DependencyProperty StartDateProperty
            = DependencyProperty.Register("StartDate", typeof(DateTime),
                typeof(EClaimBatchCreateViewModel), new PropertyMetadata((d, e) =>
                {
                    // A boxed DateTime is never null, so the type test alone decides whether the
                    // copy happens.
                    if (e.NewValue != null && d is EClaimBatchCreateViewModel viewModel)
                        viewModel.StartDisplayDateForEndDate = (DateTime)e.NewValue;
                }));
        /// <summary>
        /// The change callback copies the new end date into EndDisplayDateForStartDate, so the
        /// start-date picker's display window ends at the chosen end.
        /// </summary>
        public static readonly DependencyProperty EndDateProperty
            = DependencyProperty.Register("EndDate", typeof(DateTime),
                typeof(EClaimBatchCreateViewModel), new PropertyMetadata((d, e) =>
                {
                    if (e.NewValue != null && d is EClaimBatchCreateViewModel viewModel)
                        viewModel.EndDisplayDateForStartDate = (DateTime)e.NewValue;
                }));
        /// <summary>
        /// The batch date chosen in the view. Its date part becomes both the batch's BatchDate and
        /// each invoice's eClaims InvoiceDate.
        /// </summary>
        public static readonly DependencyProperty BatchCreationDateProperty
            = DependencyProperty.Register("BatchCreationDate", typeof(DateTime?),
                typeof(EClaimBatchCreateViewModel), null);
        /// <summary>
        /// The header "select all" state. Only CalculateSummary and the end of a refresh change it,
        /// and a refresh always resets it to false.
        /// </summary>
        public static readonly DependencyProperty IsAllPatientsSelectedProperty
            = DependencyProperty.Register("IsAllPatientsSelected", typeof(bool),
                typeof(EClaimBatchCreateViewModel), new PropertyMetadata(false));
        /// <summary>
        /// Selection text in the form of SummaryFormat, for example "3/10 items selected".
        /// </summary>
        public static readonly DependencyProperty SummaryProperty
            = DependencyProperty.Register("Summary", typeof(string), typeof(EClaimBatchCreateViewModel), null);
        /// <summary>
        /// The four display-date properties bound the calendars of the two date pickers. The
        /// constructor starts each range 30 days back and ends it today, and the StartDate and
        /// EndDate callbacks move the inner bounds afterwards.
        /// </summary>
        public static readonly DependencyProperty StartDisplayDateForStartDateProperty
            = DependencyProperty.Register("StartDisplayDateForStartDate", typeof(DateTime),
            typeof(EClaimBatchCreateViewModel), null);
        public static readonly DependencyProperty EndDisplayDateForStartDateProperty
            = DependencyProperty.Register("EndDisplayDateForStartDate", typeof(DateTime),
            typeof(EClaimBatchCreateViewModel), null);
        public static readonly DependencyProperty StartDisplayDateForEndDateProperty
            = DependencyProperty.Register("StartDisplayDateForEndDate", typeof(DateTime),
            typeof(EClaimBatchCreateViewModel), null);
        public static readonly DependencyProperty EndDisplayDateForEndDateProperty
            = DependencyProperty.Register("EndDisplayDateForEndDate", typeof(DateTime),
            typeof(EClaimBatchCreateViewModel), null);

        /// <summary>
        /// The first placeholder is the number of selected error-free cases, and the second is the
        /// count of all listed cases, including those with errors.
        /// </summary>
        private const string SummaryFormat = "{0}/{1} items selected";

        public ObservableCollection<ClientCaseForSearch> ClientCases
        {
            get => (ObservableCollection<ClientCaseForSearch>)GetValue(ClientCasesProperty);
            set => SetValue(ClientCasesProperty, value);
        }
        public ObservableCollection<ClientCaseEHCCoverage> ClientPolicies
        {
            get => (ObservableCollection<ClientCaseEHCCoverage>)GetValue(ClientPoliciesProperty);
            set => SetValue(ClientPoliciesProperty, value);
        }
        public ObservableCollection<ClientCaseEHCCoverage> ClientSecondPolicies
        {
            get => (ObservableCollection<ClientCaseEHCCoverage>)GetValue(ClientSecondPoliciesProperty);
            set => SetValue(ClientSecondPoliciesProperty, value);
        }
        public DateTime StartDate
        {
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }
        public DateTime EndDate
        {
            get => (DateTime)GetValue(EndDateProperty);
            set => SetValue(EndDateProperty, value);
        }
        public DateTime BatchCreationDate
        {
            get => (DateTime)GetValue(BatchCreationDateProperty);
            set => SetValue(BatchCreationDateProperty, value);
        }
        public bool IsAllPatientsSelected
        {
            get => (bool)GetValue(IsAllPatientsSelectedProperty);
            set => SetValue(IsAllPatientsSelectedProperty, value);
        }
        public string Summary
        {
            get => (string)GetValue(SummaryProperty);
            set => SetValue(SummaryProperty, value);
        }
        public DateTime StartDisplayDateForStartDate
        {
            get => (DateTime)GetValue(StartDisplayDateForStartDateProperty);
            set => SetValue(StartDisplayDateForStartDateProperty, value);
        }
        public DateTime EndDisplayDateForStartDate
        {
            get => (DateTime)GetValue(EndDisplayDateForStartDateProperty);
            set => SetValue(EndDisplayDateForStartDateProperty, value);
        }
        public DateTime StartDisplayDateForEndDate
        {
            get => (DateTime)GetValue(StartDisplayDateForEndDateProperty);
            set => SetValue(StartDisplayDateForEndDateProperty, value);
        }
        public DateTime EndDisplayDateForEndDate
        {
            get => (DateTime)GetValue(EndDisplayDateForEndDateProperty);
            set => SetValue(EndDisplayDateForEndDateProperty, value);
        }
        /// <summary>
        /// Valid charges of every listed case from the last refresh, with a new collection each
        /// time. GenerateInvoices filters it by CaseID and groups it by provider.
        /// </summary>
        public ObservableCollection<ClientCaseCharge> BatchCaseCharges { get; private set; } = new ObservableCollection<ClientCaseCharge>();
        /// <summary>
        /// Runs for the select-all checkbox. The view passes the checkbox as the command argument.
        /// </summary>
        public ModelCommand SelectionCommand { get; } = new ModelCommand();
        /// <summary>
        /// Re-runs the search with the current dates and insurer.
        /// </summary>
        public NamedModelCommand RefreshCommand { get; } = new NamedModelCommand() { Name = "Search" };
        /// <summary>
        /// Added to the header panel only when the user's role allows claim submission.
        /// </summary>
        public IconModelCommand CreateAndSubmitCommand { get; } = new IconModelCommand()
        {
            Name = "Submit",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Client.Base;component/Resources/Images/Blue/send-blue.png", UriKind.Relative))
        };
        /// <summary>
        /// Validator for the date range fields. It returns an error text or null, and the second
        /// argument tells whether the text belongs to the "From" field.
        /// </summary>
        public Func<string, object, string> RangeDate_Validate { get; }

        /// <summary>
        /// The third base argument is passed as false. The constructor ends by starting the first
        /// load through Refresh(SearchObject) and by starting a modification listener under a key
        /// built from the new-claim name.
        /// </summary>
        public EClaimBatchCreateViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager, false)
        {
            // Checks typed text against the currently bound dates, not against the text typed in
            // the other field. For example, a "From" text later than EndDate returns the range
            // error, while an unparsable text returns the format error.
            RangeDate_Validate = (string text, object ValidationObject) =>
            {
                if (!DateTime.TryParse(text, out DateTime date))
                    return "format is incorrect";

                // Any value other than "From" is treated as the end-date field and compared with
                // StartDate.
                string err = "the date range is incorrect";
                if (ValidationObject.Equals("From"))
                {
                    if (date > EndDate)
                        return err;
                }
                else
                {
                    if (date < StartDate)
                        return err;
                }

                // Null tells the validation framework that the text is valid.
                return null;
            };
            // Both pickers start showing the last 30 days through today. The StartDate and EndDate
            // callbacks later narrow these bounds.
            StartDisplayDateForStartDate = DateTime.Now.Date.AddDays(-30);
            StartDisplayDateForEndDate = DateTime.Now.Date.AddDays(-30);
            EndDisplayDateForStartDate = DateTime.Now.Date;
            EndDisplayDateForEndDate = DateTime.Now.Date;
            // BatchCreationDate keeps the time of day, but every place that uses it takes only
            // .Date.
            BatchCreationDate = DateTime.Now;
            GeneralLogCategory = GeneralLogManager.LogCategories.eClaimInfo;
            TemplatesResourceDictionary = @"EClaimInvoices/EClaimBatchCreateView.xaml";
            ViewTemplate = "EClaimBatchCreateViewTemplate";
            HeaderTitle = "New eClaims Batch";
            WindowTitle = HeaderTitle + " " + CommonData.LoggedInInformation;
            // The commands are wired before the first Refresh so that a command can run as soon as
            // data arrives.
            SelectionCommand.Executed += SelectionCommand_Executed;
            RefreshCommand.Executed += RefreshCommand_Executed;
            CreateAndSubmitCommand.Executed += CreateAndSubmitCommand_Executed;
            HeaderPanelCommands.Add(DiscardCommand);
            // The submit button appears only for users whose role has SubmitClaim, and Discard is
            // always added.
            if (CommonData.eClaimsUserRole.SubmitClaim) HeaderPanelCommands.Add(CreateAndSubmitCommand);
            // The template is resolved from the dictionary and key set just above, so those two
            // assignments must come first.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            Refresh(SearchObject);
            InvolveModificationListener();
            StartModificationListener($"{EClaimCommandsModel.NewClaimName}-InvoceGeneralInfo/PaperWork");
        }

        /// <summary>
        /// Loads the candidate cases on a worker task and returns any exception it caught instead
        /// of throwing it. The result lists are built locally and handed to the dispatcher in one
        /// call, so the bound properties change together.
        /// </summary>
        protected override async System.Threading.Tasks.Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            // An unset DateTime dependency property holds default(DateTime), which formats as
            // 01/01/0001. In that case the range falls back to the 30 days ending today: with no
            // dates picked, it runs from today minus 30 days to today.
            DateTime startDate = StartDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) != "01/01/0001"
                ? StartDate.Date : DateTime.Now.Date.AddDays(-30).Date;
            DateTime endDate = EndDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) != "01/01/0001"
                ? EndDate.Date : DateTime.Now.Date;
            // Read on the UI thread before the task starts, because dependency properties can't be
            // read from the worker. A null or empty id means all registered insurers.
            string selectedInsuranceCompanyId = SelectedFirstInsuranceCompany?.TPID;
            // The list starts with an "All Insurers" entry whose TPID is empty. After the load,
            // selecting it restores the empty selection.
            List<InsuranceCompany> registeredInsuranceList = new List<InsuranceCompany>()
            { new InsuranceCompany { TPID = string.Empty, TPName = "All Insurers" } };

            var loading = new System.Threading.Tasks.Task(() =>
            {
                // The whole load reads this one context. Every Disposing check below ends the task
                // early without publishing results and without setting the exception, so the bound
                // collections keep their previous values.
                var dbContext = DbContext;
                List<ClientCaseForSearch> caseList = new List<ClientCaseForSearch>();
                List<ClientCaseCharge> validCharges = new List<ClientCaseCharge>();
                List<ClientCaseEHCCoverage> validPolicies = new List<ClientCaseEHCCoverage>();
                List<ClientCaseEHCCoverage> validSecondPolicies = new List<ClientCaseEHCCoverage>();

                try
                {
                    // Only service codes of the current invoice version are loaded, and the charge
                    // filter matches them by ServiceCode1.
                    List<ServiceCode> serviceCodes = (from service in dbContext.ServiceCodes
                                                      where service.ServiceCodesGroup.Type == InvoiceVersion
                                                      orderby service.ServiceCode1
                                                      select service).ToList();
                    if (dbContext.Disposing) return;

                    // Insurers must be eClaims-enabled, of one of InsuranceTypes, and have an OID
                    // root. They are appended after the "All Insurers" entry and sorted by name.
                    registeredInsuranceList.AddRange((
                        from ins in GetInsuranceCompanies(
                            from item in dbContext.Third_Party
                            where item.eClaimsIsAvailable && InsuranceTypes.Contains(item.Type)
                                && !string.IsNullOrEmpty(item.eClaimsOidRoot)
                            select item, true)
                        orderby ins.TPName
                        select ins).ToList());
                    if (dbContext.Disposing) return;

                    // Available provider registrations. They serve both the charge filter below
                    // and the Providers list that GenerateInvoices searches.
                    List<eClaimsProviderRegistration> regProviders = (from provider in dbContext.eClaimsProviderRegistrations
                                                                      where provider.IsAvailable
                                                                      select provider).ToList();
                    if (dbContext.Disposing) return;

                    // This list also holds the empty TPID of the "All Insurers" entry. Policies
                    // pass the query below only with a value in EHCTPID, so that entry matches
                    // nothing.
                    List<string> registeredInsuranceIds = (from i in registeredInsuranceList
                                                           select i.TPID).ToList();
                    if (dbContext.Disposing) return;

                    // Active first-insurance policies, either for all registered insurers or only
                    // for the selected one, compared as the string form of EHCTPID.
                    List<ClientCaseEHCCoverage> ehcCoverages = string.IsNullOrEmpty(selectedInsuranceCompanyId)
                        ? (from insurance in dbContext.ClientCaseEHCCoverages
                           where insurance.Status == 1 && insurance.WhichEHC == FirstInsurance
                           && insurance.EHCTPID.HasValue && registeredInsuranceIds.Contains(insurance.EHCTPID.ToString())
                           select insurance).ToList()
                        : (from insurance in dbContext.ClientCaseEHCCoverages
                           where insurance.Status == 1 && insurance.WhichEHC == FirstInsurance
                           && insurance.EHCTPID.HasValue && insurance.EHCTPID.ToString() == selectedInsuranceCompanyId
                           select insurance).ToList();
                    if (dbContext.Disposing) return;

                    // All active second-insurance policies, whatever the insurer. Each case later
                    // takes the first one with its CaseID.
                    List<ClientCaseEHCCoverage> secondEhcCoverages = (
                        from insurance in dbContext.ClientCaseEHCCoverages
                        where insurance.Status == 1 && insurance.WhichEHC == SecondInsurance
                        select insurance).ToList();
                    if (dbContext.Disposing) return;

                    // One pass for each first-insurance policy. A case is added only when it has
                    // charges in range, and errors are collected as text so that a case with
                    // problems is still listed but can't be selected.
                    foreach (var policy in ehcCoverages)
                    {
                        string errorMessage = null;
                        string warningMessage = null;
                        Client_Case caseItem = (from i in dbContext.Client_Case
                                                where i.CaseID == policy.CaseID
                                                select i).FirstOrDefault();
                        if (dbContext.Disposing) return;

                        // Keeps each case to one row. The first policy whose case produced a row
                        // wins, while a later policy for a case that had no charges runs the same
                        // query again and finds none again.
                        if (caseItem == null || caseList.Any(c => c.CaseID == caseItem.CaseID))
                            continue;

                        var policySecond = secondEhcCoverages.FirstOrDefault(p => p.CaseID == caseItem.CaseID);
                        if (dbContext.Disposing) return;

                        // Unbilled charges (BilledToStatus 0) of the current case type whose
                        // ChargeDate lies in the range with both ends included. The comparison
                        // uses .Value, so charges with no ChargeDate are not expected.
                        List <ClientCaseCharge> charges = (from charge in dbContext.ClientCaseCharges
                                                           where charge.CaseID == policy.CaseID
                                                             && charge.BilledToStatus == 0
                                                             && charge.CaseType == CurrentType
                                                             && (charge.ChargeDate.Value <= endDate.Date && charge.ChargeDate.Value >= startDate.Date)
                                                           select charge).ToList();
                        if (dbContext.Disposing) return;

                        // Cases without charges in range are skipped entirely, so no checks or
                        // rows are produced for them.
                        if (charges.Any())
                        {
                            if (dbContext.Disposing) return;

                            // Each failed check appends one line to errorMessage. Starting from
                            // null, the += concatenation yields just the new line.
                            if (caseItem.Client.DOB == null)
                                errorMessage += "Patient Date of Birth is missing." + Environment.NewLine;
                            if (dbContext.Disposing) return;

                            // Date of loss is required only for case types listed in
                            // AccidentsCaseTypes.
                            bool isAccidentCaseType = AccidentsCaseTypes.Contains(caseItem.CaseType);
                            if (isAccidentCaseType && caseItem.DOL == null)
                                errorMessage += "Date of Loss is missing." + Environment.NewLine;

                            if (string.IsNullOrEmpty(policy.EHCPGroupNo))
                                errorMessage += "Insurance Policy No is missing." + Environment.NewLine;
                            if (dbContext.Disposing) return;

                            if (string.IsNullOrEmpty(policy.EHCIDCertNo))
                                errorMessage += "Insurance Certificate No is missing." + Environment.NewLine;
                            if (dbContext.Disposing) return;

                            // Null parts concatenate as empty strings. For example, "AB12" +
                            // "345678" + null gives 10 characters, which passes, while a
                            // 26-character total adds the error.
                            if ((policy.EHCPGroupNo?.Trim() + policy.EHCIDCertNo?.Trim() + policy.PatientID?.Trim()).Length > 25)
                                errorMessage += "Length of Policy No + Certificate Id + Patient Id shold be less than 25." + Environment.NewLine;
                            if (dbContext.Disposing) return;

                            // Policy holder details are required only when the patient is not the
                            // policy holder. A null EHCPolicyHolder also counts as not self.
                            if ((int?)policy.EHCPolicyHolder != (int)EHCPolicyHolder.IsSelf)
                            {
                                if (string.IsNullOrEmpty(policy.EHCFirstName))
                                    errorMessage += "Policy Holder First Name is missing." + Environment.NewLine;
                                if (dbContext.Disposing) return;
                                if (string.IsNullOrEmpty(policy.EHCLastName))
                                    errorMessage += "Policy Holder Last Name is missing." + Environment.NewLine;
                                if (dbContext.Disposing) return;
                                if (string.IsNullOrEmpty(policy.cmbRelationshipToPH))
                                    errorMessage += "Relationship to Policy Holder is missing." + Environment.NewLine;
                                if (dbContext.Disposing) return;
                                // The dependent detail is required only when the relationship text
                                // equals FamilyDependent.
                                if (!string.IsNullOrEmpty(policy.cmbRelationshipToPH)
                                    && policy.cmbRelationshipToPH == FamilyDependent
                                    && string.IsNullOrEmpty(policy.cmbPHDependant))
                                    errorMessage += "Family Dependent is missing." + Environment.NewLine;
                                if (dbContext.Disposing) return;
                            }

                            // The second policy gets the same checks, with every message prefixed
                            // so the user can tell which insurer is incomplete.
                            if (policySecond != null)
                            {
                                if (string.IsNullOrEmpty(policySecond.EHCPGroupNo))
                                    errorMessage += "Second Insurance: Policy No is missing." + Environment.NewLine;
                                if (dbContext.Disposing) return;
                                if (string.IsNullOrEmpty(policySecond.EHCIDCertNo))
                                    errorMessage += "Second Insurance: Certificate No is missing." + Environment.NewLine;
                                if (dbContext.Disposing) return;
                                if ((policySecond.EHCPGroupNo?.Trim() + policySecond.EHCIDCertNo?.Trim() + policySecond.PatientID?.Trim()).Length > 25)
                                    errorMessage += "Second Insurance: Length of Policy No + Certificate Id + Patient Id shold be less than 25." + Environment.NewLine;
                                if (dbContext.Disposing) return;

                                if ((int?)policySecond.EHCPolicyHolder != (int)EHCPolicyHolder.IsSelf)
                                {
                                    if (string.IsNullOrEmpty(policySecond.EHCFirstName))
                                        errorMessage += "Secon Insurance: Policy Holder First Name is missing." + Environment.NewLine;
                                    if (dbContext.Disposing) return;
                                    if (string.IsNullOrEmpty(policySecond.EHCLastName))
                                        errorMessage += "Second Insurance: Policy Holder Last Name is missing." + Environment.NewLine;
                                    if (dbContext.Disposing) return;
                                    if (string.IsNullOrEmpty(policySecond.cmbRelationshipToPH))
                                        errorMessage += "Second Insurance: Relationship to Policy Holder is missing." + Environment.NewLine;
                                    if (dbContext.Disposing) return;
                                    if (!string.IsNullOrEmpty(policySecond.cmbRelationshipToPH)
                                        && policySecond.cmbRelationshipToPH == FamilyDependent
                                        && string.IsNullOrEmpty(policySecond.cmbPHDependant))
                                        errorMessage += "Second Insurance: Family Dependent is missing." + Environment.NewLine;
                                    if (dbContext.Disposing) return;
                                }
                            }

                            // A charge is valid when a registered provider has its provider id and
                            // matches either its MVA or its EHC code, when its service code exists
                            // for this invoice version, when that code is linked to the provider's
                            // staff type, and when the amount is above zero.
                            List<ClientCaseCharge> validInvoiceCharges = (
                                from c in charges.Select(c1 => new
                                {
                                    c1,
                                    prov = regProviders.FirstOrDefault(item => item.resource_id == c1.ItemProviderID &&
                                        (item.StaffType.MVACode == c1.ItemProviderCode ||
                                        item.StaffType.EHCCode == c1.ItemProviderEHCCode))
                                })
                                let serCode = serviceCodes.FirstOrDefault(s => s.ServiceCode1 == c.c1.ItemServiceCode)
                                let isRegistered = c.prov != null
                                let isServiceCodeValid = serCode != null && isRegistered &&
                                    serCode.EClaimsServeCodeToProviderTypeRelations.Any(pr => pr.StaffTypeID == c.prov.StaffTypesId)
                                select new { c, serCode, isRegistered, isServiceCodeValid })
                                .Where(c => c.isRegistered && c.isServiceCodeValid && c.c.c1.Amount > 0.0)
                                .Select(c => c.c.c1)
                                .ToList();
                            if (dbContext.Disposing) return;

                            // For example, 5 charges with 3 valid give "Valid charges 3 out of
                            // 5.". With 0 valid, the case also gets an error and can't be
                            // selected. Only a case that has no valid charges at all gets this
                            // error.
                            if (charges.Count - validInvoiceCharges.Count > 0)
                            {
                                warningMessage = $"Valid charges {validInvoiceCharges.Count} out of {charges.Count}.";
                                if (!validInvoiceCharges.Any())
                                    errorMessage += "There are no valid charges." + Environment.NewLine;
                            }
                            if (dbContext.Disposing) return;

                            // The insurer name shown in the row comes from the registered list. If
                            // no entry matches, the name is left empty.
                            var selectedInsurance = registeredInsuranceList.FirstOrDefault(ins => ins.TPID == $"{policy.EHCTPID}");
                            if (dbContext.Disposing) return;

                            // The row shows all charges in range in its count and total, valid or
                            // not, while only the valid charges go into validCharges.
                            caseList.Add(new ClientCaseForSearch
                            {
                                client_id = caseItem.client_id,
                                first_name = caseItem.Client.first_name,
                                last_name = caseItem.Client.last_name,
                                gender = caseItem.Client.gender,
                                DOB = caseItem.Client.DOB,
                                CaseID = caseItem.CaseID,
                                CaseType = caseItem.CaseType,
                                CaseStatus = caseItem.CaseStatus,
                                DOL = caseItem.DOL,
                                UnbilledChargesCount = charges.Count,
                                UnbilledChargesTotal = (double)charges.Sum(c => c.Amount),
                                InsuranceCompanyName = selectedInsurance != null ? selectedInsurance.TPName : string.Empty,
                                Errors = errorMessage,
                                Warnings = warningMessage
                            });
                            if (dbContext.Disposing) return;

                            // Only valid charges and the case's policies are kept for invoicing.
                            // Rows with errors still contribute them, but selection never includes
                            // such rows.
                            validCharges.AddRange(validInvoiceCharges);
                            if (dbContext.Disposing) return;
                            validPolicies.Add(policy);
                            if (dbContext.Disposing) return;
                            if (policySecond != null) validSecondPolicies.Add(policySecond);
                            if (dbContext.Disposing) return;
                        }
                    }
                    // Dependency properties must be set on the UI thread, so the results are
                    // passed to the dispatcher as arguments. BeginInvoke only queues the update,
                    // so the awaited task can finish before these assignments run.
                    Dispatcher.BeginInvoke(new Action<IEnumerable<ClientCaseForSearch>, IEnumerable<ClientCaseCharge>,
                        IEnumerable<ClientCaseEHCCoverage>, IEnumerable<ClientCaseEHCCoverage>,
                        IEnumerable<InsuranceCompany>, string, IEnumerable<eClaimsProviderRegistration>, DateTime, DateTime>
                        ((caseListArg, validChargesArg, validPoliciesArg, validSecondPoliciesArg,
                        registeredInsuranceListArg, selectedInsuranceCompanyIdArg, regPprovidersArg,
                        startDateArg, endDateArg) =>
                    {
                        // Every collection is replaced rather than cleared, so each refresh
                        // publishes a fresh set with no earlier selection carried over.
                        ClientCases = new ObservableCollection<ClientCaseForSearch>(caseListArg.OrderBy(item => item.PatientName));
                        BatchCaseCharges = new ObservableCollection<ClientCaseCharge>(validChargesArg);
                        ClientPolicies = new ObservableCollection<ClientCaseEHCCoverage>(validPoliciesArg);
                        ClientSecondPolicies = new ObservableCollection<ClientCaseEHCCoverage>(validSecondPoliciesArg);
                        RegisteredInsuranceList = new ObservableCollection<InsuranceCompany>(registeredInsuranceListArg);
                        Providers = new ObservableCollection<eClaimsProviderRegistration>(regPprovidersArg);
                        // Restores the insurer choice by id. A null id maps to "", which selects
                        // the "All Insurers" entry.
                        SelectedFirstInsuranceCompany = registeredInsuranceListArg.FirstOrDefault(ins => ins.TPID == (selectedInsuranceCompanyIdArg ?? ""));
                        // Nothing is selected after a refresh, so the count starts at 0 out of all
                        // listed cases.
                        Summary = string.Format(SummaryFormat, 0, ClientCases.Count);
                        // Writing the dates back fires their callbacks, which also update the
                        // display bounds. When a date was unset, the picker then shows the default
                        // range used by this load.
                        StartDate = startDateArg;
                        EndDate = endDateArg;
                        IsAllPatientsSelected = false;
                    }), new object[] { caseList, validCharges, validPolicies, validSecondPolicies,
                        registeredInsuranceList, selectedInsuranceCompanyId, regProviders, startDate, endDate });
                }
                catch (Exception e) { exception = e; }
            });
            // The task is created cold and started here, and the await returns once the worker
            // body has finished.
            loading.Start();
            await loading;
            // Null when the load succeeded or stopped early on Disposing, and otherwise the
            // exception caught inside the task.
            return exception;
        }

        /// <summary>
        /// Shows the terms dialog modally over the owner window and returns its Result. The first
        /// constructor argument decides whether the terms are only shown for reading.
        /// </summary>
        private bool IsAgreeWithTermsAndConditions()
        {
            var dialog = new TermsAndConditionsDialog(IsTermsAndConditionsReadOnly, true, "ACCEPT", "CLOSE") { Owner = OwnerWindow };
            dialog.ShowDialog();
            return dialog.Result;
        }

        /// <summary>
        /// Ordering matters here: selection check, validation, terms, then database work. Each
        /// early return leaves nothing saved.
        /// </summary>
        private async void CreateAndSubmitCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The error text also appears in ErrorInfo, the same text SelectionCommand sets when
            // nothing is selected.
            if (!ClientCases.Any(clientCase => clientCase.IsSelected))
            {
                ErrorInfo = "There are no selected patients";
                return;
            }
            // The owner window must implement IValidationGroupContainer. NoErrors is read after
            // all its validation groups have run.
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);
            if (!NoErrors) return;
            // The acceptance flag is stored before the invoices are built, because CreateInvoice
            // copies it into every invoice.
            if (!IsAgreeWithTermsAndConditions()) return;
            IsTermsAndConditionsAccepted = true;
            // The current state is saved so the finally block can restore it, whether the submit
            // succeeds, returns early or fails.
            ViewModelState viewModelState = State;
            State = ViewModelState.busy;
            try
            {
                GeneralLogCategory = GeneralLogManager.LogCategories.eClaimInfo;
                // The insurer name comes from the current selection, so choosing "All Insurers"
                // stores that text on the batch.
                var batch = new EClaimsBatch { BatchDate = BatchCreationDate.Date, InsuranceCompany = SelectedFirstInsuranceCompany.TPName };

                // The batch is saved first so that its BatchN can be read and stamped on every
                // invoice made below.
                DbContext.EClaimsBatches.Add(batch);
                DbContext.SaveChanges();
                LogManager.AddItemToLog("EClaimsBatch", $"{batch.BatchN}", GeneralLogCategory, EClaimCommandsModel.NewClaimName,
                    $"Batch No {batch.BatchN} is {LogAction}.", false);
                // The batch document is locked before invoices are made. The same locker is later
                // handed to the preview view model.
                Locker locker = CreateLocker();
                Lock(locker, CommonData.CreateDocumentId("Batch", $"{batch.BatchN}"), 
                    true);
                // GenerateInvoices has already shown its own error. When none of its invoices were
                // saved, the empty batch is deleted and the search reloaded. When some were saved,
                // the code goes on and submits the partial batch.
                if (!GenerateInvoices(batch.BatchN))
                {
                    if (!DbContext.InvoceGeneralInfoes.Any(invoice => invoice.eClaimsBatchNo == batch.BatchN))
                    {
                        DbContext.EClaimsBatches.Remove(batch);
                        DbContext.SaveChanges();
                        CommonData.ErrorMessage("Batch cannot be sumbmitted, no invoices were created", "Error");
                        Refresh(SearchObject);
                        return;
                    }
                }
                // Submits the batch through the owner window, which must be a SeparateWindow.
                await ViewModelRequest.RequestBatch<RequestCommand>((SeparateWindow)OwnerWindow, batch.BatchN);
                Notify(true);
                ((SeparateWindow)OwnerWindow).ViewModel = new EClaimBatchPreViewViewModel(OwnerWindow, TableOfContentViewModelManager, batch.BatchN)
                {
                    Locker = locker
                };
                Dispose();
            }
            catch (Exception error) { CommonData.ErrorMessage(error); }
            finally { State = viewModelState; }
        }

        /// <summary>
        /// Counts only rows without errors. For example, 4 valid rows with 4 selected set the flag
        /// to true, while 4 valid rows with 2 selected set it to false.
        /// </summary>
        private void CalculateSummary()
        {
            List<ClientCaseForSearch> cases = ClientCases.Where(c => string.IsNullOrEmpty(c.Errors)).ToList();
            int validCasesCount = cases.Count();
            int validSelectedCasesCount = cases.Count(c => c.IsSelected);
            Summary = string.Format(SummaryFormat, validSelectedCasesCount, ClientCases.Count);
            // With no valid rows, both counts are 0. The first test sets true and the second sets
            // it back to false, so an empty list never shows as all selected.
            if (validSelectedCasesCount == validCasesCount)
                IsAllPatientsSelected = true;
            if (validSelectedCasesCount == 0 || validCasesCount > validSelectedCasesCount)
                IsAllPatientsSelected = false;
        }

        /// <summary>
        /// Builds and saves the invoices for every selected case and returns false on the first
        /// exception. Invoices saved before the failure stay in the database, which is what
        /// CreateAndSubmitCommand then checks.
        /// </summary>
        private bool GenerateInvoices(int batchN)
        {
            try
            {
                // The selection is copied to a list before the loop because each CreateInvoice
                // replaces ClientCaseCharges and writes to the database.
                foreach (var patient in ClientCases.Where(clientCase => clientCase.IsSelected).ToList())
                {
                    // The policies come from the last refresh. The refresh added a policy for
                    // every listed case, so each selected case finds one here.
                    ClientCaseEHCCoverage policy = ClientPolicies.FirstOrDefault(p => p.CaseID == patient.CaseID);
                    ClientCaseEHCCoverage policySecond = ClientSecondPolicies.FirstOrDefault(p => p.CaseID == patient.CaseID);

                    // Charges are grouped by the combined provider id and both provider codes, so
                    // each invoice names a single provider.
                    var charges = BatchCaseCharges.Where(charge => charge.CaseID == patient.CaseID).ToList()
                        .GroupBy(c => c.ItemProviderID + c.ItemProviderCode + c.ItemProviderEHCCode).ToList();

                    foreach (var chargeGroup in charges)
                    {
                        // The provider is matched by EHC code when the charge has one, otherwise
                        // by MVA code. In the refresh query a charge passes if either code
                        // matches, so an EHC lookup that finds nothing falls back to the MVA code;
                        // CreateInvoice reads provider members without a null check.
                        eClaimsProviderRegistration provider = string.IsNullOrEmpty(chargeGroup.FirstOrDefault().ItemProviderEHCCode)
                            ? Providers.FirstOrDefault(item => item.resource_id == chargeGroup.FirstOrDefault().ItemProviderID
                                && item.StaffType.MVACode == chargeGroup.FirstOrDefault().ItemProviderCode)
                            : Providers.FirstOrDefault(item => item.resource_id == chargeGroup.FirstOrDefault().ItemProviderID
                                && item.StaffType.EHCCode == chargeGroup.FirstOrDefault().ItemProviderEHCCode)
                                ?? Providers.FirstOrDefault(item => item.resource_id == chargeGroup.FirstOrDefault().ItemProviderID
                                && item.StaffType.MVACode == chargeGroup.FirstOrDefault().ItemProviderCode);

                        // Splits a group into invoices of at most 31 charges. For example, 70
                        // charges give counts of 70, 39 and 8, with offsets 0, 31 and 62, which
                        // makes three invoices holding 31, 31 and 8 charges.
                        int c = 0;
                        for (int numberOfCharges = chargeGroup.Count(); numberOfCharges > 0; numberOfCharges -= 31)
                        {
                            List<ClientCaseCharge> invoiceCharges = chargeGroup.Skip(c).Take(31).ToList();

                            CreateInvoice(patient, policy, policySecond, provider, invoiceCharges, batchN);
                            c += 31;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                CommonData.ErrorMessage("Error during creation of invoices. " + e.Message, "Error");
                return false;
            }
        }

        /// <summary>
        /// Builds one draft invoice for a single patient, provider and charge chunk, then saves and
        /// logs it. The invoice id is taken from the current maximum, so the invoices have to be
        /// created one after another on this context.
        /// </summary>
        private void CreateInvoice(ClientCaseForSearch patient, ClientCaseEHCCoverage policy,
            ClientCaseEHCCoverage policySecond, eClaimsProviderRegistration provider,
            List<ClientCaseCharge> invoiceCharges, int batchN)
        {
            // The business center used as payee is the first one that has an eClaims OIN and is
            // available. It may be null, and in that case the provider is always the payee.
            Business_Center insurer = DbContext.Business_Center.FirstOrDefault(company =>
                !string.IsNullOrEmpty(company.eClaimsOIN) && company.eClaimsIsAvailable);
            // For example, with a current maximum of 1520 the new id is 1521, and with no invoices
            // at all it is 1.
            double newInvoiceId = DbContext.InvoceGeneralInfoes.Any() ?
                DbContext.InvoceGeneralInfoes.Max(inv => inv.InvoiceID) + 1 : 1;
            // ClientCaseCharges holds only this chunk while the invoice is built and while
            // SetNewCopyCharges runs below.
            ClientCaseCharges = new ObservableCollection<ClientCaseCharge>(invoiceCharges);
            string accidentType = patient.CaseType;
            // Accident case types map to an accident type: a slip-and-fall case becomes the
            // "other" type, and any other accident case uses its own case type value. For a
            // non-accident case, the case type text is kept as it is.
            bool isAccidentCaseType = AccidentsCaseTypes.Contains(patient.CaseType);
            if (isAccidentCaseType)
                accidentType = patient.CaseType == CaseTypeSlipAndFall
                    ? AccidentTypes.FirstOrDefault(type => type.Value == AccidentTypeOther).Value
                    : AccidentTypes.FirstOrDefault(type => type.Value == patient.CaseType).Value;
            // Status fields that are still unknown start as UnknownConstant, and BatchNo stays
            // null while eClaimsBatchNo links the invoice to the new batch. InvoiceDate is today,
            // while the inner eClaims InvoiceDate uses the batch date.
            InvoceGeneralInfo invoice = new InvoceGeneralInfo
            {
                InvoiceID = newInvoiceId,
                Version = InvoiceVersion,
                InvoiceType = CurrentType,
                InvoiceDate = DateTime.Now.Date,
                InvoiceStatus = (short)ClaimStatus.Draft,
                CaseID = patient.CaseID,
                AcknowledgementErrorCode = UnknownConstant,
                PaymentRequestUid = UnknownConstant,
                AdjudicationStatus = UnknownConstant,
                DeliveryStatus = UnknownConstant,
                AdjudicatorsInvoiceReferenceId = UnknownConstant,
                ConfirmationNumber = UnknownConstant,
                chkShowProviders = 1,
                chkDisplayClaimantInfo = 1,
                BatchNo = null,
                eClaimsBatchNo = batchN,
                EHCInvoice = new EHCInvoice
                {
                    InvoiceID = newInvoiceId,
                    TPID = $"{policy.EHCTPID}",
                    TPName = policy.EHCCompanyName,
                    BillTo = policy.EHCCompanyName,
                    PGroupNo = policy.EHCPGroupNo,
                    IDCertNo = policy.EHCIDCertNo,
                    ClaimantInitial = policy.EHCInitial,
                    eClaimsEHC1PatientId = policy.PatientID,
                    phIsSame = (byte?)policy.EHCPolicyHolder,

                    AProviderID = provider.resource_id,
                    AProviderName = (provider.CompanyOrProviderName ?? "").Trim(),
                    ANumber = provider.LicenseNo,
                    AType = provider.StaffType.EHCCode,
                    AOccupation = provider.StaffType.Occupation,

                    EClaimsEHCInvoice = new EClaimsEHCInvoice
                    {
                        InvoiceID = newInvoiceId,
                        InvoiceDate = BatchCreationDate.Date,
                        InvoiceSentDate = DateTime.Now,
                        IsParsed = true,
                        PolicyType = "EHCPOL",
                        IsResultOfAccident = isAccidentCaseType,
                        AccidentType = accidentType,
                        DateOfLoss = patient.DOL,
                        ReferralFistName = policy.RefFirstName,
                        ReferralLastName = policy.RefLastName,
                        ReferralSolutation = policy.RefSalutation,
                        ReferralInitial = policy.RefInitial,
                        ReferralSpecialty = ReferralSpecialtyMD,
                        EHC1RelationshipToPolicyHolder = !string.IsNullOrEmpty(policy.cmbRelationshipToPH)
                            ? RelationshipToPolicyHolderList.FirstOrDefault(item => item.Description == policy.cmbRelationshipToPH)?.Value
                            : string.Empty,
                        EHC1PersonalRelationshipType = !string.IsNullOrEmpty(policy.cmbPHDependant)
                            ? PersonalRelationshipTypeList.FirstOrDefault(item => item.Description == policy.cmbPHDependant)?.Value
                            : string.Empty,
                        ProviderRegistrationId = provider.Id,
                        ProviderFistName = (provider.FirstName ?? "").Trim(),
                        ProviderLastName = (provider.LastName ?? "").Trim(),
                        ProviderPIN = (provider.ProviderIdentificationNumber ?? "").Trim(),
                        ProviderWIN = (provider.WorkLocationNumber ?? "").Trim(),
                        ProviderLicensingBodyId = $"{provider.LicensingBodyId}".Trim(),
                        ProviderStreet = (provider.Street ?? "").Trim(),
                        ProviderCity = (provider.City ?? "").Trim(),
                        ProviderPostal = (provider.Zip ?? "").Trim(),
                        ProviderCountry = string.IsNullOrEmpty(provider.Zip) ? string.Empty : "CANADA",
                        ProviderProvince = (provider.State ?? "").Trim(),
                        ProvincialMedicalPlan = ProvincialMedicalPlans.FirstOrDefault()?.Value,
                        MessageId = Guid.NewGuid().ToString().ToUpper(),
                        IsTermsAndConditionsAccepted = IsTermsAndConditionsAccepted
                    }
                }
            };

            // When the patient is the policy holder, the relationship is forced to "SELF", the
            // dependent type is cleared, and the patient is both claimant and policy holder.
            if ((int?)policy.EHCPolicyHolder == (int)EHCPolicyHolder.IsSelf)
            {
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder = "SELF";
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType = string.Empty;

                invoice.EHCInvoice.phName = (patient.PatientName ?? "").Trim();
                invoice.EHCInvoice.phDOB = patient.DOB;

                invoice.EHCInvoice.ClaimantFirstName = (patient.first_name ?? "").Trim();
                invoice.EHCInvoice.ClaimantLastName = (patient.last_name ?? "").Trim();
                invoice.EHCInvoice.ClaimantDOB = patient.DOB;
            }
            else
            {
                // Any relationship other than "FAMDEP" clears the dependent type, so a stale
                // dependent value is never sent.
                if (invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder != "FAMDEP")
                    invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType = string.Empty;

                invoice.EHCInvoice.ClaimantFirstName = (policy.EHCFirstName ?? "").Trim();
                invoice.EHCInvoice.ClaimantLastName = (policy.EHCLastName ?? "").Trim();
                invoice.EHCInvoice.ClaimantDOB = policy.EHCDOB;

                // A missing part leaves only the other name after Trim. For example, a null first
                // name with last name "Lee" gives "Lee".
                invoice.EHCInvoice.phName = (policy.EHCFirstName + " " + policy.EHCLastName).Trim();
                invoice.EHCInvoice.phDOB = policy.EHCDOB;
            }

            // When the provider shares its Wln with the business center, the center becomes the
            // payee and the first name is left empty. Otherwise the provider's own address and
            // contact details are used.
            if (insurer != null && provider.Wln == insurer.Wln)
            {
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeType = (insurer.PayeeType ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeFistName = string.Empty;
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeLastName = (insurer.CompanyOrProviderName ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet = insurer.Address ?? "";
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity = insurer.City ?? "";
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeProvince = insurer.Province ?? "";
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal = (insurer.PostalCode ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCountry = (insurer.Country ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeePhone = (insurer.PhoneNumber ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeEmail = (insurer.Email ?? "").Trim();
            }
            else
            {
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeType = (provider.PayeeType ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeLastName = (provider.LastName ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeFistName = provider.FirstName ?? "";
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet = (provider.Street ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity = (provider.City ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeProvince = (provider.State ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal = (provider.Zip ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCountry = (provider.Country ?? "").Trim();
                invoice.EHCInvoice.EClaimsEHCInvoice.PayeePhone = (provider.PhoneNumber ?? "").Trim();
            }

            // Second-insurer fields are filled only when the case has an active second policy, and
            // they follow the same SELF and FAMDEP rules as the first insurer.
            if (policySecond != null)
            {
                invoice.EHCInvoice.TPID2 = $"{policySecond.EHCTPID}";
                invoice.EHCInvoice.TPName2 = policySecond.EHCCompanyName;
                invoice.EHCInvoice.PGroupNo2 = policySecond.EHCPGroupNo;
                invoice.EHCInvoice.IDCertNo2 = policySecond.EHCIDCertNo;
                invoice.EHCInvoice.ClaimantInitial2 = policySecond.EHCInitial;
                invoice.EHCInvoice.eClaimsEHC2PatientId = policySecond.PatientID;
                invoice.EHCInvoice.phIsSame2 = (byte?)policySecond.EHCPolicyHolder;
                // The relationship descriptions stored on the policy are turned into coded values
                // through the lookup lists. A description with no match gives null.
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder = !string.IsNullOrEmpty(policySecond.cmbRelationshipToPH)
                    ? RelationshipToPolicyHolderList.FirstOrDefault(item =>
                        item.Description == policySecond.cmbRelationshipToPH)?.Value
                    : string.Empty;
                invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType = !string.IsNullOrEmpty(policySecond.cmbPHDependant) 
                    ? PersonalRelationshipTypeList.FirstOrDefault(item => item.Description == policySecond.cmbPHDependant)?.Value
                    : string.Empty;

                if ((int?)policySecond.EHCPolicyHolder == (int)EHCPolicyHolder.IsSelf)
                {
                    invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder = "SELF";
                    invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType = string.Empty;

                    invoice.EHCInvoice.phName2 = (patient.PatientName ?? "").Trim();
                    invoice.EHCInvoice.phDOB2 = patient.DOB;

                    invoice.EHCInvoice.ClaimantFirstName2 = (patient.first_name ?? "").Trim();
                    invoice.EHCInvoice.ClaimantLastName2 = (patient.last_name ?? "").Trim();
                    invoice.EHCInvoice.ClaimantDOB2 = patient.DOB;
                }
                else
                {
                    if (invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder != "FAMDEP")
                        invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType = string.Empty;

                    invoice.EHCInvoice.ClaimantFirstName2 = (policySecond.EHCFirstName ?? "").Trim();
                    invoice.EHCInvoice.ClaimantLastName2 = (policySecond.EHCLastName ?? "").Trim();
                    invoice.EHCInvoice.ClaimantDOB2 = policySecond.EHCDOB;

                    invoice.EHCInvoice.phName2 = (policySecond.EHCFirstName + " " + policySecond.EHCLastName).Trim();
                    invoice.EHCInvoice.phDOB2 = policySecond.EHCDOB;
                }
            }
            // Runs after every invoice field is set and before the save, with ClientCaseCharges
            // still holding this chunk.
            SetNewCopyCharges(invoice, provider);

            // Each invoice is saved on its own, so the next call's maximum id already includes it.
            DbContext.InvoceGeneralInfoes.Add(invoice);
            DbContext.SaveChanges();
            SaveToLog("Invoice", invoice.InvoiceID, "Created", "Draft");

            LogManager.AddItemToLog("InvoceGeneralInfo", $"{invoice.InvoiceID}", GeneralLogCategory, EClaimCommandsModel.NewClaimName,
                $"Claim No {invoice.InvoiceID} is {LogAction}", false);

            // Called after the save with the saved invoice's id.
            Client.Base.ViewModels.AbstractLayer.SeparateWindowViewModel.SendAboutChargesIsInvoiced(
                DbContext, invoice.InvoiceID);
        }

        /// <summary>
        /// With a checked or unchecked checkbox, every row without errors takes that state, and
        /// rows with errors stay unselected. An indeterminate checkbox changes nothing.
        /// </summary>
        private void SelectionCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (e.Argument is System.Windows.Controls.CheckBox checkBox)
            {
                if (checkBox.IsChecked.HasValue)
                {
                    foreach (ClientCaseForSearch clientCase in ClientCases)
                    {
                        if (string.IsNullOrEmpty(clientCase.Errors))
                        {
                            clientCase.IsSelected = checkBox.IsChecked.Value;
                        }
                    }
                }
            }
            // The error text and the summary are recomputed on every call, whatever argument was
            // passed.
            ErrorInfo = ClientCases.Any(item => item.IsSelected)
                ? null : "There are no selected patients";
            CalculateSummary();
        }

        /// <summary>
        /// Reloads with the dates and insurer currently set. The refresh replaces all collections
        /// and clears the selection.
        /// </summary>
        private void RefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            Refresh(SearchObject);
        }
    }
}
