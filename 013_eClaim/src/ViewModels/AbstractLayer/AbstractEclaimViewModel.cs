/*
 * Shared base for an electronic-claim window view model. It keeps the window's state in dependency
 * properties: primary and secondary insurance, payees, provider, client case, lookup lists, charge
 * totals and error text. The constructor wires the insurance and error commands, binds the enabled
 * state of Save and Submit, fills the lookup lists from CommonData.DbConstants and reads the item
 * limit. Editing either insurer goes through Change, then Save or Discard, with a cloned backup
 * held for Discard. Changes to the provider selection, or to claimant fields on the primary
 * policy, rebuild the entries in PayeeList. Subclasses fill in the empty virtual hooks, and
 * SaveToLog writes audit rows through DbContext.
 */
#region U S I N G

using Client.Base.ViewModels.AbstractLayer;
using Client.Base.Models;
using eClaim.Models;
using CustomElements.Commands;
using eClaim.Resources;
using eClaim.ViewModels.EClaimInvoices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using UniversalCommunications.Notifications;
using UniversalInfrastructure;
using Veldenia.Models;
using Client.Base.Converters;
using Client.Base.ViewModels;
using System.Windows;
using System.Windows.Controls;
#endregion

namespace eClaim.ViewModels.AbstractLayer
{
    /// <summary>
    /// Every property below is stored with GetValue/SetValue against this type, so the base class
    /// must be a DependencyObject, and instances must be used on the thread that created them.
    /// </summary>
    public abstract class AbstractEclaimViewModel : SeparateWindowViewModel
    {
        protected bool IsOnlyPreview;
        protected int MaxItems;
        /// <summary>
        /// Name value used to filter DbConstants into ProvincialMedicalPlans in LoadCommonLists.
        /// </summary>
        protected const string MedicalPlanConstantName = "ProvincialMedicalPlan";
        /// <summary>
        /// Name value used to filter DbConstants into LogItems, which SaveToLog later searches by
        /// Value.
        /// </summary>
        protected const string LogNames = "LogNames";
        public const string PolicyTypeConstantName = "POLICY_TYPE";
        /// <summary>
        /// Name value for the AccidentTypes list, which is sorted by Description when loaded.
        /// </summary>
        protected const string AccidentConstantTypeName = "CaseTypes";
        public const string RelationshipToPolicyHolderConstantName = "RELATIONSHIP_TO_POLICY_HOLDER";
        public const string PersonalRelationshipTypeConstantName = "PERSONAL_RELATIONSHIP_TYPE";
        public const string RelationshipCode = "RELATIONSHIP_CODE";
        protected const string CaseTypeSlipAndFall = "Slip & Fall";
        protected const string AccidentTypeOther = "OTHER";
        protected const string FirstInsurance = "EHC1";
        protected const string SecondInsurance = "EHC2";
        protected string CaseId;
        protected const string CurrentType = "EHC";
        protected const string CurrentPredType = "eClaimsPred";
        /// <summary>
        /// Fallback Name written by SaveToLog when the operation name matches no entry in LogItems.
        /// </summary>
        protected const string UnknownConstant = "Unknown";
        protected const string PlanType = "EHC Plan";        
        protected const string ReferralSpecialtyMD = "MD";
        protected bool IsSubmitPressed;
        public double InitialInvoiceNumber { get; set; }
        public string LogOperationName { get; set; }
        /// <summary>
        /// Starts empty so SaveToLog can run a lookup even before LoadCommonLists replaces it,
        /// which the constructor does.
        /// </summary>
        public List<EClaimsConstant> LogItems { get; set; } = new List<EClaimsConstant>();
        /// <summary>
        /// Fixed text copied into InformationTip by the constructor; it is not built from MaxItems.
        /// </summary>
        public const string InformationTipFormat = "You may add\r\nup to 31 items.";
        public const string FamilyDependent = "Family Dependent";
        /// <summary>
        /// Name value that selects the rows loaded into ServiceRenderedLocations.
        /// </summary>
        public const string ServiceRenderedLocationsName = "ServiceRenderedLocations";
        public const string DedaultServiceRenderedLocation = "clinic";
        protected bool IsSaveAsDraftOrDiscard;
        /// <summary>
        /// Loaded once in LoadCommonLists as a materialized list; the private setter stops callers
        /// from replacing it.
        /// </summary>
        public IEnumerable<EClaimsConstant> ServiceRenderedLocations { get; private set; }
        /// <summary>
        /// Defaults to true. When it is false, claimant changes on the primary policy leave
        /// PayeeList alone, and a new provider is not added as a payee, though provider text and
        /// service codes still refresh.
        /// </summary>
        protected bool IsInvoice { get; set; } = true;


        #region Commands

        /// <summary>
        /// Client wants to change Insurance
        /// </summary>
        public NamedModelCommand ChangeInsuranceCompanyCommand { get; } = new NamedModelCommand {Name = "Change"};

        /// <summary>
        /// Client wants to change Second Insurance
        /// </summary>
        public NamedModelCommand ChangeSecondInsuranceCompanyCommand { get; } = new NamedModelCommand { Name = "Change" };

        /// <summary>
        /// Client want to save the selected insurance
        /// </summary>
        public NamedModelCommand SaveInsuranceCompanyCommand { get; } = new NamedModelCommand {Name = "Save"};

        /// <summary>
        /// Client want to save the selected Second insurance
        /// </summary>
        public NamedModelCommand SaveSecondaryInsuranceCompanyCommand { get; } = new NamedModelCommand { Name = "Save" };

        /// <summary>
        /// Client want to search for a new patient
        /// </summary>
        public NamedModelCommand SearchPatientCommand { get; } = new NamedModelCommand { Name = "Change" };


        /// <summary>
        /// Client doesn't need anymore the selected Insurance
        /// </summary>
        public NamedModelCommand DiscardInsuranceCompanyCommand { get; } = new NamedModelCommand {Name = "Cancel"};

        /// <summary>
        /// Client doesn't need anymore the selected Second insurance
        /// </summary>
        public NamedModelCommand DiscardSecondaryInsuranceCompanyCommand { get; } = new NamedModelCommand { Name = "Remove secondary insurer" };

        /// <summary>
        /// Client doesn't need anymore the selected Second insurance
        /// </summary>
        public NamedModelCommand DeleteSecondaryInsuranceCompanyCommand { get; } = new NamedModelCommand { Name = "Remove" };

        /// <summary>
        /// Client wants to add secondary Insurance
        /// </summary>
        public NamedModelCommand AddSecondaryInsuranceCompanyCommand { get; } = new NamedModelCommand { Name = "Add Secondary Insurer" };

        /// <summary>
        /// Referral commands only get their Name label here; this class attaches no Executed
        /// handler to them.
        /// </summary>
        public NamedModelCommand AddReferralCommand { get; } = new NamedModelCommand { Name = "Add referral" };

        public NamedModelCommand EditReferralCommand { get; } = new NamedModelCommand { Name = "Edit" };

        public NamedModelCommand DeleteReferralCommand { get; } = new NamedModelCommand { Name = "Remove" };


        /// <summary>
        /// Label only; no handler is attached in this constructor.
        /// </summary>
        public NamedModelCommand PreviewAndTransferChargesCommand { get; } = new NamedModelCommand { Name = "Preview and transfer" };

        /// <summary>
        /// Client wants to add new item in the Charges list
        /// </summary>
        public NamedModelCommand AddItemCommand { get; } = new NamedModelCommand { Name = "Add item" };

        /// <summary>
        /// Client wants to delete a charge from the charge list
        /// </summary>
        public NamedModelCommand DeleteChargeCommand { get; } = new NamedModelCommand { Name = "Remove" };

        /// <summary>
        /// Client wants to add another charge
        /// </summary>
        public ModelCommand AddChargeCommand { get; } = new ModelCommand();

        /// <summary>
        /// Client wants to edit a payee address
        /// </summary>
        public NamedModelCommand EditPayeeAddressCommand { get; } = new NamedModelCommand { Name = "Edit address" };

