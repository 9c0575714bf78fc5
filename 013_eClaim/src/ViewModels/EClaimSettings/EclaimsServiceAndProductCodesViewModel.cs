/*
 * Drives the eClaims service-code settings screen: it lists service codes page by page with search
 * and sorting, and adds, edits and removes them together with the provider (staff) types linked to
 * each code. OnRefresh loads a page on a background task and hands the results to the UI thread
 * through the Dispatcher. OnAdd and OnEdit prepare SelectedServiceCode and rebuild the choosable
 * provider types. The role commands change that code's relations in memory only. OnSave then finds
 * or creates the matching eClaims group, assigns new IDs, removes relations marked as removed and
 * commits everything in one SaveChanges call.
 */
using System.Windows;
using System.Windows.Data;
using Client.Base.Converters;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Veldenia.Models;
using eClaim.Models;
using eClaim.Resources;
using UniversalCommunications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Windows.Threading;
using CustomElements.Commands;
using CustomElements.Validation.Management;

namespace eClaim.ViewModels.EClaimSettings
{
    /// <summary>
    /// View model for eClaims service and product codes
    /// </summary>
    public class EclaimsServiceAndProductCodesViewModel : TableOfContentsNavigatedViewModel
    {
        #region Constants
        /// <summary>
        /// Group type that OnRefresh filters on and that OnSave writes on any group it creates.
        /// </summary>
        public const string EClaimType = "eClaims";
        public const string EClaimsServiceCode = "eClaimsServiceCode";
        public const string EClaimsServiceCodeCci = "CCI";
        /// <summary>
        /// OnSave compares the selected system code with this value to choose ApplyTo:
        /// ProcedureCode when they match, AllServices otherwise.
        /// </summary>
        public const string EClaimsProductCode = "eClaimsProductCode";
        public const string EClaimsProductCodeHcpcs = "HCPCS";
        #endregion

        #region Commands

        /// <summary>
        /// Enabled through the ProviderTypes binding set in the constructor; executing it clears
        /// the provider choice and enters role edit mode.
        /// </summary>
        public NamedModelCommand AddRoleCommand { get; set; } = new NamedModelCommand() { Name = "Add Role" };

        /// <summary>
        /// Appends a relation for SelectedProviderType to the selected code, but only after
        /// optional validation passes.
        /// </summary>
        public NamedModelCommand SaveRoleCommand { get; set; } = new NamedModelCommand() { Name = "Save" };

        /// <summary>
        /// Has no Name; its command argument is the relation row to remove.
        /// </summary>
        public NamedModelCommand DeleteRoleCommand { get; set; } = new NamedModelCommand();

        /// <summary>
        /// Only leaves role edit mode and adds nothing.
        /// </summary>
        public NamedModelCommand CancelRoleCommand { get; set; } = new NamedModelCommand() { Name = "Cancel" };

        #endregion

        #region Dependency properties

        /// <summary>
        /// Gets or sets service code list
        /// </summary>
        public ObservableCollection<ServiceCode> ServiceCodes
        {
            // Each refresh replaces this collection with a new one instead of changing it in
            // place.
            get { return (ObservableCollection<ServiceCode>)GetValue(ServiceCodesProperty); }
            set { SetValue(ServiceCodesProperty, value); }
        }

        /// <summary>
        /// The service code list property
        /// </summary>
        public static readonly DependencyProperty ServiceCodesProperty =
            DependencyProperty.Register("ServiceCodes", typeof(ObservableCollection<ServiceCode>), typeof(EclaimsServiceAndProductCodesViewModel));

        /// <summary>
        /// Gets or sets selected service code
        /// </summary>
        public ServiceCode SelectedServiceCode
        {
            // OnRefresh re-selects the item with the same ServiceCodeID after a reload, so the
            // selection survives paging and saves when the code is still on the page.
            get { return (ServiceCode)GetValue(SelectedServiceCodeProperty); }
            set { SetValue(SelectedServiceCodeProperty, value); }
        }

        /// <summary>
        /// The service code property
        /// </summary>
        public static readonly DependencyProperty SelectedServiceCodeProperty =
            DependencyProperty.Register("SelectedServiceCode", typeof(ServiceCode), typeof(EclaimsServiceAndProductCodesViewModel));

