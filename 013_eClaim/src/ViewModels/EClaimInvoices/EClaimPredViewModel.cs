/*
 * Edits an e-claim predetermination: a PaperWork record, its EClaimsPred details and its
 * OCFGoodsAndService line items, then saves it as a draft or submits it. The constructor connects
 * the base class commands to the handlers here. PredItems holds billed rows plus placeholder rows
 * marked IsNewEntity; choosing an item in a placeholder turns it into a billed row and appends a
 * fresh placeholder, up to MaxItems, and totals are recomputed from billed rows only. Saving
 * copies provider, accident, medical plan, insurer and item data onto Predetermination inside one
 * DbContext transaction. A draft save then closes the window, while a submit sends a request and
 * swaps the window's view model according to the stored DeliveryStatus.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Data.Entity.Infrastructure;
using System.Text;
using eClaim.Dialogs;
using eClaim.Models;
using eClaim.ViewModels.AbstractLayer;
using Client.Base;
using Client.Base.Models;
using Client.Base.ViewModels.AbstractLayer;
using Veldenia.Models;
using UniversalInfrastructure;
using UniversalInfrastructure.Communication.EClaimsProcess;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// DbContext, SelectedProvider, MaxItems, ServiceCodes, the insurance selections and the
    /// commands used below are not declared here and come from the base class chain.
    /// </summary>
    public class EClaimPredViewModel : eClaim.ViewModels.AbstractLayer.AbstractEclaimViewModel
    {
        /// <summary>
        /// Passed to Notify after a draft is saved and after a submission result has been
        /// processed.
        /// </summary>
        protected UniversalCommunications.Notifications.NotificationCommand NotifyCommand;
        private const bool InOtherThread = false;
        #region derived inplemnetations of abstract dependency properties

        /// <summary>
        /// The PaperWork being edited. Every Set* method below writes into its EClaimsPred, and
        /// SetPredItems writes its plan totals and status.
        /// </summary>
        public static readonly DependencyProperty PredeterminationProperty = DependencyProperty.Register(
           "Predetermination", typeof(PaperWork), typeof(AbstractEclaimViewModel), null);

        public Veldenia.Models.PaperWork Predetermination
        {
            get { return (Veldenia.Models.PaperWork)GetValue(PredeterminationProperty); }
            set { SetValue(PredeterminationProperty, value); }
        }

        /// <summary>
        /// Rows shown in the charges list. Rows with IsNewEntity true are entry placeholders: they
        /// are left out of the counts and totals and are never written to the database.
        /// </summary>
        public static readonly DependencyProperty PredItemsProperty = DependencyProperty.Register(
          "PredItems", typeof(ObservableCollection<OCFGoodsAndService>), typeof(AbstractEclaimViewModel), null);

        public ObservableCollection<OCFGoodsAndService> PredItems
        {
            get { return (ObservableCollection<OCFGoodsAndService>)GetValue(PredItemsProperty); }
            set { SetValue(PredItemsProperty, value); }
        }

        /// <summary>
        /// The change callback moves both the IsSelected flag and the PropertyChanged subscription
        /// from the old row to the new one. As a result, PredItemPropertyChanged only hears from
        /// the row that is currently selected, which is why that handler works on SelectedPredItem
        /// instead of on its sender.
        /// </summary>
        public static readonly DependencyProperty SelectedPredItemProperty = DependencyProperty.Register(
          "SelectedPredItem", typeof(OCFGoodsAndService), typeof(AbstractEclaimViewModel), new PropertyMetadata((d, e) =>
          {
              // The callback is static, so the instance comes from d; for an object of any other
              // type the callback does nothing.
              if (!(d is EClaimPredViewModel invoiceViewModel)) return;
              // Unsubscribing the previous row stops its later edits from running the handler,
              // which would otherwise apply them to whichever row is now selected.
              if (e.OldValue != null)
              {
                  ((OCFGoodsAndService)e.OldValue).IsSelected = false;
                  ((OCFGoodsAndService)e.OldValue).PropertyChanged -= invoiceViewModel.PredItemPropertyChanged;
              }

              if (e.NewValue != null)
              {
                  ((OCFGoodsAndService)e.NewValue).IsSelected = true;
                  ((OCFGoodsAndService)e.NewValue).PropertyChanged += invoiceViewModel.PredItemPropertyChanged;
              }
          }));

        public OCFGoodsAndService SelectedPredItem
        {
            get { return (OCFGoodsAndService)GetValue(SelectedPredItemProperty); }
            set { SetValue(SelectedPredItemProperty, value); }
        }

        public static readonly DependencyProperty PredInfoProperty = DependencyProperty.Register(
             "PredInfo", typeof(PredInfoViewModel<AbstractEclaimViewModel>), typeof(EClaimPredViewModel));

        public PredInfoViewModel<AbstractEclaimViewModel> PredInfo
        {
            get { return (PredInfoViewModel<AbstractEclaimViewModel>)GetValue(PredInfoProperty); }
            set { SetValue(PredInfoProperty, value); }
        }

        public static readonly DependencyProperty PredMedicalPlanInfoProperty = DependencyProperty.Register(
            "PredMedicalPlanInfo", typeof(PredMedicalPlanInfoViewModel<AbstractEclaimViewModel>), typeof(EClaimPredViewModel));

        public PredMedicalPlanInfoViewModel<AbstractEclaimViewModel> PredMedicalPlanInfo
        {
            get { return (PredMedicalPlanInfoViewModel<AbstractEclaimViewModel>)GetValue(PredMedicalPlanInfoProperty); }
            set { SetValue(PredMedicalPlanInfoProperty, value); }
        }

        public static readonly DependencyProperty PredItemsInfoProperty = DependencyProperty.Register(
            "PredItemsInfo", typeof(PredItemsInfoViewModel<AbstractEclaimViewModel>), typeof(EClaimPredViewModel));

        /// <summary>
        /// Joins the predetermination commands to their handlers.
        /// </summary>
        public EClaimPredViewModel(System.Windows.Window ownerWindow, Client.Base.ViewModels.ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            ViewLogCommand.Executed += ViewLogCommand_Executed;
            AddReferralCommand.Executed += AddReferralCommand_Executed;
            EditReferralCommand.Executed += EditReferralCommand_Executed;
            DeleteReferralCommand.Executed += DeleteReferralCommand_Executed;
            SelectProviderCommand.Executed += SelectProviderCommand_Executed;
            ChangeProviderCommand.Executed += ChangeProviderCommand_Executed;
            SubmitCommand.Executed += SubmitCommand_Executed;
            // SaveCommandHandler is an override, so virtual dispatch runs the most derived version
            // when the draft command fires.
            SaveDraftCommand.Executed += SaveCommandHandler;
        }

        public PredItemsInfoViewModel<AbstractEclaimViewModel> PredItemsInfo
        {
            get { return (PredItemsInfoViewModel<AbstractEclaimViewModel>)GetValue(PredItemsInfoProperty); }
            set { SetValue(PredItemsInfoProperty, value); }
        }

        #endregion

        #region Static Methods
        /// <summary>
        /// Deletes a draft through its own short-lived context, so it needs no instance. The key is
        /// used to find the PaperWork, its item rows by ReportID, the EClaimsPreds row and the
        /// "Pred" log rows. All removals are written by the single SaveChanges at the end. When no
        /// PaperWork has that key, nothing is removed, even if item or log rows exist.
        /// </summary>
        public static void DeleteEPredDraft(double reportNumber)
        {
            using (var db = new UniversalCPRContext())
            {
                var report = db.PaperWorks.Find(reportNumber);
                if (report != null)
                {
                    var items = db.OCFGoodsAndServices.Where(item => item.ReportID == reportNumber).ToList();
                    if (items.Any()) db.OCFGoodsAndServices.RemoveRange(items);
                    var claim = db.EClaimsPreds.Find(reportNumber);
                    if (claim != null) db.EClaimsPreds.Remove(claim);
                    // Logs are matched on both the invoice ID and the document type "Pred", the
                    // same pair LogDialog is opened with in ViewLogCommand_Executed.
                    var logs = db.EClaimsLogs.Where(item => item.InvoiceId == report.ReportID && item.DocumentType == "Pred").ToList();
                    if (logs.Any()) db.EClaimsLogs.RemoveRange(logs);
                    db.PaperWorks.Remove(report);
                    db.SaveChanges();
                }
            }
        }
        #endregion

        #region Derived Methods

        /// <summary>
        /// Keeps only the service codes that have a provider-type relation whose StaffType EHCCode
        /// equals the selected provider's NotifyStaffType EHCCode, sorted by code. Relations with a
        /// null StaffType never match. The method needs SelectedProvider and its NotifyStaffType to
        /// be set, or it throws.
        /// </summary>
        protected override void RefreshServiceCodeList()
        {
            var code = SelectedProvider.NotifyStaffType.EHCCode;
            ServiceCode[] serviceCodes = ServiceCodes.Where(service => service.EClaimsServeCodeToProviderTypeRelations.Any(registration => registration.StaffType?.EHCCode == code)).OrderBy(item => item.ServiceCode1).ToArray();
            InworkServiceCodes(serviceCodes);

        }
        /// <summary>
        /// Splits the filtered codes into a product list and a service list by group description. A
        /// code in any other group lands in neither list. With an empty input, both lists are
        /// replaced with empty collections and the method returns before the rows are checked, so
        /// the rows keep their current codes.
        /// </summary>
        private void InworkServiceCodes(ServiceCode[] serviceCodes)
        {
            if (!serviceCodes.Any())
            {
                ServiceCodesProduct = new ObservableCollection<ServiceCode>();
                ServiceCodesService = new ObservableCollection<ServiceCode>();
                return;
            }

            var products = serviceCodes.Where(code => code.ServiceCodesGroup?.GroupDescription == "eClaimsProductCode" || code.ServiceCodesGroup?.GroupDescription == "HCPCS").ToList();
            var services = serviceCodes.Where(code => code.ServiceCodesGroup?.GroupDescription == "eClaimsServiceCode" || code.ServiceCodesGroup?.GroupDescription == "CCI").ToList();
            ServiceCodesProduct = new ObservableCollection<ServiceCode>(products);
            ServiceCodesService = new ObservableCollection<ServiceCode>(services);

            // A row whose stored code is not among the filtered codes loses it. For example, if a
            // row holds code X and the new provider type has no X, its SelectedServiceCode becomes
            // null and its NotifyItemServiceCode becomes empty.
            foreach (var item in PredItems)
            {
                if (serviceCodes.All(serviceCode =>
                        serviceCode.ServiceCode1 != item.NotifyItemServiceCode))
                {
                    item.SelectedServiceCode = null;
                    item.NotifyItemServiceCode = string.Empty;
                    continue;
                }

                // A row whose code is still allowed is pointed at the matching instance from the
                // new filtered array.
                item.SelectedServiceCode =
                    serviceCodes.FirstOrDefault(code => code.ServiceCode1 == item.NotifyItemServiceCode);
            }
        }

        /// <summary>
        /// Counts and sums only billed rows, so a list holding just a placeholder reports 0 items
        /// and sets IsChargesListEmpty. Amounts are formatted with the C format of the current
        /// culture. For example, with MaxItems 10 and two billed rows of Amount 100 and 50, the
        /// text is "2/10 items added" and the total is 150 in currency format.
        /// </summary>
        protected void RefreshPredItemsInformation()
        {
            int count = PredItems.Count(item => !item.IsNewEntity);
            IsChargesListEmpty = count == 0;
            var charges = PredItems.Where(item => !item.IsNewEntity).Sum(i => i.Amount);
            var taxG = PredItems.Where(item => !item.IsNewEntity).Sum(i => i.TaxGstAmount);
            var taxP = PredItems.Where(item => !item.IsNewEntity).Sum(i => i.TaxPstAmount);
            var noTax = PredItems.Where(item => !item.IsNewEntity).Sum(i => i.AmountNoTax);
            BilledChargesInfo = $"{count}/{MaxItems} items added";
            ClientCaseChargesTotal = $"{charges:C}";
            ClientCaseChargesTotalNoTax = $"{noTax:C}";
            ClientCaseChargesTaxGst = $"{taxG:C}";
            ClientCaseChargesTaxPst = $"{taxP:C}";
        }
        /// <summary>
        /// Builds a placeholder row with default values. Because IsNewEntity is true, the row stays
        /// out of totals and saves until an item is chosen for it in PredItemPropertyChanged.
        /// </summary>
        private OCFGoodsAndService GetNewItem()
        {
            return new OCFGoodsAndService
            {
                NotifyItemQty = 1,
                NotifyItemRate = 0.0,
                ItemPR = "A",
                ItemCategory = "Activity",
                ItemMeasure = "pr",
                NotifyItemMin = 0,
                ItemBaseUnit = 1,
                SelectedItem = null,
                PST = 0.0,
                GST = 0.0,
                aGST = 0.0,
                aPST = 0.0,
                IsNewEntity = true
            };
        }
        /// <summary>
        /// Checks only the number of billed rows against MaxItems, so each call adds a placeholder
        /// while the list is below the limit and does nothing once the limit is reached.
        /// </summary>
        protected void PredAddNewCharge()
        {
            int count = PredItems.Count(item => !item.IsNewEntity);
            if (count < MaxItems)
            {
                PredItems.Add(GetNewItem());
            }
        }
        private void SetPredItems()
        {
            // Saved rows for this report are deleted and saved first, then every billed row is
            // re-added with ItemOrder 1..n. Rows removed on screen therefore also disappear from
            // the database, and the order always starts again at 1.
            var items = DbContext.OCFGoodsAndServices.Where(item => item.ReportID == Predetermination.ReportID).ToList();
            DbContext.OCFGoodsAndServices.RemoveRange(items);
            DbContext.SaveChanges();
            var billedItems = PredItems.Where(item => !item.IsNewEntity).ToList();
            int count = 1;
            foreach (var item in billedItems)
            {
                // Every billed row is stamped with the current report, its position, and the
                // selected provider's resource ID and occupation. This requires SelectedProvider
                // and its StaffType to be set. An exception here is reported by
                // SavePredeterminationToDb, and the transaction is not committed.
                item.ReportID = Predetermination.ReportID;
                item.ItemOrder = count;
                item.ItemProviderID = SelectedProvider.resource_id;
                item.ItemOccupation = SelectedProvider.StaffType.Occupation;
                // ItemAmount stores the pre-tax amount, not Amount.
                item.ItemAmount = item.AmountNoTax;
                // For an Activity, the base unit is the minutes converted to hours and rounded to
                // 2 places, or 0 when there are no minutes; every other category gets 1. For
                // example, 45 minutes gives 0.75 and 50 minutes gives 0.83.
                item.ItemBaseUnit = item.ItemCategory == "Activity" ? item.NotifyItemMin == 0 ? 0.0 : Math.Round(item.NotifyItemMin / 60.0, 2) : 1;
                // The measure follows the same split: an Activity with minutes gets "hr", an
                // Activity without minutes gets "pr", and any other category gets "gd".
                item.ItemMeasure = item.ItemCategory == "Activity" ? item.NotifyItemMin == 0 ? "pr" : "hr" : "gd";

                // Add marks each row as a new entity, so after the delete above every billed row
                // is inserted again instead of updated.
                DbContext.OCFGoodsAndServices.Add(item);
                count++;
            }
            // The header totals come from the same billed rows that were just re-added, so the
            // saved plan totals match the saved items. PlanSubtotal is the pre-tax sum.
            Predetermination.PlanTotal = billedItems.Sum(item => item.Amount);
            Predetermination.PlanGST = billedItems.Sum(item => item.TaxGstAmount);
            Predetermination.PlanPST = billedItems.Sum(item => item.TaxPstAmount);
            Predetermination.PlanSubtotal = billedItems.Sum(item => item.AmountNoTax);
            // Each save resets ReportStatus to 0 and sets EditDate to today's date with no time
            // part.
            Predetermination.ReportStatus = 0;
            Predetermination.EditDate = DateTime.Now.Date;
        }

        /// <summary>
        /// Returns true only after the transaction commits. Any exception is shown to the user and
        /// turned into false, so callers branch on the result instead of catching.
        /// </summary>
        private bool SavePredeterminationToDb()
        {
            bool value = false;
            try
            {
                // The order matters: the header fields are filled before SetPredItems, which
                // itself saves once after deleting the old rows. The final SaveChanges then
                // writes the header and the re-added rows, all in one transaction.
                using (var transaction = DbContext.Database.BeginTransaction())
                {
                    SetPredProvider();
                    SetPredAccidentType();
                    SetPredProvincialMedicalPlan();
                    SetInsuranceCompanyToPred();
                    // SetPredItems runs after the header setters because it reads
                    // SelectedProvider, and its own SaveChanges happens inside this transaction.
                    SetPredItems();
                    DbContext.SaveChanges();
                    transaction.Commit();
                }
                value = true;
            }
            catch (Exception exception)
            {
                // The exception is not rethrown, so the catch blocks in SubmitCommand_Executed and
                // SaveCommandHandler never see save failures; they only get false.
                Resources.CommonData.ErrorMessage(exception.Message, "Error");
            }
            return value;
        }

        /// <summary>
        /// Removes the PaperWork tracked by DbContext and saves at once. OnDiscard is the caller.
        /// </summary>
        protected void DiscardCurrentPred()
        {
            DbContext.PaperWorks.Remove(Predetermination);
            DbContext.SaveChanges();
        }
        /// <summary>
        /// Takes any object. An InvoiceReferral has its fields trimmed and copied, with null
        /// becoming empty. Any other value, including null or the empty string, clears every
        /// referral field.
        /// </summary>
        private void GetPredReferral(object referral)
        {

            if (referral is InvoiceReferral invoiceReferral)
            {
                Predetermination.EClaimsPred.ReferralFistName = (invoiceReferral.ReferralFistName ?? "").Trim();
                Predetermination.EClaimsPred.ReferralLastName = (invoiceReferral.ReferralLastName ?? "").Trim();
                Predetermination.EClaimsPred.ReferralSolutation = (invoiceReferral.ReferralSolutation ?? "").Trim();
                Predetermination.EClaimsPred.ReferralSpecialty = (invoiceReferral.ReferralSpecialty ?? "").Trim();
                Predetermination.EClaimsPred.ReferralInitial = (invoiceReferral.ReferralInitial ?? "").Trim();
                Predetermination.EClaimsPred.ReferralStreet = (invoiceReferral.ReferralStreet ?? "").Trim();
                Predetermination.EClaimsPred.ReferralCity = (invoiceReferral.ReferralCity ?? "").Trim();
                Predetermination.EClaimsPred.ReferralPostal = (invoiceReferral.ReferralPostal ?? "").Trim();
                Predetermination.EClaimsPred.ReferralProvince = (invoiceReferral.ReferralProvince ?? "").Trim();
                // The country is set to CANADA only when a postal code was given. The check uses
                // the untrimmed value.
                Predetermination.EClaimsPred.ReferralCountry = string.IsNullOrEmpty(invoiceReferral.ReferralPostal) ? string.Empty : "CANADA";

                // These two calls rebuild the combined name and address from the fields just set.
                // The clearing branch empties those combined fields directly instead.
                Predetermination.EClaimsPred.GetReferralName();
                Predetermination.EClaimsPred.GetReferralAddress();
            }
            else
            {
                Predetermination.EClaimsPred.ReferralFistName = string.Empty;
                Predetermination.EClaimsPred.ReferralLastName = string.Empty;
                Predetermination.EClaimsPred.ReferralSolutation = string.Empty;
                Predetermination.EClaimsPred.ReferralSpecialty = string.Empty;
                Predetermination.EClaimsPred.ReferralInitial = string.Empty;
                Predetermination.EClaimsPred.ReferralStreet = string.Empty;
                Predetermination.EClaimsPred.ReferralCity = string.Empty;
                Predetermination.EClaimsPred.ReferralPostal = string.Empty;
                Predetermination.EClaimsPred.ReferralProvince = string.Empty;
                Predetermination.EClaimsPred.ReferralCountry = string.Empty;

                Predetermination.EClaimsPred.ReferralName = string.Empty;
                Predetermination.EClaimsPred.ReferralAddress = string.Empty;
            }
        }
        /// <summary>
        /// Does nothing when no provider is selected. Otherwise it copies the provider's identity
        /// and address onto the pred, trimming strings and turning nulls into empty strings, and
        /// fills the case plan's provider fields. StaffType and CasePlan must be set.
        /// </summary>
        private void SetPredProvider()
        {
            if (SelectedProvider == null) return;

            Predetermination.EClaimsPred.ProviderRegistrationId = SelectedProvider.Id;
            Predetermination.EClaimsPred.ProviderFistName = (SelectedProvider.FirstName ?? "").Trim();
            Predetermination.EClaimsPred.ProviderLastName = (SelectedProvider.LastName ?? "").Trim();
            Predetermination.EClaimsPred.ProviderPIN = (SelectedProvider.ProviderIdentificationNumber ?? "").Trim();
            Predetermination.EClaimsPred.ProviderWIN = (SelectedProvider.WorkLocationNumber ?? "").Trim();
            // Interpolation turns a null licensing body ID into an empty string before Trim runs.
            Predetermination.EClaimsPred.ProviderLicensingBodyId = $"{SelectedProvider.LicensingBodyId}".Trim();
            Predetermination.EClaimsPred.ProviderSpecialty = SelectedProvider.StaffType.EHCCode;
            Predetermination.EClaimsPred.ProviderStreet = (SelectedProvider.Street ?? "").Trim();
            Predetermination.EClaimsPred.ProviderCity = (SelectedProvider.City ?? "").Trim();
            Predetermination.EClaimsPred.ProviderPostal = (SelectedProvider.Zip ?? "").Trim();
            Predetermination.EClaimsPred.ProviderCountry = string.IsNullOrEmpty(SelectedProvider.Zip) ? string.Empty : "CANADA";
            Predetermination.EClaimsPred.ProviderProvince = (SelectedProvider.State ?? "").Trim();
            Predetermination.EClaimsPred.CasePlan.AProviderID = SelectedProvider.resource_id;
            Predetermination.EClaimsPred.CasePlan.AProviderName = (SelectedProvider.CompanyOrProviderName ?? "").Trim();
            Predetermination.EClaimsPred.CasePlan.ANumber = SelectedProvider.LicenseNo;
            Predetermination.EClaimsPred.CasePlan.AType = SelectedProvider.StaffType.EHCCode;
            Predetermination.EClaimsPred.CasePlan.AOccupation = (SelectedProvider.StaffType.Occupation ?? "").Trim();
        }

        private void SetPredAccidentType()
        {
            // When the accident flag is set, an accident type with no selection is stored as an
            // empty string. When the flag is off, the accident type and date of loss are both set
            // to null, so values from an earlier edit are not saved.
            if (Predetermination.EClaimsPred.IsResultOfAccident)
            {
                Predetermination.EClaimsPred.AccidentType = SelectedAccidentType != null ? SelectedAccidentType.Value : string.Empty;
            }
            else
            {
                Predetermination.EClaimsPred.AccidentType = null;
                Predetermination.EClaimsPred.DateOfLoss = null;
            }
        }
        private void SetPredProvincialMedicalPlan()
        {

            // A missing medical plan selection is stored as null. The service location is read
            // without a null check, so a location must be selected, or the save throws and
            // SavePredeterminationToDb reports it.
            Predetermination.EClaimsPred.ProvincialMedicalPlan = SelectedProvincialMedicalPlans?.Value;
            Predetermination.EClaimsPred.ServiceRenderedLocation = SelectedServiceRenderedLocation.Value;
        }

        /// <summary>
        /// The user is asked to confirm before the argument is checked. Placeholder rows cannot be
        /// removed.
        /// </summary>
        public override void DeletePredItemCommand_Executed(object sender, DoWorkEventArgs e)
        {
            bool canDelete = Resources.CommonData.Confirm("Are you sure you want to remove this item from the list?", "Remove item?");
            if (!canDelete) return;
            if (!(e.Argument is OCFGoodsAndService predItem)) return;
            if (predItem.IsNewEntity) return;
            PredItems.Remove(predItem);

            // && binds tighter than ||, so a placeholder is added when the list is empty, or when
            // it has no placeholder and fewer than MaxItems rows. For example, with MaxItems 10
            // and ten billed rows, removing one leaves nine rows and no placeholder, so a new
            // placeholder is added.
            if (!PredItems.Any() || !PredItems.Any(i => i.IsNewEntity) && PredItems.Count < MaxItems)
            {
                PredAddNewCharge();
            }
            RefreshPredItemsInformation();
            RefreshUnbilledChargesInformation();
        }
        private void ViewLogCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Opens the log for this report under the "Pred" document type and waits until the
            // dialog closes.
            var dlg = new LogDialog(Predetermination.ReportID, "Pred") { Owner = OwnerWindow };
            dlg.ShowDialog();
        }
        /// <summary>
        /// Copies the first and second insurance selections into the EHC1 and EHC2 fields. The
        /// first insurer is checked by company, and its TPID and name are first written back onto
        /// the policy info. When phIsSame is 1, the client is both policy holder and claimant and
        /// the relationship is "SELF". Otherwise the claimant fields come from the policy info, and
        /// a personal relationship type is kept only when the relationship is "FAMDEP".
        /// </summary>
        private void SetInsuranceCompanyToPred()
        {
            if (SelectedFirstInsuranceCompany != null)
            {
                SelectedFirstInsurancePolicyInfo.TPID = SelectedFirstInsuranceCompany.TPID;
                SelectedFirstInsurancePolicyInfo.TPName = (SelectedFirstInsuranceCompany.TPName ?? "").Trim();
                Predetermination.EClaimsPred.EHC1CompanyId = SelectedFirstInsurancePolicyInfo.TPID;
                Predetermination.EClaimsPred.EHC1CompanyName = (SelectedFirstInsurancePolicyInfo.TPName ?? "").Trim();
                Predetermination.EClaimsPred.EHC1PGroupNo = (SelectedFirstInsurancePolicyInfo.PGroupNo ?? "").Trim();
                Predetermination.EClaimsPred.EHC1IDCertNo = (SelectedFirstInsurancePolicyInfo.IDCertNo ?? "").Trim();
                Predetermination.EClaimsPred.EHC1ClaimantInitial = (SelectedFirstInsurancePolicyInfo.ClaimantInitial ?? "").Trim();
                Predetermination.EClaimsPred.EHC1PatientId = SelectedFirstInsurancePolicyInfo.PatientId;
                Predetermination.EClaimsPred.EHC1RelationshipToPolicyHolder = SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder != null ? SelectedFirstInsurancePolicyInfo.SelectedRelationshipToPolicyHolder.Value : string.Empty;
                Predetermination.EClaimsPred.EHC1PersonalRelationshipType = SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType != null ? SelectedFirstInsurancePolicyInfo.SelectedPersonalRelationshipType.Value : string.Empty;

                // A null phIsSame is stored as 0, which sends it down the branch that reads
                // claimant data from the policy info.
                Predetermination.EClaimsPred.EHC1phIsSame = SelectedFirstInsurancePolicyInfo.phIsSame ?? 0;

                if (SelectedFirstInsurancePolicyInfo.phIsSame == 1)
                {
                    Predetermination.EClaimsPred.EHC1RelationshipToPolicyHolder = "SELF";
                    Predetermination.EClaimsPred.EHC1PersonalRelationshipType = string.Empty;
                    Predetermination.EClaimsPred.EHC1phName = (ClientCase.Client.ClientName ?? "").Trim();
                    Predetermination.EClaimsPred.EHC1phDOB = ClientCase.Client.DOB;
                    Predetermination.EClaimsPred.EHC1ClaimantFirstName = (ClientCase.Client.first_name ?? "").Trim();
                    Predetermination.EClaimsPred.EHC1ClaimantLastName = (ClientCase.Client.last_name ?? "").Trim();
                    Predetermination.EClaimsPred.EHC1ClaimantDOB = ClientCase.Client.DOB;
                }
                else
                {
                    if (Predetermination.EClaimsPred.EHC1RelationshipToPolicyHolder != "FAMDEP")
                    {
                        Predetermination.EClaimsPred.EHC1PersonalRelationshipType = string.Empty;
                    }

                    Predetermination.EClaimsPred.EHC1ClaimantFirstName = (SelectedFirstInsurancePolicyInfo.ClaimantFirstName ?? "").Trim();
                    Predetermination.EClaimsPred.EHC1ClaimantLastName = (SelectedFirstInsurancePolicyInfo.ClaimantLastName ?? "").Trim();
                    Predetermination.EClaimsPred.EHC1ClaimantDOB = SelectedFirstInsurancePolicyInfo.ClaimantDOB;

                    // C# concatenation treats null as empty. For example, first name "Ann" with a
                    // null last name gives "Ann ", which Trim turns into "Ann".
                    Predetermination.EClaimsPred.EHC1phName =
                        (SelectedFirstInsurancePolicyInfo.ClaimantFirstName + " " +
                         SelectedFirstInsurancePolicyInfo.ClaimantLastName).Trim();
                    Predetermination.EClaimsPred.EHC1phDOB = SelectedFirstInsurancePolicyInfo.ClaimantDOB;
                }
            }
            else
            {
                Predetermination.EClaimsPred.EHC1CompanyId = string.Empty;
                Predetermination.EClaimsPred.EHC1CompanyName = string.Empty;
                Predetermination.EClaimsPred.EHC1PGroupNo = string.Empty;
                Predetermination.EClaimsPred.EHC1IDCertNo = string.Empty;
                Predetermination.EClaimsPred.EHC1ClaimantInitial = string.Empty;
                Predetermination.EClaimsPred.EHC1PatientId = string.Empty;
                Predetermination.EClaimsPred.EHC1RelationshipToPolicyHolder = string.Empty;
                Predetermination.EClaimsPred.EHC1PersonalRelationshipType = string.Empty;
                Predetermination.EClaimsPred.EHC1phIsSame = 0;
                Predetermination.EClaimsPred.EHC1ClaimantFirstName = string.Empty;
                Predetermination.EClaimsPred.EHC1ClaimantLastName = string.Empty;
                Predetermination.EClaimsPred.EHC1ClaimantDOB = null;
                Predetermination.EClaimsPred.EHC1phName = string.Empty;
                Predetermination.EClaimsPred.EHC1phDOB = null;
            }

            // The second insurer is checked by its policy info, not by its company. The else
            // branch reads SelectedSecondInsuranceCompany without a null check, so a second policy
            // needs a selected company.
            if (SelectedSecondInsurancePolicyInfo == null)
            {
                Predetermination.EClaimsPred.EHC2CompanyId = string.Empty;
                Predetermination.EClaimsPred.EHC2CompanyName = string.Empty;
                Predetermination.EClaimsPred.EHC2PGroupNo = string.Empty;
                Predetermination.EClaimsPred.EHC2IDCertNo = string.Empty;
                Predetermination.EClaimsPred.EHC2phIsSame = 0;
                Predetermination.EClaimsPred.EHC2ClaimantFirstName = string.Empty;
                Predetermination.EClaimsPred.EHC2ClaimantLastName = string.Empty;
                Predetermination.EClaimsPred.EHC2ClaimantDOB = null;
                Predetermination.EClaimsPred.EHC2ClaimantInitial = string.Empty;
                Predetermination.EClaimsPred.EHC2PatientId = string.Empty;
                Predetermination.EClaimsPred.EHC2RelationshipToPolicyHolder = string.Empty;
                Predetermination.EClaimsPred.EHC2PersonalRelationshipType = string.Empty;
                Predetermination.EClaimsPred.EHC2phName = string.Empty;
                Predetermination.EClaimsPred.EHC2phDOB = null;
            }
            else
            {
                SelectedSecondInsurancePolicyInfo.TPID = SelectedSecondInsuranceCompany.TPID;
                SelectedSecondInsurancePolicyInfo.TPName = (SelectedSecondInsuranceCompany.TPName ?? "").Trim();
                Predetermination.EClaimsPred.EHC2CompanyId = SelectedSecondInsurancePolicyInfo.TPID;
                Predetermination.EClaimsPred.EHC2CompanyName = (SelectedSecondInsurancePolicyInfo.TPName ?? "").Trim();
                Predetermination.EClaimsPred.EHC2PGroupNo = (SelectedSecondInsurancePolicyInfo.PGroupNo ?? "").Trim();
                Predetermination.EClaimsPred.EHC2IDCertNo = (SelectedSecondInsurancePolicyInfo.IDCertNo ?? "").Trim();
                Predetermination.EClaimsPred.EHC2phIsSame = SelectedSecondInsurancePolicyInfo.phIsSame ?? 0;
                Predetermination.EClaimsPred.EHC2ClaimantFirstName = (SelectedSecondInsurancePolicyInfo.ClaimantFirstName ?? "").Trim();
                Predetermination.EClaimsPred.EHC2ClaimantLastName = (SelectedSecondInsurancePolicyInfo.ClaimantLastName ?? "").Trim();
                Predetermination.EClaimsPred.EHC2ClaimantDOB = SelectedSecondInsurancePolicyInfo.ClaimantDOB;
                Predetermination.EClaimsPred.EHC2ClaimantInitial = (SelectedSecondInsurancePolicyInfo.ClaimantInitial ?? "").Trim();
                Predetermination.EClaimsPred.EHC2PatientId = SelectedSecondInsurancePolicyInfo.PatientId;
                Predetermination.EClaimsPred.EHC2RelationshipToPolicyHolder = SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder != null ? SelectedSecondInsurancePolicyInfo.SelectedRelationshipToPolicyHolder.Value : string.Empty;
                Predetermination.EClaimsPred.EHC2PersonalRelationshipType = SelectedSecondInsurancePolicyInfo.SelectedPersonalRelationshipType != null ? SelectedSecondInsurancePolicyInfo.SelectedPersonalRelationshipType.Value : string.Empty;

                if (SelectedSecondInsurancePolicyInfo.phIsSame == 1)
                {
                    Predetermination.EClaimsPred.EHC2RelationshipToPolicyHolder = "SELF";
                    Predetermination.EClaimsPred.EHC2PersonalRelationshipType = string.Empty;
                    Predetermination.EClaimsPred.EHC2phName = (ClientCase.Client.ClientName ?? "").Trim();
                    Predetermination.EClaimsPred.EHC2phDOB = ClientCase.Client.DOB;
                    Predetermination.EClaimsPred.EHC2ClaimantFirstName = (ClientCase.Client.first_name ?? "").Trim();
                    Predetermination.EClaimsPred.EHC2ClaimantLastName = (ClientCase.Client.last_name ?? "").Trim();
                    Predetermination.EClaimsPred.EHC2ClaimantDOB = ClientCase.Client.DOB;
                }
                else
                {
                    if (Predetermination.EClaimsPred.EHC2RelationshipToPolicyHolder != "FAMDEP")
                    {
                        Predetermination.EClaimsPred.EHC2PersonalRelationshipType = string.Empty;
                    }

                    Predetermination.EClaimsPred.EHC2ClaimantFirstName = (SelectedSecondInsurancePolicyInfo.ClaimantFirstName ?? "").Trim();
                    Predetermination.EClaimsPred.EHC2ClaimantLastName = (SelectedSecondInsurancePolicyInfo.ClaimantLastName ?? "").Trim();
                    Predetermination.EClaimsPred.EHC2ClaimantDOB = SelectedSecondInsurancePolicyInfo.ClaimantDOB;

                    Predetermination.EClaimsPred.EHC2phName =
                        (SelectedSecondInsurancePolicyInfo.ClaimantFirstName + " " +
                         SelectedSecondInsurancePolicyInfo.ClaimantLastName).Trim();
                    Predetermination.EClaimsPred.EHC2phDOB = SelectedSecondInsurancePolicyInfo.ClaimantDOB;
                }
            }
        }

        /// <summary>
        /// A null dialog result means nothing was chosen, so the current referral stays unchanged.
        /// </summary>
        private void AddReferralCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var dlg = new AddReferralDialog { Owner = OwnerWindow };
            dlg.ShowDialog();
            if (dlg.Result != null) { GetPredReferral(dlg.Result); }
        }

        private void DeleteReferralCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // An empty string is not an InvoiceReferral, so GetPredReferral runs its clearing
            // branch.
            GetPredReferral(string.Empty);
        }
        private void EditReferralCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Country, combined name and combined address are not passed in, because
            // GetPredReferral rebuilds them from these fields.
            var inv = new InvoiceReferral
            {
                ReferralSpecialty = Predetermination.EClaimsPred.ReferralSpecialty,
                ReferralSolutation = Predetermination.EClaimsPred.ReferralSolutation,
                ReferralFistName = Predetermination.EClaimsPred.ReferralFistName,
                ReferralLastName = Predetermination.EClaimsPred.ReferralLastName,
                ReferralInitial = Predetermination.EClaimsPred.ReferralInitial,
                ReferralCity = Predetermination.EClaimsPred.ReferralCity,
                ReferralStreet = Predetermination.EClaimsPred.ReferralStreet,
                ReferralProvince = Predetermination.EClaimsPred.ReferralProvince,
                ReferralPostal = Predetermination.EClaimsPred.ReferralPostal
            };
            var dlg = new EditReferralDialog(inv) { Owner = OwnerWindow };
            dlg.ShowDialog();
            // The result is compared by reference. If the dialog returns the same instance,
            // nothing is written. Any other value goes to GetPredReferral, and a null result there
            // clears the referral.
            if (dlg.Result != inv) { GetPredReferral(dlg.Result); }
        }

        private void SelectProviderCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // A null result means the dialog was cancelled. Otherwise the provider is set and a
            // placeholder row is offered for the first charge.
            var dlg = new SelectProviderDialog(Providers, null) { Owner = OwnerWindow };
            dlg.ShowDialog();
            if (dlg.Result == null)
            {
                return;
            }
            SelectedProvider = dlg.Result;
            PredAddNewCharge();
        }

        private void ChangeProviderCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var dlg = new SelectProviderDialog(Providers, SelectedProvider) { Owner = OwnerWindow };
            dlg.ShowDialog();

            // Cancelling or choosing the same provider ID changes nothing. SelectedProvider is
            // dereferenced here, so this command assumes a provider is already set.
            if (dlg.Result == null || SelectedProvider.Id == dlg.Result.Id)
            {
                return;
            }
            int count = PredItems.Count(item => !item.IsNewEntity);
            // Confirmation is asked only when billed rows exist. Their provider fields change at
            // the next save, because SetPredItems stamps SelectedProvider onto every row.
            var result = count == 0 || Resources.CommonData.Confirm("If you continue, the provider for listed billing items will be changed. Are you sure you want to change the provider?", "Change provider");
            if (result) SelectedProvider = dlg.Result;
        }
        /// <summary>
        /// Validates the whole window group first. The view model stays busy until the finally
        /// block, which also runs on the early return after a failed save. A message ID is created
        /// only once, so a resubmission reuses it, while the sent date is refreshed on every
        /// attempt.
        /// </summary>
        private async void SubmitCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CustomElements.Validation.Management.ValidationManager.ValidateAll(OwnerWindow.ValidationGroup);
            if (!NoErrors) return;
            var currentState = State;
            State = TableOfContentsViewModel.ViewModelState.busy;

            try
            {
                SubmittionErrors = string.Empty;

                if (string.IsNullOrEmpty(Predetermination.EClaimsPred.MessageId))
                {
                    // An uppercase GUID string of 36 characters including hyphens.
                    Predetermination.EClaimsPred.MessageId = Guid.NewGuid().ToString().ToUpper();
                }
                Predetermination.EClaimsPred.SentDate = DateTime.Now;
                var messageId = Predetermination.EClaimsPred.MessageId;

                // The message ID and sent date are saved together with the rest of the pred before
                // the request goes out, so the stored ID matches the one sent.
                if (!SavePredeterminationToDb()) return;

                var idCommand =
                    await Requests.ViewModelRequest.Request<PredeterminationRequestCommand>(OwnerWindow, Dialogs.SubmissionProgressDialog.Headings.submission,
                        Predetermination.ReportID, messageId);

                GeneralLogCategory = GeneralLogInfrastructure.GeneralLogManager.LogCategories.Warning;
                LogManager.AddItemToLog("PaperWork", $"{Predetermination.ReportID}", GeneralLogCategory, Models.EClaimCommandsModel.NewClaimName, $"Pred No {Predetermination.ReportID} is {LogAction}", false);

                // The three error sources are joined with no separator, so empty parts disappear.
                // For example, "", "timeout" and "" give "timeout".
                StringBuilder errorString = new StringBuilder();
                errorString.Append(idCommand.SubmittionErrors);
                errorString.Append(idCommand.ChannelError);
                errorString.Append(idCommand.ExceptionMessage);

                // The processing step uses the InvoiceId the request returns, not
                // Predetermination.ReportID.
                ProcessingRequestCommand(idCommand.InvoiceId, errorString.ToString());
            }
            catch (Exception exception)
            {
                Resources.CommonData.ErrorMessage(exception, Resources.ErrorMessageAddresser.Predetermination);
            }
            finally
            {
                State = currentState;
            }

        }
        /// <summary>
        /// Reads the pred again through a fresh context so that the DeliveryStatus reflects the
        /// finished request. If the record is missing, a message is shown and nothing else changes.
        /// Otherwise the current lock is released, a new locker is created, and the next view model
        /// is chosen by DeliveryStatus. This instance is disposed once the window holds its
        /// replacement.
        /// </summary>
        protected void ProcessingRequestCommand(double reportId, string submissionError)
        {
            using (var db = new UniversalCPRContext())
            {
                var prevPred = db.EClaimsPreds.Find(reportId);
                if (prevPred == null)
                {
                    MessageBox.Show("Error. Predetermination is not found");
                    return;
                }
                // The current lock is released before the new locker takes one, so the same
                // document ID can be locked again for the next view model.
                Locker.Unlock();
                var locker = CreateLocker();
                Notify(NotifyCommand);
                switch (prevPred.DeliveryStatus)
                {
                    // A null or empty status reopens the editor with the errors passed in, holding
                    // a lock on the document ID.
                    case "":
                    case null:
                        {
                            Lock(locker, Resources.CommonData.CreateDocumentId("Pred", $"{prevPred.ReportID}"), true);
                            OwnerWindow.ViewModel = new EClaimPredEditViewModel(OwnerWindow, TableOfContentViewModelManager, prevPred.ReportID, false, submissionError) { Locker = locker };
                        }
                        break;
                    // A failed submission opens the preview with the errors, also holding a lock.
                    case "Submission Failed":
                        {
                            Lock(locker, Resources.CommonData.CreateDocumentId("Pred", $"{prevPred.ReportID}"), true);
                            OwnerWindow.ViewModel = new EClaimPredPreviewViewModel(OwnerWindow, TableOfContentViewModelManager, prevPred.ReportID, false, submissionError) { Locker = locker };
                        }
                        break;
                    // For any other status, the response preview opens by response message ID, and
                    // no lock is taken.
                    default:
                        {
                            OwnerWindow.ViewModel = new EResponsePreviewViewModel(OwnerWindow, TableOfContentViewModelManager, prevPred.ResponseMessageId, prevPred.ReportID, false);
                        }
                        break;
                }
                Dispose();
            }
        }
        protected override void OnDiscard(object commandParameter)
        {
            DiscardCurrentPred();
        }
        /// <summary>
        /// Because SavePredeterminationToDb handles its own exceptions, a failed save arrives here
        /// as false. The catch below handles errors from logging, notifying or closing the window.
        /// </summary>
        protected override void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            var currentState = State;
            State = TableOfContentsViewModel.ViewModelState.busy;
            try
            {
                var status = SavePredeterminationToDb();
                if (status)
                {
                    // The flag is set before Close, so it is already true during any handling that
                    // closing triggers.
                    IsSaveAsDraftOrDiscard = true;
                    // Records the operation in the e-claim log as a draft under the "Pred"
                    // document type, then adds an entry to the general log.
                    SaveToLog("Pred", Predetermination.ReportID, LogOperationName, "Draft");
                    LogManager.AddItemToLog("PaperWork", $"{Predetermination.ReportID}", GeneralLogCategory, Models.EClaimCommandsModel.NewClaimName, $"Pred No. {Predetermination.ReportID} is {LogAction}", false);

                    Notify(NotifyCommand);
                    OwnerWindow.Close();
                }
                else
                {
                    State = currentState;
                }
            }
            catch (Exception exception)
            {
                // On success the window closes, so the state is restored only when the save fails.
                State = currentState;
                Resources.CommonData.ErrorMessage(exception, Resources.ErrorMessageAddresser.Predetermination);
            }
        }
        #endregion

        /// <summary>
        /// Reacts to changes on the selected row only; see the SelectedPredItem callback. In every
        /// branch a null new value returns from the whole method, which also skips the totals
        /// refresh at the end. Setters called inside a branch can raise this handler again and nest
        /// the calls.
        /// </summary>
        private void PredItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedServiceCode")
            {
                if (SelectedPredItem.SelectedServiceCode == null) return;
                SelectedPredItem.NotifyItemServiceCode = SelectedPredItem.SelectedServiceCode.ServiceCode1;
                SelectedPredItem.ItemServiceCodeDescription = SelectedPredItem.SelectedServiceCode.eClaimsServiceCodeDisplayName;
            }

            if (e.PropertyName == "SelectedTax")
            {
                if (SelectedPredItem.SelectedTax == null) return;
                SelectedPredItem.NotifyItemTaxId = SelectedPredItem.SelectedTax.TaxCode;
                SelectedPredItem.NotifyGst = SelectedPredItem.SelectedTax.GSTRate;
                SelectedPredItem.NotifyPst = SelectedPredItem.SelectedTax.PSTRate;
            }

            if (e.PropertyName == "SelectedItem")
            {
                if (SelectedPredItem.SelectedItem == null) return;
                // Choosing an item in a placeholder makes it a billed row and offers a new
                // placeholder, unless MaxItems has been reached.
                if (SelectedPredItem.IsNewEntity)
                {
                    SelectedPredItem.IsNewEntity = false;
                    PredAddNewCharge();
                }

                var activity = SelectedPredItem.SelectedItem;
                // Activities look in the service list and other categories in the product list.
                // When that list has not been built, the lookup uses the full ServiceCodes list.
                var serviceCode = activity.Category == "Activity"
                    ? (ServiceCodesService ?? ServiceCodes).FirstOrDefault(code => code.ServiceCode1 == activity.ServiceCode)
                    : (ServiceCodesProduct ?? ServiceCodes).FirstOrDefault(code => code.ServiceCode1 == activity.ServiceCode);

                SelectedPredItem.NotifyItemID = activity.ItemId;
                SelectedPredItem.NotifyItemCategory = activity.Category;
                SelectedPredItem.ItemType = activity.Type;
                SelectedPredItem.NotifyItemDescription = activity.Description;
                SelectedPredItem.NotifyItemRate = activity.EhcFee;
                // The tax is matched by tax code. It becomes null when Taxes is null or no code
                // matches.
                SelectedPredItem.SelectedTax = Taxes?.FirstOrDefault(tax => tax?.TaxCode == activity.ehcTaxID);
                SelectedPredItem.ItemMeasure = activity.UnitOfMeasure;
                // An hourly unit is converted to minutes. For example, Unit 1.5 gives 90, and a
                // null Unit gives 0. Any other unit gives 0 minutes. If the row raises
                // PropertyChanged for NotifyItemMin, the branch below runs and sets ItemMeasure
                // again from those minutes.
                SelectedPredItem.NotifyItemMin = activity.UnitOfMeasure == "hr" ? (int)Math.Round(activity.Unit.GetValueOrDefault() * 60.0) : 0;
                SelectedPredItem.SelectedServiceCode = serviceCode;
                SelectedPredItem.NotifyItemServiceCode = serviceCode == null ? string.Empty : serviceCode.ServiceCode1;
                SelectedPredItem.ItemServiceCodeDescription = serviceCode == null ? string.Empty : serviceCode.eClaimsServiceCodeDisplayName;
            }

            if (e.PropertyName == "NotifyItemMin")
            {
                // ItemBaseUnit is left unrounded here. For example, 50 minutes gives 0.8333…,
                // while SetPredItems stores 0.83 at save time.
                SelectedPredItem.ItemMeasure = SelectedPredItem.NotifyItemMin > 0 ? "hr" : "pr";
                SelectedPredItem.ItemBaseUnit = SelectedPredItem.NotifyItemMin / 60.0;
            }

            // Runs for every other property change as well, so any edit to a row refreshes the
            // totals.
            RefreshPredItemsInformation();
        }
    }
}