        /// <summary>
        /// Only the label is set here, as for the edit and remove address commands around it.
        /// </summary>
        public NamedModelCommand AddPayeeAddressCommand { get; } = new NamedModelCommand { Name = "Add address" };
        /// <summary>
        /// Client wants to delete a payee address
        /// </summary>
        public NamedModelCommand DeletePayeeAddressCommand { get; } = new NamedModelCommand { Name = "Remove address" };

        /// <summary>
        /// Provider commands carry labels only; the provider itself changes through the
        /// SelectedProvider property callback.
        /// </summary>
        public NamedModelCommand SelectProviderCommand { get; } = new NamedModelCommand { Name = "Select Provider" };

        public NamedModelCommand ChangeProviderCommand { get; } = new NamedModelCommand { Name = "Change Provider" };

        /// <summary>
        /// No handler is attached to Close in this class.
        /// </summary>
        public NamedModelCommand CloseWindowCommand { get; } = new NamedModelCommand { Name = "Close" };

        /// <summary>
        /// Its handler, attached in the constructor, clears both error texts. Clearing
        /// SubmittionErrors also feeds the Submit enabled binding.
        /// </summary>
        public NamedModelCommand DismissErrorCommand { get; } = new NamedModelCommand { Name = "Dismiss" };

        /// <summary>
        /// Label only; the predetermination handlers are the virtual no-op methods further down.
        /// </summary>
        public NamedModelCommand ShowPredCommand { get; } = new NamedModelCommand {Name = "Pred No"};