        /// <summary>
        /// Gets or sets system code list
        /// </summary>
        public IEnumerable<EClaimsSystemCode> SystemCodeList
        {
            // Reloaded on every refresh, ordered by Code.
            get { return (IEnumerable<EClaimsSystemCode>)GetValue(SystemCodeListProperty); }
            set { SetValue(SystemCodeListProperty, value); }
        }

        /// <summary>
        /// The system code list property
        /// </summary>
        public static readonly DependencyProperty SystemCodeListProperty =
            DependencyProperty.Register("SystemCodeList", typeof(IEnumerable<EClaimsSystemCode>), typeof(EclaimsServiceAndProductCodesViewModel));

        /// <summary>
        /// Gets or sets selected system code
        /// </summary>
        public EClaimsSystemCode SelectedSystemCode
        {
            // OnSave reads its Code, so it must be set before saving; OnEdit fills it from the
            // code's group when one exists.
            get { return (EClaimsSystemCode)GetValue(SelectedSystemCodesProperty); }
            set { SetValue(SelectedSystemCodesProperty, value); }
        }

        /// <summary>
        /// The selected system code property
        /// </summary>
        public static readonly DependencyProperty SelectedSystemCodesProperty =
            DependencyProperty.Register("SelectedSystemCode", typeof(EClaimsSystemCode), typeof(EclaimsServiceAndProductCodesViewModel));

        /// <summary>
        /// Gets or sets a value indicating whether role is in edit mode
        /// </summary>
        public bool IsRoleInEditMode
        {
            // While true, the constructor's binding keeps SaveCommand disabled so a half-entered
            // role row can't be saved.
            get { return (bool)GetValue(IsRoleInEditModeProperty); }
            set { SetValue(IsRoleInEditModeProperty, value); }
        }

        /// <summary>
        /// The role edit mode property
        /// </summary>
        public static readonly DependencyProperty IsRoleInEditModeProperty =
            DependencyProperty.Register("IsRoleInEditMode", typeof(bool), typeof(EclaimsServiceAndProductCodesViewModel), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets provider type list
        /// </summary>
        public ObservableCollection<StaffType> ProviderTypes
        {
            // Rebuilt by RefreshProviderTypes and holds only types not yet linked to
            // SelectedServiceCode.
            get { return (ObservableCollection<StaffType>)GetValue(ProviderTypesProperty); }
            set { SetValue(ProviderTypesProperty, value); }
        }

        /// <summary>
        /// The provider type list property
        /// </summary>
        public static readonly DependencyProperty ProviderTypesProperty =
            DependencyProperty.Register("ProviderTypes", typeof(ObservableCollection<StaffType>), typeof(EclaimsServiceAndProductCodesViewModel));

        /// <summary>
        /// Gets or sets selected provider type
        /// </summary>
        public StaffType SelectedProviderType
        {
            // Cleared whenever the provider list is rebuilt or a new role row starts, so it never
            // points at a stale list entry.
            get { return (StaffType)GetValue(SelectedProviderTypeProperty); }
            set { SetValue(SelectedProviderTypeProperty, value); }
        }

        /// <summary>
        /// The selected provider type property
        /// </summary>
        public static readonly DependencyProperty SelectedProviderTypeProperty =
            DependencyProperty.Register("SelectedProviderType", typeof(StaffType), typeof(EclaimsServiceAndProductCodesViewModel));

        #endregion


        /// <summary>
        /// The template names must be set before ModelTemplate is resolved below, and the command
        /// bindings before the first Refresh.
        /// </summary>
        public EclaimsServiceAndProductCodesViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            ConfirmationItemName = "eClaims Service Code";
            TemplatesResourceDictionary = "EClaimSettings/EclaimsServiceAndProductCodesView.xaml";
            ViewTemplate = "EclaimsServiceAndProductCodesViewTemplate";
            AddTemplate = "EclaimsAddServiceAndProductCodesViewTemplate";
            EditTemplate = "EclaimsEditServiceAndProductCodesViewTemplate";

            // Appends to the name the base class already gave AddCommand.
            AddCommand.Name += " Code";

            // Add event handlers
            SaveRoleCommand.Executed += SaveRoleCommand_Executed;
            DeleteRoleCommand.Executed += DeleteRoleCommand_Executed;
            AddRoleCommand.Executed += AddRoleCommand_Executed;
            CancelRoleCommand.Executed += CancelRoleCommand_Executed;

            // Set up binding
            var multiBinding = new MultiBinding { Converter = new AllBooleanConverter() };
            // The two inputs feed AllBooleanConverter, with edit mode inverted, so SaveCommand
            // follows NoErrors and "not editing a role" together.
            multiBinding.Bindings.Add(new Binding("NoErrors") { Source = this });
            multiBinding.Bindings.Add(new Binding("IsRoleInEditMode") { Source = this, Converter = new InvertBooleanConverter() });

            BindingOperations.SetBinding(SaveCommand, ModelCommand.IsEnabledProperty, multiBinding);
            // AddRoleCommand's enabled state follows the ProviderTypes collection through
            // ICollectionToBooleanConverter.
            BindingOperations.SetBinding(AddRoleCommand, ModelCommand.IsEnabledProperty, new Binding("ProviderTypes") { Source = this, Converter = new ICollectionToBooleanConverter() });

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            Refresh(SearchObject);
            InvolveModificationListener();
            // The listener name combines the claim name with "-ServiceCode"; the same
            // ModificationListener is passed to every SaveChanges call below.
            StartModificationListener(EClaimCommandsModel.NewClaimName + "-ServiceCode");
        }

