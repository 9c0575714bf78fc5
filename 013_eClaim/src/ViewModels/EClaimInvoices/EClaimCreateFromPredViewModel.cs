/*
 * Builds a new claim invoice pre-filled from a stored PaperWork record, identified by the ReportID
 * passed in as predId, together with its EClaimsPred data, response and OCFGoodsAndService rows.
 * The constructor wires up the sub-view-models, adds header commands according to the user's role
 * and prepares a notification command, then calls Refresh. OnRefresh runs LongRunningRefresh on a
 * background task, which queries the database and stops early if the context is being disposed. It
 * then hands the results to the UI dispatcher, which fills the lookup collections, builds and
 * saves the draft invoice in SetInvoice and converts the record's goods and services into charges
 * in SetCharges. Discarding, or closing the window without saving, deletes that draft and sends a
 * notification.
 */
using Client.Base.ViewModels.AbstractLayer;
using eClaim.Models;
using CustomElements.Commands;
using eClaim.ViewModels.AbstractLayer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;
using UniversalCommunications.Notifications;
using System.Data.Entity;
using System.Linq.Expressions;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class EClaimCreateFromPredViewModel : EClaimViewModel
    {
        #region Members

        /// <summary>
        /// ReportID of the source PaperWork record; LongRunningRefresh uses it to find that record.
        /// </summary>
        private readonly double _predId;
        #endregion Members

        #region Constructor

        public List<Decimal> ChargesBakUpIds = new List<decimal>(); // Tableid #

        /// <summary>
        /// The sub-view-models are created with null models here and are only fed data once the
        /// dispatched part of LongRunningRefresh runs.
        /// </summary>
        public EClaimCreateFromPredViewModel(Window ownerWindow, Client.Base.ViewModels.ITableOfContentViewModelManager tableOfContentViewModelViewManager, double predId)
            : base(ownerWindow, tableOfContentViewModelViewManager, true)
        {
            LogOperationName = "Created";
            _predId = predId;
            GeneralLogCategory = GeneralLogInfrastructure.GeneralLogManager.LogCategories.Create;

            BillInfo = new BillInfoViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this, 0);
            PolicyInfo = new PolicyInfoViewModel<eClaim.ViewModels.AbstractLayer.AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            ClientInfo = new ClientInfoViewModel<eClaim.ViewModels.AbstractLayer.AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            MedicalPlanInfo = new MedicalPlanInfoViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this);
            PayeeInfo = new PayeeInfoViewModel<eClaim.ViewModels.AbstractLayer.AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            BillingItemsInfo = new BillingItemsInfoViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this);
            ChangeBillingItem = new ChangeBillingItemViewModel<EClaimViewModel>(null, TableOfContentViewModelManager, this);

            WindowTitle = "New Claim " + eClaim.Resources.CommonData.LoggedInInformation;
            // Both template names must be set before ModelTemplate is resolved from them further
            // down.
            TemplatesResourceDictionary = "EClaimInvoices/EclaimEditView.xaml";
            ViewTemplate = "EclaimEditViewTemplate";
            // Header commands are added in a fixed order: Discard always, then Save Draft and
            // Submit only when the user's role allows them.
            DiscardCommand.Name = "Discard changes";
            HeaderPanelCommands.Add(DiscardCommand);
            // Users who cannot create claims get no save button, so closing deletes their draft
            // without the discard prompt.
            if (Resources.CommonData.eClaimsUserRole.CreateClaim)
            {
                HeaderPanelCommands.Add(SaveDraftCommand);
            }


            if (Resources.CommonData.eClaimsUserRole.SubmitClaim)
            {
                HeaderPanelCommands.Add(SubmitCommand);
            }

            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            // The channel string is the same one SetInvoice passes to
            // ModificationListener.StartListening, so this fallback command and the listener's own
            // command address the same channel.
            NotifyCommand = new NotificationCommand(Guid.NewGuid().ToString(), Models.EClaimCommandsModel.NewClaimName + "-InvoceGeneralInfo/PaperWork", Environment.MachineName,
                Resources.CommonData.User.UserName, Resources.CommonData.AppId, NotificationCommand.Actions.notify);
            this.InvolveModificationListener();

            // Refresh is called last, after the sub-view-models, commands, template and
            // notification command all exist.
            Refresh(SearchObject);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Runs on the UI thread, from the dispatched callback. ClientCase, the insurance lists and
        /// the lookup lists must already be set, and InitialInvoiceNumber must already hold the new
        /// number.
        /// </summary>
        private void SetInvoice(PaperWork predArg, eClaimsResponse predResponse)
        {
            // Bug #113: October 29. 2021: There was no restart for the Listener, because it was done in the constructor only.
            ModificationListener.StopListening();
            ModificationListener.StartListening(Models.EClaimCommandsModel.NewClaimName + "-InvoceGeneralInfo/PaperWork", Environment.MachineName,
                Resources.CommonData.User.UserName, Resources.CommonData.AppId, Resources.CommonData.SelectedDbDescription.ServerMachineName);


            // An empty accident type leaves the current selection untouched. A value with no match
            // in AccidentTypes sets the selection to null.
            if (!string.IsNullOrEmpty(predArg.EClaimsPred.AccidentType))
            {
                SelectedAccidentType = AccidentTypes.FirstOrDefault(item => item.Value == predArg.EClaimsPred.AccidentType);
            }

            // Unlike the accident type this runs unconditionally, so a plan with no match clears
            // the selection.
            SelectedProvincialMedicalPlans = ProvincialMedicalPlans.FirstOrDefault(p => p.Value == predArg.EClaimsPred.ProvincialMedicalPlan);

            var nowDateTime = DateTime.Now;
            // One captured timestamp feeds both dates. The general record keeps only the date
            // part, while the EClaims record keeps the full time, so the two always agree on the
            // day. The same InitialInvoiceNumber is written at all three levels.
            Invoice = new InvoceGeneralInfo
            {
                InvoiceID = InitialInvoiceNumber,
                Version = InvoiceVersion,
                InvoiceType = CurrentType,
                InvoiceDate = nowDateTime.Date,
                InvoiceStatus = 0,
                CaseID = ClientCase.CaseID,
                Client_Case = ClientCase,
                AcknowledgementErrorCode = UnknownConstant,
                PaymentRequestUid = UnknownConstant,
                AdjudicationStatus = UnknownConstant,
                DeliveryStatus = UnknownConstant,
                AdjudicatorsInvoiceReferenceId = UnknownConstant,
                ConfirmationNumber = UnknownConstant,
                chkShowProviders = 1,

                EHCInvoice = new EHCInvoice
                {
                    InvoiceID = InitialInvoiceNumber,
                    EClaimsEHCInvoice = new EClaimsEHCInvoice
                    {
                        InvoiceID = InitialInvoiceNumber,
                        InvoiceDate = nowDateTime,
                        IsParsed = true,
                        PolicyType = predArg.EClaimsPred.PolicyType,
                        NotifyIsResultOfAccident = predArg.EClaimsPred.IsResultOfAccident,
                        AccidentType = predArg.EClaimsPred.AccidentType,
                        DateOfLoss = predArg.EClaimsPred.DateOfLoss,
                        PredAdjudicatedResultsIdentifierOID = predResponse.AdjudicatedResultsIdentifierOID,
                        PredAdjudicatedResultsIdentifierEXT = predResponse.AdjudicatedResultsIdentifierEXT,
                        ProviderRegistrationId = predArg.EClaimsPred.ProviderRegistrationId,
                        PredId = predArg.ReportID,
                        ServiceRenderedLocation = predArg.EClaimsPred.ServiceRenderedLocation

                    }
                }
            };

            // Falls back to DedaultServiceRenderedLocation when the stored location is not in the
            // list. If that value is missing too, the selection ends up null.
            var tempServiceLocation = ServiceRenderedLocations.FirstOrDefault(item => item.Value == Invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation);
            if (tempServiceLocation is null)
            {
                tempServiceLocation = ServiceRenderedLocations.FirstOrDefault(item => item.Value == DedaultServiceRenderedLocation);
            }
            SelectedServiceRenderedLocation = tempServiceLocation;

            // The first policy is always reset. When EHC1CompanyId is empty it stays a blank
            // InsurancePolicyInfo.
            SelectedFirstInsurancePolicyInfo = new InsurancePolicyInfo();

            if (!string.IsNullOrEmpty(predArg.EClaimsPred.EHC1CompanyId))
            {
                SelectedFirstInsuranceCompany = RegisteredInsuranceList.FirstOrDefault(insurance => insurance.TPID == predArg.EClaimsPred.EHC1CompanyId.ToString());
                SelectedFirstInsurancePolicyInfo.TPID = predArg.EClaimsPred.EHC1CompanyId;
                SelectedFirstInsurancePolicyInfo.TPName = predArg.EClaimsPred.EHC1CompanyName;
                SelectedFirstInsurancePolicyInfo.PGroupNo = predArg.EClaimsPred.EHC1PGroupNo;
                SelectedFirstInsurancePolicyInfo.IDCertNo = predArg.EClaimsPred.EHC1IDCertNo;
                SelectedFirstInsurancePolicyInfo.ClaimantInitial = predArg.EClaimsPred.EHC1ClaimantInitial;
                SelectedFirstInsurancePolicyInfo.PatientId = predArg.EClaimsPred.EHC1PatientId;
                SelectedFirstInsuranceCompany = RegisteredInsuranceList.FirstOrDefault(insurance => insurance.TPID == predArg.EClaimsPred.EHC1CompanyId);
                SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault(item => item.Value == predArg.EClaimsPred.EHC1RelationshipToPolicyHolder);
                SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType = PersonalRelationshipTypeList.FirstOrDefault(item => item.Value == predArg.EClaimsPred.EHC1PersonalRelationshipType);
                SelectedFirstInsurancePolicyInfo.phIsSame = predArg.EClaimsPred.EHC1phIsSame;
                SelectedFirstInsurancePolicyInfo.ClaimantFirstName = predArg.EClaimsPred.EHC1ClaimantFirstName;
                SelectedFirstInsurancePolicyInfo.ClaimantLastName = predArg.EClaimsPred.EHC1ClaimantLastName;
                SelectedFirstInsurancePolicyInfo.ClaimantDOB = predArg.EClaimsPred.EHC1ClaimantDOB;
            }



            // The second policy is only replaced when EHC2CompanyId is present. Its company is
            // looked up in AllInsuranceList, which is wider than the RegisteredInsuranceList used
            // for the first insurer.
            if (!string.IsNullOrEmpty(predArg.EClaimsPred.EHC2CompanyId))
            {
                SelectedSecondInsurancePolicyInfo = new InsurancePolicyInfo();

                SelectedSecondInsuranceCompany = AllInsuranceList.FirstOrDefault(insurance => insurance.TPID == predArg.EClaimsPred.EHC2CompanyId);
                SelectedSecondInsurancePolicyInfo.TPID = predArg.EClaimsPred.EHC2CompanyId;
                SelectedSecondInsurancePolicyInfo.TPName = predArg.EClaimsPred.EHC2CompanyName;
                SelectedSecondInsurancePolicyInfo.PGroupNo = predArg.EClaimsPred.EHC2PGroupNo;
                SelectedSecondInsurancePolicyInfo.IDCertNo = predArg.EClaimsPred.EHC2IDCertNo;
                SelectedSecondInsurancePolicyInfo.phIsSame = predArg.EClaimsPred.EHC2phIsSame;
                SelectedSecondInsurancePolicyInfo.ClaimantFirstName = predArg.EClaimsPred.EHC2ClaimantFirstName;
                SelectedSecondInsurancePolicyInfo.ClaimantLastName = predArg.EClaimsPred.EHC2ClaimantLastName;
                SelectedSecondInsurancePolicyInfo.ClaimantDOB = predArg.EClaimsPred.EHC2ClaimantDOB;
                SelectedSecondInsurancePolicyInfo.ClaimantInitial = predArg.EClaimsPred.EHC2ClaimantInitial;
                SelectedSecondInsurancePolicyInfo.PatientId = predArg.EClaimsPred.EHC2PatientId;
                SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder = RelationshipToPolicyHolderList.FirstOrDefault(item => item.Value == predArg.EClaimsPred.EHC2RelationshipToPolicyHolder);
                SelectedSecondInsurancePolicyInfo.SelectedPersonalRelationshipType = PersonalRelationshipTypeList.FirstOrDefault(item => item.Value == predArg.EClaimsPred.EHC2PersonalRelationshipType);
                SelectedSecondInsurancePolicyInfo.ClaimantFirstName = predArg.EClaimsPred.EHC2ClaimantFirstName;
                SelectedSecondInsurancePolicyInfo.ClaimantLastName = predArg.EClaimsPred.EHC2ClaimantLastName;
                SelectedSecondInsurancePolicyInfo.ClaimantDOB = predArg.EClaimsPred.EHC2ClaimantDOB;
            }


            // Runs after both policy selections have been filled in.
            SetInsuranceCompanyToInvoice(Invoice);

            // The invoice is added to the context first. The save is then handed to
            // ExecuteAfterOperation rather than called directly.
            DbContext.InvoceGeneralInfoes.Add(Invoice);

            DbContext.ExecuteAfterOperation(() =>
            {
                DbContext.SaveChanges();
            });

            // The lock key is built from "Claim" and the new InvoiceID, so it can only be taken
            // once Invoice exists.
            Locker = TableOfContentsViewModel.CreateLocker();
            TableOfContentsViewModel.Lock(Locker, Resources.CommonData.CreateDocumentId("Claim", $"{Invoice.InvoiceID}"), true);
        }

        /// <summary>
        /// Requires Invoice to be set, because NewCharge copies its InvoiceID and the provider
        /// lookup below reads its EClaimsEHCInvoice.
        /// </summary>
        private void SetCharges(IEnumerable<OCFGoodsAndService> ocfGoodsAndServices)
        {
            foreach (var item in ocfGoodsAndServices)
            {
                var temp = NewCharge(item);

                // Null when the item is no longer among the active activities or products loaded
                // into Items.
                temp.SelectedItem = Items.FirstOrDefault(i => i.ItemId == item.ItemID);

                // Hours are turned into minutes, with halves rounded to even. For example, a base
                // unit of 1.5 gives 90, 0.375 gives 22.5 and rounds to 22, and a null base unit
                // gives 0. The result is used only when ItemMeasure is "hr"; every other measure
                // gets 0.
                var measureFactor = Math.Round(item.ItemBaseUnit.GetValueOrDefault() * 60, MidpointRounding.ToEven);
                temp.NotifyItemMin = item.ItemMeasure == "hr" ? (int)measureFactor : 0;

                temp.SelectedTax = Taxes.FirstOrDefault(tax => tax.TaxCode == item.ItemTaxID);

                ClientCaseCharges.Add(temp);
            }

            // The provider is picked from the ProviderRegistrationId that SetInvoice copied from
            // the source record. A provider that is no longer available is not in Providers, so
            // the selection becomes null.
            SelectedProvider = Providers.FirstOrDefault(provider => provider.Id == Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderRegistrationId);

        }

        /// <summary>
        /// Creates ClientCaseCharge and returs it.
        /// </summary>
        /// <returns>ClientCaseCharge</returns>
        protected virtual ClientCaseCharge NewCharge(OCFGoodsAndService item)
        {
            // Each charge is dated today, has BilledToStatus 1 and an OHIPStatus of "0", and is
            // tied to the current Invoice. Being protected virtual, a subclass may override how a
            // charge is built.
            return new ClientCaseCharge
            {
                CaseID = ClientCase.CaseID,
                CaseType = CurrentType,
                NotifyItemDescription = item.NotifyItemDescription,
                NotifyItemID = item.NotifyItemID,
                NotifyItemServiceCode = item.NotifyItemServiceCode,
                NotifyChargeDate = DateTime.Now.Date,
                NotifyItemQty = item.NotifyItemQty,
                NotifyItemRate = item.NotifyItemRate,
                BilledToStatus = 1,
                NotifyItemCategory = item.NotifyItemCategory,
                NotifyItemTaxId = item.NotifyItemTaxId,
                ItemMeasure = item.ItemMeasure,
                ItemBaseUnit = item.ItemBaseUnit,
                InvoiceID = Invoice.InvoiceID,
                OHIPServiceLocationIndicator = "",
                OHIPStatus = "0",
                RecordCreationDate = DateTime.Now,
                NotifyGst = item.NotifyGst,
                NotifyPst = item.NotifyPst,
                ItemType = item.ItemType,
            };
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            // The task runs on the default scheduler, so the database work stays off the UI
            // thread.
            var t = new Task(LongRunningRefresh);
            t.Start();
            // WhenAny over the single task waits for it to finish without rethrowing its
            // exception. That lets the next line return the failure instead of throwing it.
            await Task.WhenAny(t);
            // Task.Exception is an AggregateException, so the underlying error is returned. When
            // the refresh succeeded the result is null.
            return t.Exception?.InnerException;
        }

        /// <summary>
        /// Setting the flag first makes OnOwnerWindowClosing skip both its prompt and a second
        /// deletion. The listener's command is preferred, and NotifyCommand is used when it has
        /// none.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            IsSaveAsDraftOrDiscard = true;
            DeleteEClaimDraft(InitialInvoiceNumber);
            Notify(ModificationListener.NotificationCommand ?? NotifyCommand);
        }

        protected override void OnOwnerWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsSaveAsDraftOrDiscard) // No need for discard confirmation, because the claim already saved or discared
            {
                return;
            }

            if (!Resources.CommonData.eClaimsUserRole.CreateClaim)
            {
                DeleteEClaimDraft(InitialInvoiceNumber);
                Notify(ModificationListener.NotificationCommand ?? NotifyCommand);
                return;
            }

            // Any result other than No counts as consent. Declining cancels the close and keeps
            // the draft.
            bool decision = MessageBox.Show(DiscardDraftMessage, DiscardDraftHeader, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.No;
            if (decision == false)
            {
                e.Cancel = true;
                return;
            }

            DeleteEClaimDraft(InitialInvoiceNumber);
            Notify(ModificationListener.NotificationCommand ?? NotifyCommand);
        }

        /// <summary>
        /// Refresh for data intensive information
        /// </summary>
        private void LongRunningRefresh()
        {
            if (DbContext.Disposing)
            {
                return;
            }

            // Only service codes whose group Type equals InvoiceVersion are loaded, ordered by
            // ServiceCode1 and materialised before the loop.
            var serviceCodes = DbContext.ServiceCodes.
                Where(service => service.ServiceCodesGroup.Type == InvoiceVersion).OrderBy(item => item.ServiceCode1).ToList();

            foreach (var service in serviceCodes)
            {
                if (DbContext.Disposing)
                {
                    return;
                }
                foreach (var serverP in service.EClaimsServeCodeToProviderTypeRelations)
                {
                    if (DbContext.Disposing)
                    {
                        return;
                    }
                    // Reading StaffType on each relation makes its value be fetched here on the
                    // background thread, rather than later when the UI touches it.
                    _ = serverP.StaffType;
                }
            }

            if (DbContext.Disposing)
            {
                return;
            }
            var predData = DbContext.PaperWorks.FirstOrDefault(item => item.ReportID == _predId);

            if (DbContext.Disposing)
            {
                return;
            }
            // All goods and services rows that share the source record's ReportID become the new
            // claim's charges.
            var predCharges = DbContext.OCFGoodsAndServices.
                Where(item => item.ReportID == predData.ReportID).ToList();

            if (DbContext.Disposing)
            {
                return;
            }
            // The response is matched through the MessageId stored on the source record, and is
            // null if no such response exists.
            var predResponse = DbContext.eClaimsResponses.FirstOrDefault(response => response.MessageId == predData.EClaimsPred.ResponseMessageId);
            if (DbContext.Disposing)
            {
                return;
            }

            var insuranceCompanies = DbContext.Third_Party.ToList();
            if (DbContext.Disposing)
            {
                return;
            }
            var clCase = DbContext.Client_Case.Find(predData.CaseID);
            if (DbContext.Disposing)
            {
                return;
            }
            var businessCenter = DbContext.Business_Center.FirstOrDefault(company =>
                !string.IsNullOrEmpty(company.eClaimsOIN) && company.eClaimsIsAvailable); // Will be only one
            if (DbContext.Disposing)
            {
                return;
            }

            // Only provider registrations marked available are offered.
            var providers = DbContext.eClaimsProviderRegistrations.Where(provider => provider.IsAvailable).ToList();
            if (DbContext.Disposing)
            {
                return;
            }

            // Activities must be active (active_activity 1) and products must have status 1, and
            // both need a positive ehcFee to be billable here.
            var activities = DbContext.Activities.Where(item => item.active_activity == 1 && item.ehcFee > 0).ToList();

            if (DbContext.Disposing)
            {
                return;
            }

            var products = DbContext.Products.Where(item => (item.status == 1 && item.ehcFee > 0)).ToList();
            if (DbContext.Disposing)
            {
                return;
            }

            var items = new List<IActivityOrProduct>();
            // The list holds all activities sorted by ItemId, followed by all products sorted by
            // ItemId. It is not sorted as a whole, so activity 9 comes before product 2.
            items.AddRange(activities.OrderBy(activity => activity.ItemId));
            items.AddRange(products.OrderBy(product => product.ItemId));
            if (DbContext.Disposing)
            {
                return;
            }


            // The next number is the highest existing InvoiceID plus one: with 41 as the maximum
            // the new claim gets 42. An empty table gives 1.
            InitialInvoiceNumber = DbContext.InvoceGeneralInfoes.Any() ?
                DbContext.InvoceGeneralInfoes.Max(invoice => invoice.InvoiceID) + 1 : 1;

            if (DbContext.Disposing)
            {
                return;
            }


            // INVOCATION:
            Dispatcher.BeginInvoke(new Action<Client_Case,
                    IEnumerable<Third_Party>,
                    IEnumerable<eClaimsProviderRegistration>,
                    IEnumerable<IActivityOrProduct>,
                    PaperWork,
                    IEnumerable<OCFGoodsAndService>,
                    eClaimsResponse,
                    Business_Center,
                    IEnumerable<ServiceCode>>(
                    (clCaseArg,
                    insuranceCompaniesAgr,
                    providersArg,
                    itemsArg,
                    predArg,
                    oCFGoodsAndServicesArg,
                    predResponseArg,
                    businessCenterArg,
                    serviceCodesArg) =>
                    {
                        ServiceCodes = new ObservableCollection<ServiceCode>(serviceCodesArg);


                        // RegisteredInsuranceList keeps only eClaims-available companies of the
                        // accepted types. AllInsuranceList also admits companies with Status 1,
                        // and the second insurer is looked up there.
                        RegisteredInsuranceList = new ObservableCollection<InsuranceCompany>(
                            GetInsuranceCompanies(insuranceCompaniesAgr.Where(item => item.eClaimsIsAvailable && InsuranceTypes.Contains(item.Type)), true));

                        AllInsuranceList = new ObservableCollection<InsuranceCompany>(
                            GetInsuranceCompanies(insuranceCompaniesAgr
                            .Where(item => (
                               (item.eClaimsIsAvailable || item.Status == 1) && // Bug #125
                                InsuranceTypes.Contains(item.Type)
                            )),
                            false));

                        ClientCase = clCaseArg;
                        BusinessCenter = businessCenterArg;

                        // With no business centre that has an OIN and is marked available, the
                        // payee list is empty rather than null.
                        PayeeList = businessCenterArg == null ? new ObservableCollection<ICompanyOrProvider>() : new ObservableCollection<ICompanyOrProvider>(new List<ICompanyOrProvider> { businessCenterArg });
                        SelectedFirstInsurancePolicyInfo = new InsurancePolicyInfo();
                        Providers = new
                            ObservableCollection<eClaimsProviderRegistration>(
                            providersArg.OrderBy(
                                item =>
                                    item.Name));

                        // The items keep the activities-then-products order built above.
                        Items = new ObservableCollection<IActivityOrProduct>(itemsArg);
                        InvoiceComments = string.Empty;
                        IsInvoiceCommentsInEditMode = false;

                        ReferenceToPredId = predArg.ReportID;

                        SetInvoice(predArg, predResponseArg);
                        SetCharges(oCFGoodsAndServicesArg);
                        RefreshBilledChargesInformation();

                        // The source ReportID is appended to the existing caption; with ReportID
                        // 57 the command reads its name followed by " 57".
                        ShowPredCommand.Name = $"{ShowPredCommand.Name} {ReferenceToPredId}";

                        // The null-conditional makes the whole name null when ClientCase is null,
                        // so the title then ends after "for ".
                        HeaderTitle = $"New Claim for {ClientCase?.Client.ClientName}";
                    }), clCase, insuranceCompanies, providers, items, predData, predCharges, predResponse, businessCenter, serviceCodes);
        }
        #endregion Methods
    }
}