        /// <summary>
        /// Its enabled state is not set directly; the constructor binds IsEnabled to a three-input
        /// multibinding. Each instance builds its own BitmapImage from the relative pack URI.
        /// </summary>
        public IconModelCommand SubmitCommand { get; } = new IconModelCommand
        {
            Name = "Submit",
            Icon = new BitmapImage(new Uri(@"/Client.Base;component/Resources/Images/Blue/send-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Uses a relative pack URI into the shared client assembly, and each view model instance
        /// creates its own icon.
        /// </summary>
        public IconModelCommand SaveDraftCommand { get; } = new IconModelCommand
        {
            Name = "Save draft",
            Icon = new BitmapImage(new Uri(@"/Client.Base;component/Resources/Images/Blue/save-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Icon command with no handler attached in this class.
        /// </summary>
        public IconModelCommand ViewLogCommand { get; } = new IconModelCommand
        {
            Name = "View log",
            Icon = new BitmapImage(new Uri(@"/Client.Base;component/Resources/Images/Blue/activity-log-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Shares the Submit icon path but is a separate command, and it has no enabled binding
        /// here.
        /// </summary>
        public IconModelCommand ResubmitCommand { get; } = new IconModelCommand
        {
            Name = "Resubmit",
            Icon = new BitmapImage(new Uri(@"/Client.Base;component/Resources/Images/Blue/send-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Uses the same label text and icon as SaveDraftCommand but is a separate command.
        /// </summary>
        public IconModelCommand ConvertVoidToDraftCommand { get; } = new IconModelCommand
        {
            Name = "Save as draft",
            Icon = new BitmapImage(new Uri(@"/Client.Base;component/Resources/Images/Blue/save-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Icon command with no handler attached here.
        /// </summary>
        public IconModelCommand PreviewEOBCommand { get; } = new IconModelCommand
        {
            Name = "Preview results",
            Icon = new BitmapImage(new Uri(@"/Client.Base;component/Resources/Images/Blue/print-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Icon command with no handler attached here.
        /// </summary>
        public IconModelCommand VoidCommand { get; } = new IconModelCommand
        {
            Name = "Void",
            Icon = new BitmapImage(new Uri(@"/Client.Base;component/Resources/Images/Blue/cancel-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Icon command with no handler attached here.
        /// </summary>
        public IconModelCommand RestoreResponseCommand { get; } = new IconModelCommand
        {
            Name = "Retrieve response",
            Icon = new BitmapImage(new Uri(@"/Client.Base;component/Resources/Images/Blue/retrieve-response-blue.png", UriKind.Relative))
        };

        #endregion


        #region Public Constructors

        /// <summary>
        /// Both arguments go straight to the base. The steps below depend on base members such as
        /// CommonData and NoErrors being ready by the time the body runs.
        /// </summary>
        protected AbstractEclaimViewModel(System.Windows.Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // Two named flags, PayeeExpander and PolicyExpander, both start false so that the
            // bound sections start collapsed.
            IsExpandedValidatedElements =
                new BindingObjectCollection(new List<BindingObject>
                {
                    new BindingObject {Name = "PayeeExpander", Value = false},
                    new BindingObject {Name = "PolicyExpander", Value = false}
                });

            // Only the insurance and dismiss-error commands get handlers here. Other commands,
            // including DeleteChargeCommand and AddChargeCommand, are left for subclasses to wire
            // to the virtual methods.
            AddSecondaryInsuranceCompanyCommand.Executed += AddSecondaryInsuranceCompanyCommand_Executed;
            // Change stores a cloned backup and turns on search mode. Save and Discard then end
            // search mode, either keeping the new choice or going back to the backup.
            ChangeInsuranceCompanyCommand.Executed += ChangeInsuranceCompanyCommand_Executed;
            ChangeSecondInsuranceCompanyCommand.Executed += ChangeSecondInsuranceCompanyCommand_Executed;
            DiscardInsuranceCompanyCommand.Executed += DiscardInsuranceCompanyCommand_Executed;
            DiscardSecondaryInsuranceCompanyCommand.Executed += DiscardSecondaryInsuranceCompanyCommand_Executed;
            // Delete empties the secondary slot and its backup, unlike Discard, which restores the
            // backup.
            DeleteSecondaryInsuranceCompanyCommand.Executed += DeleteSecondaryInsuranceCompanyCommand_Executed;
            // The primary save handler reads SelectedFirstInsuranceCompany without a null check,
            // so the IsEnabled binding below is what keeps it from running with no selection.
            SaveInsuranceCompanyCommand.Executed += SaveInsuranceCompanyCommand_Executed;
            SaveSecondaryInsuranceCompanyCommand.Executed += SaveSecondaryInsuranceCompanyCommand_Executed;
            DismissErrorCommand.Executed += DismissErrorCommand_Executed;

            // IsEnabled is bound to SelectedFirstInsuranceCompany through NullToBooleanConverter.
            // It changes whenever that dependency property is set.
            SaveInsuranceCompanyCommand.SetBinding(
                ModelCommand.IsEnabledProperty,
                new Binding("SelectedFirstInsuranceCompany") { Source = this, Converter = new NullToBooleanConverter() });

            // AllBooleanConverter merges the three inputs added below into the Submit command's
            // IsEnabled value.
            var multiBinding = new MultiBinding { Converter = new AllBooleanConverter() };
            multiBinding.Bindings.Add(new Binding("NoErrors") { Source = this });
            // IsChargesListEmpty goes through InvertBooleanConverter, so this input is the
            // negation of that flag.
            multiBinding.Bindings.Add(new Binding("IsChargesListEmpty")
            { Source = this, Converter = new InvertBooleanConverter() });
            // SubmittionErrors is converted by NullAndEmptyToBooleanConverter with the "invert"
            // parameter, so the error text changes Submit's enabled state.
            multiBinding.Bindings.Add(new Binding("SubmittionErrors")
            { Source = this, Converter = new NullAndEmptyToBooleanConverter(), ConverterParameter = "invert" });
            SubmitCommand.SetBinding(ModelCommand.IsEnabledProperty, multiBinding);

            // PayeeList must exist before any SelectedProvider or policy-info change, since both
            // callbacks call Add, Remove and Any on it without a null check.
            PayeeList = new ObservableCollection<ICompanyOrProvider>();
            // Replaced again right away by LoadCommonLists; this assignment only makes sure Taxes
            // is never null.
            Taxes = new ObservableCollection<Tax>();
            // Runs after PayeeList is created. It reads RelationshipToPolicyHolderException, which
            // the field initializer has already set.
            LoadCommonLists();

            InformationTip = InformationTipFormat;

            
            try
            {
                // First throws when no constant has this name, and int.Parse throws on text that
                // is not an integer. Either way the catch reports it and MaxItems keeps its
                // default of 0.
                MaxItems = int.Parse(CommonData.DbConstants.First(item => item.Name == "MaxItemsInEclaimInvoice").Value);
            }
            catch (Exception e)
            {
                // The error is reported and the constructor carries on, so the window still opens.
                CommonData.ErrorMessage(e, 5);
            }
        }


        /// <summary>
        /// Each list is a filtered snapshot of CommonData.DbConstants, matched by its Name field.
        /// Later changes to DbConstants are not picked up unless this runs again.
        /// </summary>
        private void LoadCommonLists()
        {
            // ToList materializes the rows, so SaveToLog searches a fixed list.
            LogItems = CommonData.DbConstants.Where(cons => cons.Name == LogNames).ToList();

            // Copies the shared tax list into a new collection, so adding or removing here does
            // not change CommonData.Taxes.
            Taxes = new ObservableCollection<Tax>(CommonData.Taxes.ToList());


            ProvincialMedicalPlans =
                    new ObservableCollection<EClaimsConstant>(CommonData.DbConstants.Where(cons => cons.Name == MedicalPlanConstantName).ToList());

            // Sorted by Description for display. The other constant lists keep DbConstants order.
            AccidentTypes =
                new ObservableCollection<EClaimsConstant>(CommonData.DbConstants.Where(cons => cons.Name == AccidentConstantTypeName).OrderBy(item => item.Description).ToList());

            // Values in RelationshipToPolicyHolderException are left out. List.Contains uses
            // exact, case-sensitive string equality, so a row with Value "SELF" is dropped while
            // one with "self" is kept.
            RelationshipToPolicyHolderList =
                new ObservableCollection<EClaimsConstant>(CommonData.DbConstants.Where(cons => cons.Name == RelationshipToPolicyHolderConstantName && !RelationshipToPolicyHolderException.Contains(cons.Value)).ToList());

            PersonalRelationshipTypeList =
                new ObservableCollection<EClaimsConstant>(CommonData.DbConstants.Where(cons => cons.Name == PersonalRelationshipTypeConstantName).ToList());

            // Materialized once; SelectedServiceRenderedLocation is a separate property that is
            // not set here.
            ServiceRenderedLocations = CommonData.DbConstants.Where(item => item.Name == ServiceRenderedLocationsName).ToList();
        }



        /// <summary>
        /// Overridden with an empty body, so notification commands delivered to this view model
        /// have no effect at this level.
        /// </summary>
        protected override void OnObjectChanged(NotificationCommand command)
        {

        }
        #endregion



        #region BACK_LOGIC

        /// <summary>
        /// Gets the Patient and loads the policies with most recent first
        /// </summary>
        /// <param name="policies"></param>
        /// <param name="referral"></param>
        protected virtual void GetPatient(IEnumerable<ClientCaseEHCCoverage> policies, Referral referral)
        {

        }


        /// <summary>
        /// Get CPN list, using selected "Provider Registration #" & "Referral #" 
        /// to set SelectedEClaimsService & SelectedEClaimsBill
        /// </summary>
        protected virtual void RefreshServiceCodeList()
        {

        }



        /// <summary>
        /// Load the list of bills & BillItems of the selected CaseId & Provider & SelectedService
        /// </summary>
        protected virtual void RefreshUnbilledChargesInformation()
        {

        }


        /// <summary>
        /// No-op handlers that subclasses override. This class does not attach them to any command.
        /// </summary>
        public virtual void DataGridPredElementLostFocusCommand_Executed(object sender, DoWorkEventArgs e) { }
        public virtual void DeletePredItemCommand_Executed(object sender, DoWorkEventArgs e) { }
        public virtual void DeleteChargeCommand_Executed(object sender, DoWorkEventArgs e) { }
        public virtual void AddChargeCommand_Executed(object sender, DoWorkEventArgs e) { }



        /// <summary>
        /// Adds address info to Enumarable collection
        /// </summary>
        /// <param name="address"></param>
        protected void GetPayeeAddress(object address)
        {
            // Any argument that is not an Address, including null, takes the else branch and
            // blanks all four address fields.
            if(address is Address)
            {
                // Street maps to Address and Postal to PostalCode. Province is converted to a code
                // through TableOfContentsViewModel.GetProvinceCode, not copied as-is.
                var newAddress = (Address)address;
                ((PolicyHolderPayee)SelectedPayee).Address = newAddress.Street;
                ((PolicyHolderPayee)SelectedPayee).City = newAddress.City;
                ((PolicyHolderPayee)SelectedPayee).Province = TableOfContentsViewModel.GetProvinceCode(newAddress.Province);
                ((PolicyHolderPayee)SelectedPayee).PostalCode = newAddress.Postal;
            }
            else
            {
                ((PolicyHolderPayee)SelectedPayee).Address = string.Empty;
                ((PolicyHolderPayee)SelectedPayee).City = string.Empty;
                ((PolicyHolderPayee)SelectedPayee).Province = string.Empty;
                ((PolicyHolderPayee)SelectedPayee).PostalCode = string.Empty;
            }

            ((PolicyHolderPayee)SelectedPayee).GetFullAddressPhoneEmail();
        }



        /// <summary>
        /// Maps each Third_Party to an InsuranceCompany whose TPID is ThirdPartyID in
        /// invariant-culture text, then sorts by TPName. OrderBy is deferred over the materialized
        /// list, so the sort runs again on each enumeration.
        /// </summary>
        protected IEnumerable<InsuranceCompany> GetInsuranceCompanies(IEnumerable<Third_Party> insurances, bool isOnlyRegisteredCompany = false)
        {
            // Name choice: when isOnlyRegisteredCompany is true, eClaimsDisplayCompanyName is
            // always used. Otherwise the display name is used only if eClaimsInsurerID is
            // non-empty. For example, a row with an empty insurer id and the flag false shows
            // CompanyName.
            return insurances.Select(insurance => new InsuranceCompany
            {
                TPID = insurance.ThirdPartyID.ToString(CultureInfo.InvariantCulture),
                TPName = isOnlyRegisteredCompany ? insurance.eClaimsDisplayCompanyName : (!string.IsNullOrEmpty(insurance.eClaimsInsurerID) ? insurance.eClaimsDisplayCompanyName : insurance.CompanyName)
            }).ToList().OrderBy(item => item.TPName);
        }




        /// <summary>
        /// Save to Log Table the righ information about the document
        /// </summary>
        /// <param name="docType"></param>
        /// <param name="docId"></param>
        /// <param name="operationName"></param>
        /// <param name="status"></param>
        /// <param name="errorDescription"></param>
        /// <param name="cpn"></param>
        protected void SaveToLog(string docType, double docId, string operationName, string status, string errorDescription = null, string cpn = null)
        {
            // Writes one audit row right away with its own SaveChanges. Any pending changes
            // already tracked by DbContext are committed along with it. A failed write is reported
            // and the row is detached from the context; the caller is not told.
            EClaimsLog eclaimsLog = null;
            try
            {
                // Matches on Value. When there is no match, or LogItems is null, Name becomes
                // "Unknown" and What is null.
                var name = LogItems?.FirstOrDefault(i => i.Value == operationName);
                // Rows with no error description are credited to the signed-in user. Any non-empty
                // description credits a fixed literal name instead of the user.
                var who = string.IsNullOrEmpty(errorDescription) ? CommonData.User.UserName : "TELUS";
                // When is set from DateTime.Now, so the log keeps local time, not UTC.
                eclaimsLog = new EClaimsLog
                {
                    DocumentType = docType,
                    InvoiceId = docId,
                    Name = name?.Description ?? UnknownConstant,
                    What = name?.Value,
                    Who = who,
                    When = DateTime.Now,
                    ErrorDescription = errorDescription,
                    Status = status,
                    CPN = cpn
                };
                DbContext.EClaimsLogs.Add(eclaimsLog);
                DbContext.SaveChanges();
            }
            catch(Exception ex)
            {
                // eclaimsLog is still null if the exception happens before the row is built, for
                // example while reading CommonData.User, so there is nothing to detach.
                if (eclaimsLog != null)
                    DbContext.Entry(eclaimsLog).State = EntityState.Detached;
                // Same reporting call and code as the constructor uses. The exception is not
                // rethrown.
                CommonData.ErrorMessage(ex, 5);
            }
        }

        #endregion


        /// <summary>
        /// Read by the SelectedProvider callback. It must be set before a provider is chosen for
        /// the Wln comparison to decide between the center and the provider as payee.
        /// </summary>
        protected Business_Center BusinessCenter { get; set; }


        /// <summary>
        /// Clears the base ErrorInfo along with SubmittionErrors. Clearing SubmittionErrors changes
        /// one input of the Submit enabled binding.
        /// </summary>
        private void DismissErrorCommand_Executed(object sender, DoWorkEventArgs e)
        {
            ErrorInfo = null;
            SubmittionErrors = null;
        }

        #region Insurance Company

        /// <summary>
        /// Client want to add secondary Insurance Company
        /// </summary>
        public void AddSecondaryInsuranceCompanyCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // No backup is taken here. A Discard right after Add restores whatever
            // InsurancePolicyInfoSecondForDiscard holds, which is null after a previous Discard or
            // Delete. With no TPID in it, Discard sets the slot back to null.
            SelectedSecondInsurancePolicyInfo = new InsurancePolicyInfo();
            IsSecondInsuranceInSearchMode = true;
        }

        /// <summary>
        /// Client doesn't need anymore the Second Insurance Company - Restore the values that were there before
        /// </summary>
        public void DiscardSecondaryInsuranceCompanyCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The null-conditional treats a missing backup the same as one with an empty TPID: the
            // secondary policy is removed, not restored.
            if (string.IsNullOrEmpty(InsurancePolicyInfoSecondForDiscard?.TPID))
            {
                SelectedSecondInsurancePolicyInfo = null;
            }
            else
            {
                // Restores a clone, so a later Change that edits the selected policy cannot alter
                // a backup kept elsewhere.
                SelectedSecondInsurancePolicyInfo = (InsurancePolicyInfo)InsurancePolicyInfoSecondForDiscard.Clone();
            }

            // The backup is used once. A second Discard without a new Change always ends with the
            // secondary slot set to null.
            InsurancePolicyInfoSecondForDiscard = null;
            SelectedSecondInsuranceCompany = null;
            IsSecondInsuranceInSearchMode = false;
        }

        /// <summary>
        /// Client wants to save the selected Insurance
        /// </summary>
        public void SaveSecondaryInsuranceCompanyCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // SelectedSecondInsuranceCompany must be chosen first, or nothing is saved. Only the id and
            // name are copied, and the rest of the policy is kept.
            if (SelectedSecondInsuranceCompany == null)
                return;
            // SelectedSecondInsurancePolicyInfo is not null-checked. Add or Change must have set
            // it before search mode opened.
            SelectedSecondInsurancePolicyInfo.TPID = SelectedSecondInsuranceCompany.TPID;
            SelectedSecondInsurancePolicyInfo.TPName = SelectedSecondInsuranceCompany.TPName;

            IsSecondInsuranceInSearchMode = false;
        }

        /// <summary>
        /// Client wants to change the selected Insurance
        /// </summary>
        public void ChangeSecondInsuranceCompanyCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Clone is called without a null check, so a secondary policy must already exist. The
            // ?. on the next statement does not protect this line.
            InsurancePolicyInfoSecondForDiscard = (InsurancePolicyInfo)SelectedSecondInsurancePolicyInfo.Clone();

            //Get Insurance Company
            SelectedSecondInsuranceCompany = string.IsNullOrEmpty(SelectedSecondInsurancePolicyInfo?.TPID)
                ? null
                : AllInsuranceList.FirstOrDefault(item => item.TPID == SelectedSecondInsurancePolicyInfo.TPID);

            IsSecondInsuranceInSearchMode = true;
        }

        /// <summary>
        /// Client doesn't need anymore the Second Insurance Company
        /// </summary>
        public void DeleteSecondaryInsuranceCompanyCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Unlike Discard, nothing is restored. The slot, backup and selection are all cleared,
            // so the secondary insurer is gone until Add runs again.
            SelectedSecondInsurancePolicyInfo = null;
            InsurancePolicyInfoSecondForDiscard = null;
            SelectedSecondInsuranceCompany = null;
            IsSecondInsuranceInSearchMode = false;
        }

        /// <summary>
        /// Client doesn't need anymore the Insurance Company - Restore the values that were there before
        /// </summary>
        public void DiscardInsuranceCompanyCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // With no usable backup, the primary slot gets a fresh empty policy and stays in
            // search mode, since a primary insurer is always kept. Assigning a new object also
            // moves the PropertyChanged subscription through the property callback.
            if (string.IsNullOrEmpty(InsurancePolicyInfoForDiscard?.TPID))
            {
                SelectedFirstInsurancePolicyInfo = new InsurancePolicyInfo();
                IsFistInsuranceInSearchMode = true;
            }
            else
            {
                // Restoring the clone leaves search mode. The restored object becomes the one
                // whose claimant changes rebuild PayeeList.
                SelectedFirstInsurancePolicyInfo = (InsurancePolicyInfo)InsurancePolicyInfoForDiscard.Clone();
                IsFistInsuranceInSearchMode = false;
            }

            InsurancePolicyInfoForDiscard = null;
            // Clearing the selection also changes the Save command's enabled binding.
            SelectedFirstInsuranceCompany = null;
        }

        /// <summary>
        /// Client wants to save the selected Insurance
        /// </summary>
        public void SaveInsuranceCompanyCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Only TPID and TPName are copied. Claimant and other policy fields stay as they were,
            // so no payee rebuild is triggered unless those setters raise one.
            SelectedFirstInsurancePolicyInfo.TPID = SelectedFirstInsuranceCompany.TPID;
            SelectedFirstInsurancePolicyInfo.TPName = SelectedFirstInsuranceCompany.TPName;

            IsFistInsuranceInSearchMode = false;
        }

        /// <summary>
        /// Client wants to change the selected Insurance
        /// </summary>
        public void ChangeInsuranceCompanyCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Clone needs a non-null SelectedFirstInsurancePolicyInfo. The backup keeps the state
            // before editing so Discard can return to it.
            InsurancePolicyInfoForDiscard = (InsurancePolicyInfo)SelectedFirstInsurancePolicyInfo.Clone();

            //Get Insurance Company
            SelectedFirstInsuranceCompany = string.IsNullOrEmpty(SelectedFirstInsurancePolicyInfo?.TPID)
                ? null
                : RegisteredInsuranceList.FirstOrDefault(item => item.TPID == SelectedFirstInsurancePolicyInfo.TPID);

            IsFistInsuranceInSearchMode = true;
        }


        /// <summary>
        /// Collection property registered with no default and no change callback; this class never
        /// assigns it.
        /// </summary>
        public static readonly DependencyProperty FirstInsuranceCompaniesProperty =
          DependencyProperty.Register("FirstInsuranceCompanies", typeof(ObservableCollection<InsurancePolicyInfo>),
            typeof(AbstractEclaimViewModel));

        public ObservableCollection<InsurancePolicyInfo> FirstInsuranceCompanies
        {
            get { return (ObservableCollection<InsurancePolicyInfo>)GetValue(FirstInsuranceCompaniesProperty); }
            set { SetValue(FirstInsuranceCompaniesProperty, value); }
        }


        public static readonly DependencyProperty SecondInsuranceCompaniesProperty =
          DependencyProperty.Register("SecondInsuranceCompanies", typeof(ObservableCollection<InsurancePolicyInfo>),
            typeof(AbstractEclaimViewModel));

        public ObservableCollection<InsurancePolicyInfo> SecondInsuranceCompanies
        {
            get { return (ObservableCollection<InsurancePolicyInfo>)GetValue(SecondInsuranceCompaniesProperty); }
            set { SetValue(SecondInsuranceCompaniesProperty, value); }
        }

        /// <summary>
        /// Besides the search list selection, this value drives the Save command's IsEnabled
        /// binding set up in the constructor.
        /// </summary>
        public static readonly DependencyProperty SelectedFirstInsuranceCompanyProperty =
          DependencyProperty.Register("SelectedFirstInsuranceCompany", typeof(InsuranceCompany),
            typeof(AbstractEclaimViewModel));

        /// <summary>
        /// This is the InsuranceCompany of the patient selected from the Database.
        /// </summary>
        public InsuranceCompany SelectedFirstInsuranceCompany
        {
            get { return (InsuranceCompany)GetValue(SelectedFirstInsuranceCompanyProperty); }
            set { SetValue(SelectedFirstInsuranceCompanyProperty, value); }
        }

        public static readonly DependencyProperty SelectedSecondInsuranceCompanyProperty =
          DependencyProperty.Register("SelectedSecondInsuranceCompany", typeof(InsuranceCompany),
            typeof(AbstractEclaimViewModel));

        /// <summary>
        /// This is the InsuranceCompany of the second patient insurance selected from the Database.
        /// </summary>
        public InsuranceCompany SelectedSecondInsuranceCompany
        {
            get { return (InsuranceCompany)GetValue(SelectedSecondInsuranceCompanyProperty); }
            set { SetValue(SelectedSecondInsuranceCompanyProperty, value); }
        }


        /// <summary>
        /// Registered with a default of false. The primary Change, Save and Discard handlers toggle
        /// it to switch between search and display.
        /// </summary>
        public static readonly DependencyProperty IsFistInsuranceInSearchModeProperty =
          DependencyProperty.Register("IsFistInsuranceInSearchMode", typeof(bool), typeof(AbstractEclaimViewModel), new PropertyMetadata(false));
        public bool IsFistInsuranceInSearchMode
        {
            get { return (bool)GetValue(IsFistInsuranceInSearchModeProperty); }
            set { SetValue(IsFistInsuranceInSearchModeProperty, value); }
        }


        /// <summary>
        /// Defaults to false. Every secondary handler except Save's early return sets it.
        /// </summary>
        public static readonly DependencyProperty IsSecondInsuranceInSearchModeProperty =
          DependencyProperty.Register("IsSecondInsuranceInSearchMode", typeof(bool), typeof(AbstractEclaimViewModel), new PropertyMetadata(false));
        public bool IsSecondInsuranceInSearchMode
        {
            get { return (bool)GetValue(IsSecondInsuranceInSearchModeProperty); }
            set { SetValue(IsSecondInsuranceInSearchModeProperty, value); }
        }

        /// <summary>
        /// Source list for looking up the primary insurer; it is not filled in this class.
        /// </summary>
        public static readonly DependencyProperty RegisteredInsuranceListProperty =
          DependencyProperty.Register("RegisteredInsuranceList", typeof(ObservableCollection<InsuranceCompany>),
            typeof(AbstractEclaimViewModel));

        /// <summary>
        /// List of the Insurance Companies
        /// </summary>
        public ObservableCollection<InsuranceCompany> RegisteredInsuranceList
        {
            get { return (ObservableCollection<InsuranceCompany>)GetValue(RegisteredInsuranceListProperty); }
            set { SetValue(RegisteredInsuranceListProperty, value); }
        }

        /// <summary>
        /// Source list for looking up the secondary insurer; it is not filled in this class.
        /// </summary>
        public static readonly DependencyProperty AllInsuranceListProperty =
          DependencyProperty.Register("AllInsuranceList", typeof(ObservableCollection<InsuranceCompany>),
            typeof(AbstractEclaimViewModel));

        /// <summary>
        /// List of the Insurance Companies
        /// </summary>
        public ObservableCollection<InsuranceCompany> AllInsuranceList
        {
            get { return (ObservableCollection<InsuranceCompany>)GetValue(AllInsuranceListProperty); }
            set { SetValue(AllInsuranceListProperty, value); }
        }

        /// <summary>
        /// The callback moves this view model's PropertyChanged handler from the old policy object
        /// to the new one, so only the current primary policy can rebuild PayeeList. Replacing the
        /// object does not itself rebuild the payees; only a later property change on it does.
        /// </summary>
        public static readonly DependencyProperty SelectedFirstInsurancePolicyInfoProperty =
          DependencyProperty.Register("SelectedFirstInsurancePolicyInfo", typeof(InsurancePolicyInfo),
            typeof(AbstractEclaimViewModel), new PropertyMetadata((d, e) =>
            {
                var viewModel = d as AbstractEclaimViewModel;

                if (e.OldValue != null && e.OldValue is InsurancePolicyInfo)
                    ((InsurancePolicyInfo) e.OldValue).PropertyChanged -= viewModel.EClaimViewModel_PropertyChanged;


                if (e.NewValue != null && e.NewValue is InsurancePolicyInfo)
                    ((InsurancePolicyInfo)e.NewValue).PropertyChanged += viewModel.EClaimViewModel_PropertyChanged;

            }));


        /// <summary>
        /// Reacts only to phIsSame and the four claimant fields, and ignores all other
        /// InsurancePolicyInfo changes. Each time, it replaces the single policy-holder payee in
        /// PayeeList.
        /// </summary>
        private void EClaimViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(InsurancePolicyInfo.phIsSame) ||
                e.PropertyName == nameof(InsurancePolicyInfo.ClaimantFirstName) ||
                e.PropertyName == nameof(InsurancePolicyInfo.ClaimantLastName) ||
                e.PropertyName == nameof(InsurancePolicyInfo.ClaimantDOB) ||
                e.PropertyName == nameof(InsurancePolicyInfo.ClaimantInitial))
            {
                // Preview-style views, where IsInvoice is false, keep their payee list unchanged.
                if (!IsInvoice)
                    return;

                // Matches the exact runtime type, so derived payee types are not removed. Only the
                // first match is removed, leaving at most one fewer entry.
                var policyHolderPayee = PayeeList.FirstOrDefault(payee => payee.GetType() == typeof(PolicyHolderPayee));
                if (policyHolderPayee != null)
                    PayeeList.Remove(policyHolderPayee);

                // A null or zero phIsSame means the claimant is not the client, so the payee comes
                // from the claimant fields. Any other value uses the client on ClientCase.
                if (SelectedFirstInsurancePolicyInfo.phIsSame == null || SelectedFirstInsurancePolicyInfo.phIsSame == 0)
                {
                    // The two names are concatenated, so one non-empty name is enough. Last ""
                    // plus first "Ann" gives "Ann" and adds a payee, while null plus null gives ""
                    // and adds none.
                    if (!string.IsNullOrEmpty(SelectedFirstInsurancePolicyInfo.ClaimantLastName + SelectedFirstInsurancePolicyInfo.ClaimantFirstName))
                    {
                        PayeeList.Add(new PolicyHolderPayee
                        {
                            LastName = SelectedFirstInsurancePolicyInfo.ClaimantLastName,
                            FirstName = SelectedFirstInsurancePolicyInfo.ClaimantFirstName,
                            DateOfBirth = SelectedFirstInsurancePolicyInfo.ClaimantDOB,
                            Initials = SelectedFirstInsurancePolicyInfo.ClaimantInitial
                        });
                    }
                }
                else
                {
                    // Reads ClientCase.Client without null checks, so ClientCase must be loaded
                    // before phIsSame becomes non-zero. Initials are not copied in this branch.
                    PayeeList.Add(new PolicyHolderPayee
                    {
                        LastName = ClientCase.Client.last_name,
                        FirstName = ClientCase.Client.first_name,
                        DateOfBirth = ClientCase.Client.DOB
                    });
                }
            }
        }

        /// <summary>
        /// This is the InsurancePolicyInfo info of the patient selected from the Database.
        /// </summary>
        public InsurancePolicyInfo SelectedFirstInsurancePolicyInfo
        {
            get { return (InsurancePolicyInfo)GetValue(SelectedFirstInsurancePolicyInfoProperty); }
            set { SetValue(SelectedFirstInsurancePolicyInfoProperty, value); }
        }


        public static readonly DependencyProperty SelectedSecondInsurancePolicyInfoProperty =
          DependencyProperty.Register("SelectedSecondInsurancePolicyInfo", typeof(InsurancePolicyInfo),
            typeof(AbstractEclaimViewModel));

        /// <summary>
        /// This is the SecondInsurancePolicyInfo of the patient selected from the Database.
        /// </summary>
        public InsurancePolicyInfo SelectedSecondInsurancePolicyInfo
        {
            get { return (InsurancePolicyInfo)GetValue(SelectedSecondInsurancePolicyInfoProperty); }
            set { SetValue(SelectedSecondInsurancePolicyInfoProperty, value); }
        }




        /// <summary>
        /// Client doesn't need anymore the selected Insurance - Restore the values that were there before
        /// </summary>
        public InsurancePolicyInfo InsurancePolicyInfoForDiscard { get; set; } = new InsurancePolicyInfo();

        /// <summary>
        /// Client doesn't need anymore the selected Second Insurance - Restore the values that were there before
        /// </summary>
        public InsurancePolicyInfo InsurancePolicyInfoSecondForDiscard { get; set; } = new InsurancePolicyInfo();
        #endregion

        #region PayeList
        /// <summary>
        /// Holds policy-holder, provider and business-center payees. The provider and policy
        /// callbacks add and remove entries in it.
        /// </summary>
        public static readonly DependencyProperty PayeeListProperty =
        DependencyProperty.Register("PayeeList", typeof(ObservableCollection<ICompanyOrProvider>),
            typeof(AbstractEclaimViewModel));

        /// <summary>
        /// List of the Payees
        /// </summary>
        public ObservableCollection<ICompanyOrProvider> PayeeList
        {
            get { return (ObservableCollection<ICompanyOrProvider>)GetValue(PayeeListProperty); }
            set { SetValue(PayeeListProperty, value); }
        }

        /// <summary>
        /// GetPayeeAddress casts this to PolicyHolderPayee. The SelectedProvider callback sets it
        /// only when it is still null.
        /// </summary>
        public static readonly DependencyProperty SelectedPayeeProperty =
        DependencyProperty.Register("SelectedPayee", typeof(ICompanyOrProvider),
            typeof(AbstractEclaimViewModel));

        /// <summary>
        /// This is the Payee of the patient selected from the Database.
        /// </summary>
        public ICompanyOrProvider SelectedPayee
        {
            get { return (ICompanyOrProvider)GetValue(SelectedPayeeProperty); }
            set { SetValue(SelectedPayeeProperty, value); }
        }
        #endregion

        #region Client Case

        /// <summary>
        /// The policy-holder payee reads Client names and DOB from here when phIsSame is non-zero.
        /// </summary>
        public static readonly DependencyProperty ClientCaseProperty =
        DependencyProperty.Register("ClientCase", typeof(Client_Case),
            typeof(AbstractEclaimViewModel));

        /// <summary>
        /// This is the CLientCase of the patient.
        /// </summary>
        public Client_Case ClientCase
        {
            get { return (Client_Case)GetValue(ClientCaseProperty); }
            set { SetValue(ClientCaseProperty, value); }
        }
        #endregion

        #region Provider constants



        /// <summary>
        /// Filled once by LoadCommonLists from the medical plan constants.
        /// </summary>
        public static readonly DependencyProperty ProvincialMedicalPlansProperty =
           DependencyProperty.Register("ProvincialMedicalPlans", typeof(ObservableCollection<EClaimsConstant>),
               typeof(AbstractEclaimViewModel));
        public ObservableCollection<EClaimsConstant> ProvincialMedicalPlans
        {
            get { return (ObservableCollection<EClaimsConstant>)GetValue(ProvincialMedicalPlansProperty); }
            set { SetValue(ProvincialMedicalPlansProperty, value); }
        }

        public static readonly DependencyProperty MedicalPlanValueProperty =
        DependencyProperty.Register("MedicalPlanValue", typeof(string),
            typeof(AbstractEclaimViewModel));
        public string MedicalPlanValue
        {
            get { return (string)GetValue(MedicalPlanValueProperty); }
            set { SetValue(MedicalPlanValueProperty, value); }
        }


        public static readonly DependencyProperty SelectedProvincialMedicalPlansProperty =
          DependencyProperty.Register("SelectedProvincialMedicalPlans", typeof(EClaimsConstant),
              typeof(AbstractEclaimViewModel));

        public EClaimsConstant SelectedProvincialMedicalPlans
        {
            get { return (EClaimsConstant)GetValue(SelectedProvincialMedicalPlansProperty); }
            set { SetValue(SelectedProvincialMedicalPlansProperty, value); }
        }






        /// <summary>
        /// Filled once in Description order by LoadCommonLists.
        /// </summary>
        public static readonly DependencyProperty AccidentTypesProperty =
         DependencyProperty.Register("AccidentTypes", typeof(ObservableCollection<EClaimsConstant>),
             typeof(AbstractEclaimViewModel));

        public ObservableCollection<EClaimsConstant> AccidentTypes
        {
            get { return (ObservableCollection<EClaimsConstant>)GetValue(AccidentTypesProperty); }
            set { SetValue(AccidentTypesProperty, value); }
        }



        public static readonly DependencyProperty ResultOfAccidentProperty =
          DependencyProperty.Register("ResultOfAccident", typeof(string),
              typeof(AbstractEclaimViewModel));
        public string ResultOfAccident
        {
            get { return (string)GetValue(ResultOfAccidentProperty); }
            set { SetValue(ResultOfAccidentProperty, value); }
        }


        public static readonly DependencyProperty SelectedAccidentTypeProperty =
        DependencyProperty.Register("SelectedAccidentType", typeof(EClaimsConstant),
            typeof(AbstractEclaimViewModel));

        public EClaimsConstant SelectedAccidentType
        {
            get { return (EClaimsConstant)GetValue(SelectedAccidentTypeProperty); }
            set { SetValue(SelectedAccidentTypeProperty, value); }
        }


        /// <summary>
        /// Set in the constructor to two named flags. Items are found by Name, not by position.
        /// </summary>
        public static readonly DependencyProperty IsExpandedValidatedElementsProperty =
        DependencyProperty.Register("IsExpandedValidatedElements", typeof(BindingObjectCollection),
            typeof(AbstractEclaimViewModel));

        public BindingObjectCollection IsExpandedValidatedElements
        {
            get { return (BindingObjectCollection)GetValue(IsExpandedValidatedElementsProperty); }
            set { SetValue(IsExpandedValidatedElementsProperty, value); }
        }

        /// <summary>
        /// Already excludes the values in RelationshipToPolicyHolderException.
        /// </summary>
        public static readonly DependencyProperty RelationshipToPolicyHolderListProperty =
        DependencyProperty.Register("RelationshipToPolicyHolderList", typeof(ObservableCollection<EClaimsConstant>),
            typeof(AbstractEclaimViewModel));

        public ObservableCollection<EClaimsConstant> RelationshipToPolicyHolderList
        {
            get { return (ObservableCollection<EClaimsConstant>)GetValue(RelationshipToPolicyHolderListProperty); }
            set { SetValue(RelationshipToPolicyHolderListProperty, value); }
        }

        public static readonly DependencyProperty PersonalRelationshipTypeListProperty =
        DependencyProperty.Register("PersonalRelationshipTypeList", typeof(ObservableCollection<EClaimsConstant>),
            typeof(AbstractEclaimViewModel));

        public ObservableCollection<EClaimsConstant> PersonalRelationshipTypeList
        {
            get { return (ObservableCollection<EClaimsConstant>)GetValue(PersonalRelationshipTypeListProperty); }
            set { SetValue(PersonalRelationshipTypeListProperty, value); }
        }

        #endregion


        #region Provider Enumeration

        public static readonly DependencyProperty ProvidersProperty =
        DependencyProperty.Register("Providers", typeof(ObservableCollection<eClaimsProviderRegistration>),
            typeof(AbstractEclaimViewModel));

        /// <summary>
        /// List of Providers
        /// </summary>
        public ObservableCollection<eClaimsProviderRegistration> Providers
        {
            get { return (ObservableCollection<eClaimsProviderRegistration>)GetValue(ProvidersProperty); }
            set { SetValue(ProvidersProperty, value); }
        }

        /// <summary>
        /// The callback updates PayeeList, the registration text and SelectedPayee, then refreshes
        /// service codes. Setting this property from any code runs the whole sequence.
        /// </summary>
        public static readonly DependencyProperty SelectedProviderProperty =
        DependencyProperty.Register("SelectedProvider", typeof(eClaimsProviderRegistration),
            typeof(AbstractEclaimViewModel), new PropertyMetadata((d, e) =>
            {
                var viewModel = d as AbstractEclaimViewModel;

                if (viewModel == null)
                    return;

                var oldProvider = e.OldValue as eClaimsProviderRegistration;
                var provider = e.NewValue as eClaimsProviderRegistration;

                //Remove the old provider
                if (oldProvider != null &&
                    viewModel.PayeeList.Any())
                    viewModel.PayeeList.Remove(oldProvider);

                // Clearing the provider blanks the text and returns early, so neither the payee
                // selection nor RefreshServiceCodeList runs.
                if (provider == null)
                {
                    viewModel.SelectedProviderRegistrationInformation = string.Empty;
                    return;
                }

                // For a provider named "A" with LicenseNo "123", this gives "A, license number
                // 123".
                viewModel.SelectedProviderRegistrationInformation =
                    $"{provider.Name}, license number {provider.LicenseNo}";

                //Add new Provider to the list
                if (viewModel.IsInvoice)
                {

                    if (viewModel.BusinessCenter != null)
                    {
                        // A different Wln means the provider bills separately, so the center is
                        // swapped out for the provider. A matching Wln keeps the center as payee
                        // and does not add the provider at all.
                        if (provider.Wln != viewModel.BusinessCenter.Wln)
                        {
                            viewModel.PayeeList.Remove(viewModel.BusinessCenter);
                            viewModel.PayeeList.Add(provider);
                        }
                        else if (viewModel.PayeeList.All(payee => !(payee is Business_Center)))
                        {
                            viewModel.PayeeList.Add(viewModel.BusinessCenter);
                        }

                    }
                    else if (!viewModel.PayeeList.Any(p => p.CompanyOrProviderName == provider.CompanyOrProviderName))
                    {
                        viewModel.PayeeList.Add(provider);
                    }
                }


                //If the Payee is already initialized - We are loading an existing Invoice
                if (viewModel.SelectedPayee == null)
                {
                    // Prefers a payee described as "Service Provider". Otherwise it takes the
                    // first "Facility Name" payee, and the result may be null if neither exists.
                    var type = viewModel.PayeeList.Any(item => item.PayeeDescription == "Service Provider") ? "Service Provider" : "Facility Name";
                    viewModel.SelectedPayee = viewModel.PayeeList.FirstOrDefault(item => item.PayeeDescription == type);
                }

                // Runs for every non-null provider, whether or not IsInvoice is set, and after the
                // payee selection.
                viewModel.RefreshServiceCodeList();
            }));

        /// <summary>
        /// This is the Given Provider
        /// </summary>
        public eClaimsProviderRegistration SelectedProvider
        {
            get { return (eClaimsProviderRegistration)GetValue(SelectedProviderProperty); }
            set { SetValue(SelectedProviderProperty, value); }
        }


        /// <summary>
        /// Written only by the SelectedProvider callback: empty for no provider, otherwise name and
        /// license number.
        /// </summary>
        public static readonly DependencyProperty SelectedProviderRegistrationInformationProperty =
        DependencyProperty.Register("SelectedProviderRegistrationInformation", typeof(string),
            typeof(AbstractEclaimViewModel));
        public string SelectedProviderRegistrationInformation
        {
            get { return (string)GetValue(SelectedProviderRegistrationInformationProperty); }
            set { SetValue(SelectedProviderRegistrationInformationProperty, value); }
        }
        #endregion


        #region Policy

        /// <summary>
        /// Set from InformationTipFormat in the constructor.
        /// </summary>
        public static readonly DependencyProperty InformationTipProperty =
        DependencyProperty.Register("InformationTip", typeof(string),
            typeof(AbstractEclaimViewModel));
        public string InformationTip
        {
            get { return (string)GetValue(InformationTipProperty); }
            set { SetValue(InformationTipProperty, value); }
        }
        #endregion


        #region Items


        /// <summary>
        /// Display string only; RefreshUnbilledChargesInformation is the hook expected to fill it.
        /// </summary>
        public static readonly DependencyProperty UnbilledChargesInformationProperty =
        DependencyProperty.Register("UnbilledChargesInformation", typeof(string), typeof(AbstractEclaimViewModel));

        /// <summary>
        /// Unbillied Charges Information
        /// </summary>
        public string UnbilledChargesInformation
        {
            get { return (string)GetValue(UnbilledChargesInformationProperty); }
            set { SetValue(UnbilledChargesInformationProperty, value); }
        }


        /// <summary>
        /// Totals are kept as preformatted strings; no arithmetic on them happens in this class.
        /// </summary>
        public static readonly DependencyProperty ClientCaseChargesTotalProperty =
        DependencyProperty.Register("ClientCaseChargesTotal", typeof(string), typeof(AbstractEclaimViewModel));

        /// <summary>
        /// Client Case Total With Tax
        /// </summary>
        public string ClientCaseChargesTotal
        {
            get { return (string)GetValue(ClientCaseChargesTotalProperty); }
            set { SetValue(ClientCaseChargesTotalProperty, value); }
        }

        public static readonly DependencyProperty ClientCaseChargesTotalNoTaxProperty =
        DependencyProperty.Register("ClientCaseChargesTotalNoTax", typeof(string), typeof(AbstractEclaimViewModel));


        /// <summary>
        /// Client Case Total no Tax
        /// </summary>
        public string ClientCaseChargesTotalNoTax
        {
            get { return (string)GetValue(ClientCaseChargesTotalNoTaxProperty); }
            set { SetValue(ClientCaseChargesTotalNoTaxProperty, value); }
        }


        public static readonly DependencyProperty ClientCaseChargesTaxGstProperty =
        DependencyProperty.Register("ClientCaseChargesTaxGst", typeof(string), typeof(AbstractEclaimViewModel));

        /// <summary>
        /// Client Case Tax Gst
        /// </summary>
        public string ClientCaseChargesTaxGst
        {
            get { return (string)GetValue(ClientCaseChargesTaxGstProperty); }
            set { SetValue(ClientCaseChargesTaxGstProperty, value); }
        }


        public static readonly DependencyProperty ClientCaseChargesTaxPstProperty =
        DependencyProperty.Register("ClientCaseChargesTaxPst", typeof(string), typeof(AbstractEclaimViewModel));
        /// <summary>
        /// Client Case Tax Pst
        /// </summary>
        public string ClientCaseChargesTaxPst
        {
            get { return (string)GetValue(ClientCaseChargesTaxPstProperty); }
            set { SetValue(ClientCaseChargesTaxPstProperty, value); }
        }

        /// <summary>
        /// Feeds the Submit enabled binding through an inverting converter.
        /// </summary>
        public static readonly DependencyProperty IsChargesListEmptyProperty =
        DependencyProperty.Register("IsChargesListEmpty", typeof(bool), typeof(AbstractEclaimViewModel));
        /// <summary>
        /// Whether the Charges list is empty
        /// </summary>
        public bool IsChargesListEmpty
        {
            get { return (bool)GetValue(IsChargesListEmptyProperty); }
            set { SetValue(IsChargesListEmptyProperty, value); }
        }

        public static readonly DependencyProperty BilledChargesInfoProperty =
        DependencyProperty.Register("BilledChargesInfo", typeof(string), typeof(AbstractEclaimViewModel));

        /// <summary>
        /// Information about the Charges
        /// </summary>
        public string BilledChargesInfo
        {
            get { return (string)GetValue(BilledChargesInfoProperty); }
            set { SetValue(BilledChargesInfoProperty, value); }
        }


        /// <summary>
        /// Item list for the claim; it is not created in this constructor and stays null until
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
        DependencyProperty.Register("Items", typeof(ObservableCollection<IActivityOrProduct>), typeof(AbstractEclaimViewModel));

        /// <summary>
        /// List of the Items that we are added to the Invoice
        /// </summary>
        public ObservableCollection<IActivityOrProduct> Items
        {
            get { return (ObservableCollection<IActivityOrProduct>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public static readonly DependencyProperty ServiceCodesProperty =
        DependencyProperty.Register("ServiceCodes", typeof(ObservableCollection<ServiceCode>), typeof(AbstractEclaimViewModel));

        /// <summary>
        /// List of eClaim services codes
        /// </summary>
        public ObservableCollection<ServiceCode> ServiceCodes
        {
            get { return (ObservableCollection<ServiceCode>)GetValue(ServiceCodesProperty); }
            set { SetValue(ServiceCodesProperty, value); }
        }

        public static readonly DependencyProperty ServiceCodesProductProperty =
        DependencyProperty.Register("ServiceCodesProduct", typeof(ObservableCollection<ServiceCode>), typeof(AbstractEclaimViewModel));
        /// <summary>
        /// List of eClaim Product codes
        /// </summary>
        public ObservableCollection<ServiceCode> ServiceCodesProduct
        {
            get { return (ObservableCollection<ServiceCode>)GetValue(ServiceCodesProductProperty); }
            set { SetValue(ServiceCodesProductProperty, value); }
        }

        public static readonly DependencyProperty ServiceCodesServiceProperty =
        DependencyProperty.Register("ServiceCodesService", typeof(ObservableCollection<ServiceCode>), typeof(AbstractEclaimViewModel));

        /// <summary>
        /// List of eClaim Services codes
        /// </summary>
        public ObservableCollection<ServiceCode> ServiceCodesService
        {
            get { return (ObservableCollection<ServiceCode>)GetValue(ServiceCodesServiceProperty); }
            set { SetValue(ServiceCodesServiceProperty, value); }
        }

        #endregion


        #region Tax

        /// <summary>
        /// Replaced in LoadCommonLists with a copy of CommonData.Taxes.
        /// </summary>
        public static readonly DependencyProperty TaxesProperty =
        DependencyProperty.Register("Taxes", typeof(ObservableCollection<Tax>), typeof(AbstractEclaimViewModel));

        /// <summary>
        /// This is list of possible Taxes that we can add to Charges's Bill Item Basis
        /// </summary>
        public ObservableCollection<Tax> Taxes
        {
            get { return (ObservableCollection<Tax>)GetValue(TaxesProperty); }
            set { SetValue(TaxesProperty, value); }
        }
        #endregion
        #region Errors

        /// <summary>
        /// Feeds the Submit enabled binding through NullAndEmptyToBooleanConverter, and
        /// DismissErrorCommand sets it to null.
        /// </summary>
        public static readonly DependencyProperty SubmittionErrorsProperty =
        DependencyProperty.Register("SubmittionErrors", typeof(string), typeof(AbstractEclaimViewModel));

        public string SubmittionErrors
        {
            get { return (string)GetValue(SubmittionErrorsProperty); }
            set { SetValue(SubmittionErrorsProperty, value); }
        }
        #endregion


        #region Pre-determination
        /// <summary>
        /// Nullable so that a missing predetermination link can be told apart from a numeric id.
        /// </summary>
        public static readonly DependencyProperty ReferenceToPredIdProperty =
        DependencyProperty.Register("ReferenceToPredId", typeof(double?),
            typeof(AbstractEclaimViewModel));


        /// <summary>
        /// This is the Reference To PredId
        /// </summary>
        public double? ReferenceToPredId
        {
            get { return (double?)GetValue(ReferenceToPredIdProperty); }
            set { SetValue(ReferenceToPredIdProperty, value); }
        }
        #endregion


        #region Sub Views, Client Info, Payee Info, Policy Info

        /// <summary>
        /// Meant to hold an entry from ServiceRenderedLocations; it is not set in this class.
        /// </summary>
        public static readonly DependencyProperty SelectedServiceRenderedLocationProperty =
        DependencyProperty.Register("SelectedServiceRenderedLocation", typeof(EClaimsConstant),
            typeof(AbstractEclaimViewModel));

        public EClaimsConstant SelectedServiceRenderedLocation
        {
            get { return (EClaimsConstant)GetValue(SelectedServiceRenderedLocationProperty); }
            set { SetValue(SelectedServiceRenderedLocationProperty, value); }
        }


        /// <summary>
        /// Sub-view models typed on this base, so one child type can serve every derived window.
        /// </summary>
        public static readonly DependencyProperty ClientInfoProperty =
        DependencyProperty.Register("ClientInfo", typeof(ClientInfoViewModel<AbstractEclaimViewModel>), typeof(AbstractEclaimViewModel));

        public ClientInfoViewModel<AbstractEclaimViewModel> ClientInfo
        {
            get { return (ClientInfoViewModel<AbstractEclaimViewModel>)GetValue(ClientInfoProperty); }
            set { SetValue(ClientInfoProperty, value); }
        }



        public static readonly DependencyProperty PayeeInfoProperty =
        DependencyProperty.Register("PayeeInfo", typeof(PayeeInfoViewModel<AbstractEclaimViewModel>), typeof(AbstractEclaimViewModel));

        public PayeeInfoViewModel<AbstractEclaimViewModel> PayeeInfo
        {
            get { return (PayeeInfoViewModel<AbstractEclaimViewModel>)GetValue(PayeeInfoProperty); }
            set { SetValue(PayeeInfoProperty, value); }
        }


        public static readonly DependencyProperty PolicyInfoProperty =
        DependencyProperty.Register("PolicyInfo", typeof(PolicyInfoViewModel<AbstractEclaimViewModel>), typeof(AbstractEclaimViewModel));

        public PolicyInfoViewModel<AbstractEclaimViewModel> PolicyInfo
        {
            get { return (PolicyInfoViewModel<AbstractEclaimViewModel>)GetValue(PolicyInfoProperty); }
            set { SetValue(PolicyInfoProperty, value); }
        }


        public static readonly DependencyProperty PolicyInfoReadOnlyProperty =
        DependencyProperty.Register("PolicyInfoReadOnly", typeof(PolicyInfoReadOnlyViewModel<AbstractEclaimViewModel>), typeof(AbstractEclaimViewModel));

        public PolicyInfoReadOnlyViewModel<AbstractEclaimViewModel> PolicyInfoReadOnly
        {
            get { return (PolicyInfoReadOnlyViewModel<AbstractEclaimViewModel>)GetValue(PolicyInfoReadOnlyProperty); }
            set { SetValue(PolicyInfoReadOnlyProperty, value); }
        }

        /// <summary>
        /// Protected list for subclasses; this class does not read it.
        /// </summary>
        protected List<string> AccidentsCaseTypes = new List<string> { "MVA", "WSIB", "Slip & Fall" };

        protected List<string> InsuranceTypes = new List<string> { "EHC", "EHC/MVA" };

        /// <summary>
        /// Read by LoadCommonLists through the field initializer, which has already run before the
        /// constructor body calls it.
        /// </summary>
        protected List<string> RelationshipToPolicyHolderException = new List<string> { "SELF", "OVERAGE" };


        /// <summary>
        /// Text property for charge validation messages; it is not part of the Submit binding.
        /// </summary>
        public static readonly DependencyProperty ChargesValidationErrorProperty =
            DependencyProperty.Register("ChargesValidationError", typeof(string), typeof(AbstractEclaimViewModel));


        public string ChargesValidationError
        {
            get { return (string)GetValue(ChargesValidationErrorProperty); }
            set { SetValue(ChargesValidationErrorProperty, value); }
        }

        #endregion
    }
}