        /// <summary>
        /// Refreshes provider type list
        /// </summary>
        private void RefreshProviderTypes()
        {
            // Cleared first so the old choice can't outlive the list it came from.
            SelectedProviderType = null;

            // Dependency properties can only be read on the owning thread, so the code and its
            // linked type IDs are captured here, before the background task. SelectedServiceCode
            // must be non-null.
            var serviceCode = SelectedServiceCode;

            var selectedStaffTypeIds = serviceCode.EClaimsServeCodeToProviderTypeRelations
                .Select(s => s.StaffType.StaffTypeID).ToList();
            
            var task = new Task(() =>
            {
                // Keeps types that are eClaims-available, have a non-empty EHCCode and aren't
                // already linked, ordered by EHCCode.
                var providerTypes = DbContext.StaffTypes
                    .Where(sType => sType.eClaimsIsAvailable
                                    && !string.IsNullOrEmpty(sType.EHCCode)
                                    && !selectedStaffTypeIds.Contains(sType.StaffTypeID))
                    .OrderBy(type => type.EHCCode)
                    .ToList();

                // The result is assigned on the UI thread; the task is started but never awaited.
                Dispatcher.BeginInvoke((Action<IEnumerable<StaffType>>) (providerTypeList =>
                {
                    ProviderTypes = new ObservableCollection<StaffType>(providerTypes);
                }), providerTypes);
            });
            task.Start();
        }

