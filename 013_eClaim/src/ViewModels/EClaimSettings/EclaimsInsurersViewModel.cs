/*
 * Manages the insurance companies set up for eClaims, where an insurer is an existing Third_Party
 * row with its eClaim fields filled in. OnRefresh loads the rows with a non-empty eClaimsInsurerID
 * into Insurers on a worker task and hands them to the UI thread through the Dispatcher. OnAdd and
 * OnEdit fill UoInsurerList with the third parties that may take the settings and record which row
 * held them before. OnSave writes the settings to the picked row or to a new one, and clears the
 * old row when the pick changed; OnRemove only clears the fields.
 */
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements;
using CustomElements.Commands;
using GeneralLogInfrastructure;
using eClaim.Models;
using eClaim.ViewModels;
using eClaim.ViewModels.EClaimSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimSettings
{
    public class EclaimsInsurersViewModel : TableOfContentsViewModel
    {
        /// <summary>
        /// Id of the Third_Party row that held the eClaim settings when editing began; null in add
        /// mode. OnSave compares it with the picked row to decide whether the old row must be
        /// cleared.
        /// </summary>
        private double? _previouslySelectedThirdPartyId;
        /// <summary>
        /// Third_Party.Type values that may be offered as insurers in the add and edit pickers.
        /// </summary>
        private readonly IEnumerable<string> _insurerTypeList = new List<string>() { "EHC", "EHC/MVA" };
        /// <summary>
        /// Sets the template names the base class uses for view, add and edit modes, loads the
        /// first list, then starts listening for changes under a key built from the claim name and
        /// the Third_Party table.
        /// </summary>
        public EclaimsInsurersViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            ConfirmationItemName = "insurance company";
            TemplatesResourceDictionary = "EClaimSettings/EclaimsInsurersView.xaml";
            ViewTemplate = "EclaimsInsurersViewTemplate";
            AddTemplate = "EclaimsAddInsurerViewTemplate";
            EditTemplate = "EclaimsEditInsurerViewTemplate";
            AddCommand.Name += " Registered Insurer";

            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            Refresh(SearchObject);

            InvolveModificationListener();
            StartModificationListener(EClaimCommandsModel.NewClaimName + "-Third_Party");
        }

        /// <summary>
        /// Resets every eClaim field on a Third_Party to null or false. Because OnRefresh lists
        /// only rows with a non-empty eClaimsInsurerID, a cleared row drops out of Insurers while
        /// the row and its other data stay in the table. A null item throws.
        /// </summary>
        private static void ClearEclaimsFields(Third_Party item)
        {
            item.eClaimAutoPaymentDistribution = false;
            item.eClaimsDisplayCompanyName = null;
            item.eClaimsInsurerID = null;
            item.eClaimsIsAvailable = false;
            item.eClaimsOidRoot = null;
            item.eClaimsBranchEventIdentifier = null;
            item.eClaimsBranchReceiverApplicationIdentifier = null;
            item.eClaimsBranchSendingApplicationIdentifier = null;
            item.eClaimsBranchPolicyId = null;
            item.eClaimsBranchPolicyHolderIdentifier = null;
            item.eClaimsBranchCarrierId = null;
            item.eClaimsBranchRoutingName = null;
            item.eClaimsBranchAdjudicatedResultsIdentifier = null;
            item.eClaimsBranchRequiredActionIdentifier = null;
            item.eClaimsBranchAdjudicatorId = null;
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            // Remembers the current selection's id so it can be reselected after the reload; 0
            // when nothing is selected.
            var thirdPartyId = SelectedInsurer?.ThirdPartyID ?? 0;

            var task = new Task(() =>
            {
                var third_PartyList = DbContext.Third_Party
                    .Where(d => !string.IsNullOrEmpty(d.eClaimsInsurerID))
                    .OrderBy(insurance => insurance.eClaimsDisplayCompanyName)
                    .ToList();
                // The query runs on a worker thread, but Insurers and SelectedInsurer are
                // dependency properties that must be set on the UI thread, so the result is posted
                // there. BeginInvoke does not wait, so these assignments may happen after
                // OnRefresh has returned.
                Dispatcher.BeginInvoke(new Action<IEnumerable<Third_Party>>((third_PartyList) =>
                {
                    Insurers = new System.Collections.ObjectModel.ObservableCollection<Third_Party>(third_PartyList);
                    // Reselects by id because the new list holds new objects; if the earlier row
                    // is gone, the selection becomes null.
                    SelectedInsurer = Insurers.FirstOrDefault(item => item.ThirdPartyID == thirdPartyId);
                }), third_PartyList);
            });

            task.Start();
            // WhenAny completes when the task ends and does not rethrow, so a failed query is read
            // from task.Exception and returned instead of thrown.
            await Task.WhenAny(task);
            return task.Exception?.InnerException;
        }

        protected override void OnAdd(object commandParameter)
        {
            var task = new Task(() =>
            {
                // Candidates for a new insurer: third parties of an allowed type that carry no
                // eClaim settings yet.
                var insurers = DbContext.Third_Party
                    .Where(item => _insurerTypeList.Contains(item.Type) && string.IsNullOrEmpty(item.eClaimsInsurerID))
                    .OrderBy(insh => insh.CompanyName)
                    .ToList();

                Dispatcher.BeginInvoke(new Action<IEnumerable<Third_Party>>((list) =>
                {
                    UoInsurerList = list;
                }), insurers);
            });

            // The list load is not awaited; the form is set up below right away and UoInsurerList
            // arrives when the query finishes.
            task.Start();

            // Add mode has no earlier owner to clear, and a null SelectedUoInsurer makes OnSave
            // create a new Third_Party unless the user picks one from the list.
            _previouslySelectedThirdPartyId = null;
            SelectedUoInsurer = null;
            // Draft insurer bound to the add form, with eClaims available and auto payment
            // distribution on by default; it is not attached to DbContext until OnSave.
            SelectedInsurer = new Third_Party()
            {
                Status = 1, 
                eClaimsIsAvailable = true, 
                Type = "EHC",
                eClaimAutoPaymentDistribution = true,

            };
        }

        protected override void OnEdit(object commandParameter)
        {
            DiscardCommand.Name = "Discard changes";
            // Copied into a local so the worker-thread query uses a fixed value instead of reading
            // the dependency property off the UI thread.
            var selectedId = SelectedInsurer.ThirdPartyID;
            var task = new Task(() =>
            {
                // The edited row already has an eClaimsInsurerID, so it is let in by id besides
                // the unset candidates; without that it could not appear as the current pick.
                var insurers = DbContext.Third_Party
                    .Where(item => _insurerTypeList.Contains(item.Type) && (string.IsNullOrEmpty(item.eClaimsInsurerID) || item.ThirdPartyID == selectedId))
                    .OrderBy(insh => insh.CompanyName)
                    .ToList();

                Dispatcher.BeginInvoke(new Action<IEnumerable<Third_Party>>((list) =>
                {
                    UoInsurerList = list;
                    // Points the picker at the edited row itself, so saving without changing the
                    // pick updates that same row.
                    SelectedUoInsurer = SelectedInsurer;
                }), insurers);
            });

            task.Start();
            // Records the current owner of the settings; if the user picks another third party,
            // OnSave clears this row. Example: editing row 15 and picking row 22 copies the form
            // to 22 and clears 15.
            _previouslySelectedThirdPartyId = SelectedInsurer.ThirdPartyID;
        }

        protected override void OnRemove(object commandParameter)
        {
            // The row is looked up by SelectedInsurer, the insurer selected in the list.
            var insurer = DbContext.Third_Party.Find(SelectedInsurer.ThirdPartyID);
            // Removing keeps the Third_Party row and only wipes its eClaim settings, so it leaves
            // Insurers on the next refresh. If Find returns null, ClearEclaimsFields throws.
            ClearEclaimsFields(insurer);
            DbContext.SaveChanges(ModificationListener);
            LogManager.AddItemToLog(
                nameof(Third_Party),
                $"{insurer.ThirdPartyID}",
                GeneralLogCategory,
                EClaimCommandsModel.NewClaimName,
                $"'{insurer.eClaimsDisplayCompanyName}' is {LogAction}.");
        }

        protected override void OnSave(object commandParameter, ViewModelState currentState)
        {
            var thirdPartyId = "";
            var companyName = "";
            // No pick in the list means the form describes a brand new third party.
            if (SelectedUoInsurer == null)
            {
                // The new row's general company name is taken from the eClaims display name.
                SelectedInsurer.CompanyName = SelectedInsurer.eClaimsDisplayCompanyName;
                // New ids are the current largest ThirdPartyID plus 2; with a largest id of 40 the
                // new row gets 42.
                var generatedId = DbContext.Third_Party.Max(item => item.ThirdPartyID) + 2;
                SelectedInsurer.ThirdPartyID = generatedId;
                DbContext.Third_Party.Add(SelectedInsurer);
                // Set only in edit mode when the user cleared the pick: the settings move to the
                // new row and the old owner is cleared.
                if (_previouslySelectedThirdPartyId != null)
                    ClearEclaimsFields(DbContext.Third_Party.Find(_previouslySelectedThirdPartyId.Value));

                thirdPartyId = $"{SelectedInsurer.ThirdPartyID}";
                companyName = SelectedInsurer.eClaimsDisplayCompanyName;
            }
            else
            {
                // Find checks tracked entities and then the database; a null result means the
                // picked row is not stored, so the form object is added as it stands.
                var existingInsurer = DbContext.Third_Party.Find(SelectedUoInsurer.ThirdPartyID);
                if (existingInsurer == null)
                {
                    SelectedInsurer.CompanyName = SelectedInsurer.eClaimsDisplayCompanyName;
                    DbContext.Third_Party.Add(SelectedInsurer);
                    thirdPartyId = $"{SelectedInsurer.ThirdPartyID}";
                    companyName = SelectedInsurer.eClaimsDisplayCompanyName;
                }
                else
                {
                    // Copies each eClaim field from the form onto the tracked row; fields not
                    // listed, such as CompanyName and Type, keep their stored values. In add mode
                    // with a pick, the draft from OnAdd only carries these values and is never
                    // saved itself.
                    existingInsurer.eClaimAutoPaymentDistribution = SelectedInsurer.eClaimAutoPaymentDistribution;
                    existingInsurer.eClaimsDisplayCompanyName = SelectedInsurer.eClaimsDisplayCompanyName;
                    existingInsurer.eClaimsInsurerID = SelectedInsurer.eClaimsInsurerID;
                    existingInsurer.eClaimsIsAvailable = SelectedInsurer.eClaimsIsAvailable;
                    existingInsurer.eClaimsOidRoot = SelectedInsurer.eClaimsOidRoot;
                    existingInsurer.eClaimsBranchEventIdentifier = SelectedInsurer.eClaimsBranchEventIdentifier;
                    existingInsurer.eClaimsBranchReceiverApplicationIdentifier = SelectedInsurer.eClaimsBranchReceiverApplicationIdentifier;
                    existingInsurer.eClaimsBranchSendingApplicationIdentifier = SelectedInsurer.eClaimsBranchSendingApplicationIdentifier;
                    existingInsurer.eClaimsBranchPolicyId = SelectedInsurer.eClaimsBranchPolicyId;
                    existingInsurer.eClaimsBranchPolicyHolderIdentifier = SelectedInsurer.eClaimsBranchPolicyHolderIdentifier;
                    existingInsurer.eClaimsBranchCarrierId = SelectedInsurer.eClaimsBranchCarrierId;
                    existingInsurer.eClaimsBranchRoutingName = SelectedInsurer.eClaimsBranchRoutingName;
                    existingInsurer.eClaimsBranchAdjudicatedResultsIdentifier = SelectedInsurer.eClaimsBranchAdjudicatedResultsIdentifier;
                    existingInsurer.eClaimsBranchRequiredActionIdentifier = SelectedInsurer.eClaimsBranchRequiredActionIdentifier;
                    existingInsurer.eClaimsBranchAdjudicatorId = SelectedInsurer.eClaimsBranchAdjudicatorId;

                    thirdPartyId = $"{existingInsurer.ThirdPartyID}";
                    companyName = existingInsurer.eClaimsDisplayCompanyName;

                    var description = $"\"" + companyName + "\" payment distribution set to";
                    // A payment distribution history row is written only under the SIGN_IN_OUT log
                    // category; it records the saved ON or OFF state on each save, whether or not
                    // the flag changed.
                    if (GeneralLogCategory == GeneralLogManager.LogCategories.SIGN_IN_OUT)
                    {
                        // Log to db
                        var paymentDistributionLog = new PaymentDistributionLog()
                        {
                            ChangeDate = DateTime.Now,
                            Description = existingInsurer.eClaimAutoPaymentDistribution? description + " ON" : description + " OFF",
                            IsAutoPaymentDistribution = existingInsurer.eClaimAutoPaymentDistribution,
                            ModuleName = "eClaims",
                            UserName = Resources.CommonData.User.UserName,
                            IsInsurerPaymentDistribution = true
                        };
                        DbContext.PaymentDistributionLogs.Add(paymentDistributionLog);
                    }
                }

                // When the pick differs from the row that held the settings at edit start, that
                // old row is cleared so only the picked row keeps them. In add mode the id is null
                // and nothing is cleared.
                if (_previouslySelectedThirdPartyId != null && SelectedUoInsurer.ThirdPartyID != _previouslySelectedThirdPartyId.Value)
                    ClearEclaimsFields(DbContext.Third_Party.Find(_previouslySelectedThirdPartyId.Value));
            }

            // The new or updated row, any cleared old row and the payment distribution log are all
            // written by this call.
            DbContext.SaveChanges(ModificationListener);
            LogManager.AddItemToLog(nameof(Third_Party), thirdPartyId, GeneralLogCategory,
                EClaimCommandsModel.NewClaimName, $"'{companyName}' is {LogAction}.");
        }

        /// <summary>
        /// Insurers shown in the main list; replaced with a new collection on each refresh rather
        /// than updated in place.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Third_Party> Insurers
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<Third_Party>)GetValue(InsurersProperty); }
            set { SetValue(InsurersProperty, value); }
        }

        public static readonly DependencyProperty InsurersProperty =
            DependencyProperty.Register("Insurers", typeof(System.Collections.ObjectModel.ObservableCollection<Third_Party>), typeof(EclaimsInsurersViewModel));

        public Third_Party SelectedInsurer
        {
            get { return (Third_Party)GetValue(SelectedInsurerProperty); }
            set { SetValue(SelectedInsurerProperty, value); }
        }

        public static readonly DependencyProperty SelectedInsurerProperty =
            DependencyProperty.Register("SelectedInsurer", typeof(Third_Party), typeof(EclaimsInsurersViewModel));

        /// <summary>
        /// Third parties offered in the add and edit picker, filled by OnAdd or OnEdit.
        /// </summary>
        public IEnumerable<Third_Party> UoInsurerList
        {
            get { return (IEnumerable<Third_Party>)GetValue(UoInsurerListProperty); }
            set { SetValue(UoInsurerListProperty, value); }
        }

        public static readonly DependencyProperty UoInsurerListProperty =
            DependencyProperty.Register("UoInsurerList", typeof(IEnumerable<Third_Party>), typeof(EclaimsInsurersViewModel));


        /// <summary>
        /// The third party chosen to carry the settings; null makes OnSave create a new row.
        /// </summary>
        public Third_Party SelectedUoInsurer
        {
            get { return (Third_Party)GetValue(SelectedUoInsurerProperty); }
            set { SetValue(SelectedUoInsurerProperty, value); }
        }

        public static readonly DependencyProperty SelectedUoInsurerProperty =
            DependencyProperty.Register("SelectedUoInsurer", typeof(Third_Party), typeof(EclaimsInsurersViewModel));
    }
}