        /// <summary>
        /// Refreshes the service code list on a separate thread
        /// </summary>
        /// <param name="search">The search text</param>
        /// <returns>The exception, if any, during refresh</returns>
        protected override async Task<Exception> OnRefresh(object search)
        {
            // Failures inside the task are caught and returned to the caller instead of being
            // thrown.
            Exception exception = null;

            // From is 1-based and Skip needs a count, so From 21 skips 20 rows.
            var from = From - 1;
            var totalCount = 0;
            // A null or non-string search becomes empty, which turns the text filter off.
            var searchText = (search as string ?? string.Empty).TrimStart().TrimEnd();
            IsRoleInEditMode = false;
            // Falls back to 0 when nothing is selected, so no code is re-selected unless one has
            // ID 0.
            var serviceCodeId = SelectedServiceCode?.ServiceCodeID ?? 0d;

            // Read on the UI thread for the same reason as the selection.
            var pageSize = PageListSize;
            var task = new Task(() =>
            {
                // The query is deferred; it only filters by eClaims group type and, if there is
                // text, by substring of ServiceCode1.
                var serviceCodeSet = DbContext.ServiceCodes.Where(serviceCode =>
                        serviceCode.ServiceCodesGroup.Type == EClaimType &&
                        (string.IsNullOrEmpty(searchText) ||
                         serviceCode.ServiceCode1.Contains(searchText)));
                try
                {
                    // The context is checked before and after each database round trip, so a
                    // closing view stops early. In that case it returns no exception and leaves
                    // the UI unchanged.
                    if (DbContext.Disposing) return;
                    totalCount = serviceCodeSet.Count();
                    if (DbContext.Disposing) return;

                    // Without a user sort, ordering by ID keeps Skip/Take pages stable.
                    var serviceCodePage = IsSorted
                        ? serviceCodeSet.OrderBy(SortBy<ServiceCode>()).Skip(from).Take(pageSize).ToList()
                        : serviceCodeSet.OrderBy(c => c.ServiceCodeID).Skip(from).Take(pageSize).ToList();
                    if (DbContext.Disposing) return;

                    var systemCodes = DbContext.EClaimsSystemCodes.OrderBy(c => c.Code).ToList();

                    Dispatcher.BeginInvoke((Action<IEnumerable<ServiceCode>, IEnumerable<EClaimsSystemCode>>)((serviceCodeList, systemCodeList) =>
                    {
                        ServiceCodes = new ObservableCollection<ServiceCode>(serviceCodeList);
                        TotalCount = totalCount;
                        // For example, from 20, page size 20 and 20 rows out of 45 gives To 40.
                        // The last page, from 40 with 5 rows, fails the test and gives To 45.
                        To = @from + ServiceCodes.Count() < totalCount ? @from + pageSize : totalCount;
                        SystemCodeList = systemCodes;
                        SelectedServiceCode = ServiceCodes.FirstOrDefault(item => item.ServiceCodeID == serviceCodeId);
                        SetSortedColumns();

                    }), serviceCodePage, systemCodes);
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

        /// <summary>
        /// Override add functionality
        /// </summary>
        /// <param name="commandParameter">The command parameter</param>
        protected override void OnAdd(object commandParameter)
        {
            // Labels the discard command for a brand-new item.
            DiscardCommand.Name = "Discard";

            // The new code starts Active and is only attached to the context in OnSave.
            SelectedServiceCode = new ServiceCode { Status = (short)StatusType.Active };
            RefreshProviderTypes();
        }

        /// <summary>
        /// Override edit functionality
        /// </summary>
        /// <param name="commandParameter">The command parameter</param>
        protected override void OnEdit(object commandParameter)
        {
            DiscardCommand.Name = "Discard changes";
            // Rebuilds provider types to exclude the ones already linked to the code being edited.
            RefreshProviderTypes();

            // With no group, SelectedSystemCode keeps whatever value it already had.
            if (SelectedServiceCode.ServiceCodesGroup != null)
            {
                SelectedSystemCode = SelectedServiceCode.ServiceCodesGroup.EClaimsSystemCode;
            }
        }

        /// <summary>
        /// Override remove functionality
        /// </summary>
        /// <param name="commandParameter">The command parameter</param>
        protected override void OnRemove(object commandParameter)
        {
            // The relations are copied to a list first so they are not enumerated while being
            // removed.
            var serviceCodeTypeRelations = SelectedServiceCode.EClaimsServeCodeToProviderTypeRelations.ToList();
            // Relations and the code are deleted in the same SaveChanges call.
            DbContext.EClaimsServeCodeToProviderTypeRelations.RemoveRange(serviceCodeTypeRelations);

            DbContext.ServiceCodes.Remove(SelectedServiceCode);
            DbContext.SaveChanges(ModificationListener);

            // Steps back a page when the current one is now empty. TotalCount still holds the
            // count before deletion: with PageListSize 20, From 41 and TotalCount 41, From becomes
            // 21.
            if (From > TotalCount - 1 && From > PageListSize)
            {
                From -= PageListSize;
            }

            // The removed entity's values are still readable in memory for the log entry.
            LogManager.AddItemToLog(nameof(ServiceCode), $"{SelectedServiceCode.ServiceCodeID}", GeneralLogCategory, EClaimCommandsModel.NewClaimName, $"'{SelectedServiceCode.eClaimsServiceCodeDisplayName}' is {LogAction}.");
        }

        /// <summary>
        /// Override save functionality
        /// </summary>
        /// <param name="commandParameter">The command parameter</param>
        protected override void OnSave(object commandParameter, ViewModelState currentState)
        {
            string applyToSelectedEvaluationAndMgtCode = EClaimsProductCode;

            if (!DbContext.ServiceCodesGroups.Any(group => group.GroupDescription == SelectedSystemCode.Code && group.Type == EClaimType))
            {
                // New group IDs are the current maximum plus 2, so a maximum of 14 gives 16. This
                // needs at least one existing group.
                var newGroupId = DbContext.ServiceCodesGroups.Max(group => group.GroupID) + 2;
                DbContext.ServiceCodesGroups.Add(new ServiceCodesGroup
                {
                    GroupID = newGroupId,
                    ApplyTo = SelectedSystemCode.Code == applyToSelectedEvaluationAndMgtCode ? (short)ApplyToType.ProcedureCode : (short)ApplyToType.AllServices,
                    GroupDescription = SelectedSystemCode.Code,
                    Type = EClaimType,
                    eClaimsSystemCodeId = SelectedSystemCode.Code,
                    EClaimsSystemCode = SelectedSystemCode
                });
                SelectedServiceCode.GroupID = newGroupId;
            }
            else
            {
                // An existing group is looked up here by eClaimsSystemCodeId, while the existence
                // test above matched on GroupDescription and Type.
                var groupSelected = DbContext.ServiceCodesGroups.FirstOrDefault(group =>
                    group.eClaimsSystemCodeId == SelectedSystemCode.Code);
                var groupId = groupSelected.GroupID;

                // The group is reassigned only when the code has none or its group belongs to a
                // different system code.
                if (SelectedServiceCode.ServiceCodesGroup == null ||
                    !SelectedServiceCode.ServiceCodesGroup.EClaimsSystemCode.Equals(SelectedSystemCode))
                {
                    SelectedServiceCode.GroupID = groupId;
                }
            }

            if (currentState == ViewModelState.adding)
            {
                // New service-code IDs follow the same maximum-plus-2 rule.
                var newServiceCodeId = DbContext.ServiceCodes.Max(group => group.ServiceCodeID) + 2;
                SelectedServiceCode.ServiceCodeID = newServiceCodeId;
                DbContext.ServiceCodes.Add(SelectedServiceCode);
            }

            // Runs for both adding and editing, so relation rows deleted with DeleteRoleCommand
            // are removed from the database in this save.
            DbContext.EClaimsServeCodeToProviderTypeRelations.RemoveRange(SelectedServiceCode.RemovedEClaimsServeCodeToProviderTypeRelations);

            DbContext.SaveChanges(ModificationListener);
            
            LogManager.AddItemToLog(nameof(ServiceCode), $"{SelectedServiceCode.ServiceCodeID}", GeneralLogCategory, EClaimCommandsModel.NewClaimName, $"'{SelectedServiceCode.eClaimsServiceCodeDisplayName}' is {LogAction}.");
        }

        /// <summary>
        /// Override search functionality
        /// </summary>
        /// <param name="e">The event args</param>
        protected override void OnSearch(DependencyPropertyChangedEventArgs e)
        {
            // Restarts at the first page so a narrower search doesn't start beyond its result
            // count.
            From = 1;
            base.OnSearch(e);
        }

        /// <summary>
        /// Handles the Executed event of the CancelRoleCommand control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data</param>
        private void CancelRoleCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Leaves SelectedProviderType as it is and adds no relation.
            IsRoleInEditMode = false;
        }

        /// <summary>
        /// Handles the Executed event of the DeleteRoleCommand control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data</param>
        private void DeleteRoleCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // After the removal, the rebuilt provider list offers that type again.
            SelectedServiceCode.NotifyEClaimsServeCodeToProviderTypeRelations.Remove(e.Argument as EClaimsServeCodeToProviderTypeRelation);
            RefreshProviderTypes();
        }

        /// <summary>
        /// Handles the Executed event of the SaveRoleCommand control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data</param>
        private void SaveRoleCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // When the argument isn't a validation behavior, the row is added without validation.
            var validationBehavior = e.Argument as IValidationBehavior;
            if (validationBehavior != null)
            {
                validationBehavior.Validate();
                if (!validationBehavior.IsValid) return;
            }

            // The relation is marked IsNewEntity and is only committed by OnSave.
            SelectedServiceCode.NotifyEClaimsServeCodeToProviderTypeRelations.Add(new EClaimsServeCodeToProviderTypeRelation
            {
                NotifyStaffType = SelectedProviderType,
                ServiceCode = SelectedServiceCode,
                IsNewEntity = true
            });
            // Rebuilding the list removes the type just linked from the choices.
            RefreshProviderTypes();
            IsRoleInEditMode = false;
        }

        /// <summary>
        /// Handles the Executed event of the AddRoleCommand control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data</param>
        private void AddRoleCommand_Executed(object sender, DoWorkEventArgs e)
        {
            SelectedProviderType = null;
            // Entering role edit mode disables SaveCommand until the row is saved or cancelled.
            IsRoleInEditMode = true;
        }

    }
}
