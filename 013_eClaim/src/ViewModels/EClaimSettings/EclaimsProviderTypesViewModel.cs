/*
 * Manages which staff-type rows carry e-claims provider data, with all view state held in
 * dependency properties. OnRefresh loads the mapped rows (non-empty EHCCode) and the system-code
 * and licensing-body lookups on a worker task, then hands them to the UI thread through the
 * Dispatcher. OnAdd and OnEdit load the rows that can still take a mapping. OnSave either inserts
 * a new row or copies the e-claims fields onto an existing one, using _previouslySelectedUoTypeId
 * to unmap the row the mapping moved off. OnRemove and that save path unmap rows through
 * ClearEclaimsFields rather than deleting them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using eClaim.Models;
using eClaim.Resources;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimSettings
{
    public class EclaimsProviderTypesViewModel : TableOfContentsViewModel
    {
        public static readonly DependencyProperty ProviderTypesProperty = DependencyProperty.Register("ProviderTypes", typeof(ObservableCollection<StaffType>), typeof(EclaimsProviderTypesViewModel), null);
        public static readonly DependencyProperty SelectedProviderTypeProperty = DependencyProperty.Register("SelectedProviderType", typeof(StaffType), typeof(EclaimsProviderTypesViewModel), null);
        public static readonly DependencyProperty SystemCodeListProperty = DependencyProperty.Register("SystemCodeList", typeof(IEnumerable<EClaimsSystemCode>), typeof(EclaimsProviderTypesViewModel), null);
        public static readonly DependencyProperty LicensingBodyListProperty = DependencyProperty.Register("LicensingBodyList", typeof(IEnumerable<EClaimsLicensingBody>), typeof(EclaimsProviderTypesViewModel), null);
        public static readonly DependencyProperty UoProviderTypeListProperty = DependencyProperty.Register("UoProviderTypeList", typeof(IEnumerable<StaffType>), typeof(EclaimsProviderTypesViewModel), null);
        public static readonly DependencyProperty SelectedUoProviderTypeProperty = DependencyProperty.Register("SelectedUoProviderType", typeof(StaffType), typeof(EclaimsProviderTypesViewModel), null);

        /// <summary>
        /// Staff-type ID that held the mapping when Add or Edit began: null after OnAdd, the edited
        /// row's ID after OnEdit. OnSave compares it with the final selection to decide whether an
        /// old row must be cleared.
        /// </summary>
        private int? _previouslySelectedUoTypeId;

        public EclaimsProviderTypesViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
           : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            ConfirmationItemName = "provider type";
            TemplatesResourceDictionary = "EClaimSettings/EclaimsProviderTypesView.xaml";
            ViewTemplate = "EclaimsProviderTypesViewTemplate";
            AddTemplate = "EclaimsAddProviderTypesViewTemplate";
            EditTemplate = "EclaimsEditProviderTypesViewTemplate";
            AddCommand.Name += " Provider Type";
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            // Fills the lists as soon as the view model is built, before the modification listener
            // starts.
            Refresh(SearchObject);
            InvolveModificationListener();
            StartModificationListener(EClaimCommandsModel.NewClaimName + "-StaffType");
        }

        public ObservableCollection<StaffType> ProviderTypes
        {
            get { return (ObservableCollection<StaffType>)GetValue(ProviderTypesProperty); }
            set { SetValue(ProviderTypesProperty, value); }
        }

        public StaffType SelectedProviderType
        {
            get { return (StaffType)GetValue(SelectedProviderTypeProperty); }
            set { SetValue(SelectedProviderTypeProperty, value); }
        }

        public IEnumerable<EClaimsSystemCode> SystemCodeList
        {
            get { return (IEnumerable<EClaimsSystemCode>)GetValue(SystemCodeListProperty); }
            set { SetValue(SystemCodeListProperty, value); }
        }

        public IEnumerable<EClaimsLicensingBody> LicensingBodyList
        {
            get { return (IEnumerable<EClaimsLicensingBody>)GetValue(LicensingBodyListProperty); }
            set { SetValue(LicensingBodyListProperty, value); }
        }

        public IEnumerable<StaffType> UoProviderTypeList
        {
            get { return (IEnumerable<StaffType>)GetValue(UoProviderTypeListProperty); }
            set { SetValue(UoProviderTypeListProperty, value); }
        }

        public StaffType SelectedUoProviderType
        {
            get { return (StaffType)GetValue(SelectedUoProviderTypeProperty); }
            set { SetValue(SelectedUoProviderTypeProperty, value); }
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            // Read on the calling thread before the worker starts, because dependency properties
            // can only be read on their owning thread. A value of 0 means nothing was selected, so
            // reselection below finds no match and leaves the selection null.
            var providerTypeId = SelectedProviderType?.StaffTypeID ?? 0;

            var innerTask = new Task(
                () =>
                {
                    ResetDbContext();

                    var context = DbContext;

                    // Disposing is checked after each query so that a context torn down
                    // mid-refresh stops the load before anything is pushed to the UI.
                    if (context.Disposing)
                    {
                        return;
                    }

                    // Only rows with a non-empty EHCCode count as e-claims provider types.
                    // ClearEclaimsFields sets EHCCode to an empty string, so unmapped rows drop
                    // out here.
                    var loadedProviderTypes = context.StaffTypes.Where(sType => !string.IsNullOrEmpty(sType.EHCCode)).OrderBy(type => type.EHCCode).ToList();

                    if (context.Disposing)
                    {
                        return;
                    }

                    var loadedSystemCodes = context.EClaimsSystemCodes.OrderBy(sType => sType.Code).ToList();

                    if (context.Disposing)
                    {
                        return;
                    }

                    var loadedLicensingBodies = context.EClaimsLicensingBodies.OrderBy(stype => stype.Description).ToList();

                    if (context.Disposing)
                    {
                        return;
                    }

                    // The lists are created on the worker and assigned on the UI thread.
                    // BeginInvoke only queues this, so the assignment may run after the worker,
                    // and therefore this refresh, has finished.
                    Dispatcher.BeginInvoke(
                       new Action<IEnumerable<StaffType>, IEnumerable<EClaimsSystemCode>, IEnumerable<EClaimsLicensingBody>>(
                           (providerTypes, systemCodes, licensingBodies) =>
                           {
                               ProviderTypes = new ObservableCollection<StaffType>(providerTypes);
                               SystemCodeList = systemCodes;
                               LicensingBodyList = licensingBodies;
                               // Restores the selection by ID because the list holds new instances
                               // after each reload. If the previously selected row is no longer
                               // mapped, the selection becomes null.
                               SelectedProviderType = ProviderTypes.FirstOrDefault(item => item.StaffTypeID == providerTypeId);
                           }), loadedProviderTypes, loadedSystemCodes, loadedLicensingBodies);
                });

            innerTask.Start();
            // WhenAny completes when the task ends, without rethrowing. A failure inside the
            // worker is instead unwrapped from the task's AggregateException and returned, and
            // null means success.
            await Task.WhenAny(innerTask);
            return innerTask.Exception?.InnerException;
        }

        protected override void OnAdd(object commandParameter)
        {
            ((NamedModelCommand)DiscardCommand).Name = "Discard";
            // Clearing this makes OnSave take the insert-new-row path unless the user picks an
            // existing row.
            SelectedUoProviderType = null;
            var innerTask = new Task(
                () =>
                {
                    // Candidates are rows with an MVACode that are not mapped yet (empty EHCCode).
                    // Only available licensing bodies are offered.
                    var loadedUoProviderTypes = DbContext.StaffTypes
                                                   .Where(sType => !string.IsNullOrEmpty(sType.MVACode) && string.IsNullOrEmpty(sType.EHCCode))
                                                   .ToList();
                    var loadedLicensingBodies = DbContext.EClaimsLicensingBodies.Where(b => b.IsAvailable)
                                                   .OrderBy(b => b.Description)
                                                   .ToList();

                    Dispatcher.BeginInvoke(
                       new Action<IEnumerable<StaffType>, IEnumerable<EClaimsLicensingBody>>(
                           (uoProviderTypes, licensingBodies) =>
                           {
                               UoProviderTypeList = uoProviderTypes;
                               LicensingBodyList = licensingBodies;
                           }), loadedUoProviderTypes, loadedLicensingBodies);
                });

            innerTask.Start();
            _previouslySelectedUoTypeId = null;
            // The placeholder is assigned right away on the calling thread, while the candidate
            // lists arrive later through the Dispatcher.
            SelectedProviderType = new StaffType
            {
                Status = 1,
                eClaimsIsAvailable = true,
                StaffType1 = 1
            };
        }

        protected override void OnEdit(object commandParameter)
        {
            ((NamedModelCommand)DiscardCommand).Name = "Discard changes";
            // Both values are captured on the UI thread for use inside the worker. A missing
            // licensing body becomes 0 so it fits the ID comparison below.
            var selectedId = SelectedProviderType.StaffTypeID;
            var selectedLicenseBody = SelectedProviderType.EClaimsLicensingBodyId ?? 0;

            var innerTask = new Task(
                () =>
                {
                    // Unmapped rows plus the row being edited, so the current mapping stays
                    // selectable and can be moved to another row.
                    var loadedUoProviderTypes = DbContext.StaffTypes
                                                   .Where(sType => !string.IsNullOrEmpty(sType.MVACode) &&
                                                                   (string.IsNullOrEmpty(sType.EHCCode) || sType.StaffTypeID == selectedId))
                                                   .OrderBy(st => st.MVACode)
                                                   .ToList();

                    // An unavailable licensing body that is already assigned is still included, so
                    // the edit form can show the current value.
                    var loadedLicensingBodies = DbContext.EClaimsLicensingBodies.Where(b => (b.IsAvailable || b.ID == selectedLicenseBody))
                                                   .OrderBy(b => b.Description)
                                                   .ToList();

                    Dispatcher.BeginInvoke(
                       new Action<IEnumerable<StaffType>, IEnumerable<EClaimsLicensingBody>>(
                           (uoProviderTypes, licensingBodies) =>
                           {
                               UoProviderTypeList = uoProviderTypes;
                               LicensingBodyList = licensingBodies;
                               // Preselects the edited row as its own target, so saving without
                               // changes updates it in place.
                               SelectedUoProviderType = SelectedProviderType;
                           }), loadedUoProviderTypes, loadedLicensingBodies);
                });

            innerTask.Start();
            // Remembered so that, if the user picks another row, OnSave clears the e-claims fields
            // from this one.
            _previouslySelectedUoTypeId = SelectedProviderType.StaffTypeID;
        }

        protected override void OnRemove(object commandParameter)
        {
            // The display name is captured first because the fields are cleared below and the log
            // line still needs it.
            var item = SelectedProviderType.eClaimsDisplayName;
            var staffType = DbContext.StaffTypes.Find(SelectedProviderType.StaffTypeID);
            // Removes the row's serve-code relations and unmaps the row. The staff-type row itself
            // stays in the table.
            DbContext.EClaimsServeCodeToProviderTypeRelations.RemoveRange(staffType.EClaimsServeCodeToProviderTypeRelations);
            ClearEclaimsFields(staffType);
            DbContext.SaveChanges(ModificationListener);
            LogManager.AddItemToLog("StaffType", $"{SelectedProviderType.StaffTypeID}", GeneralLogCategory, EClaimCommandsModel.NewClaimName, "'" + item + "' is " + LogAction + ".");
        }

        protected override void OnSave(object commandParameter, ViewModelState currentState)
        {
            string logId;
            string logDescription;
            if (SelectedUoProviderType == null)
            {
                // A new ID is one past the next free value. For example, a current maximum of 40
                // gives 42.
                var maxId = DbContext.StaffTypes.Max(sType => sType.StaffTypeID) + 2;
                SelectedProviderType.StaffTypeID = maxId;
                SelectedProviderType.Occupation = SelectedProviderType.eClaimsDisplayName;
                SelectedProviderType.ServiceType = SelectedProviderType.eClaimsDisplayName;
                DbContext.StaffTypes.Add(SelectedProviderType);
                // An edit whose target selection was cleared moves the mapping to the new row, so
                // the row it came from is unmapped in the same save.
                if (_previouslySelectedUoTypeId.HasValue)
                {
                    ClearEclaimsFields(DbContext.StaffTypes.Find(_previouslySelectedUoTypeId.Value));
                }

                logId = $"{SelectedProviderType.StaffTypeID}";
                logDescription = SelectedProviderType.eClaimsDisplayName;
            }
            else
            {
                var staffType = DbContext.StaffTypes.Find(SelectedUoProviderType.StaffTypeID);
                // If the chosen ID is not found, the edited object is inserted as a new row under
                // its current StaffTypeID instead of updating one.
                if (staffType == null)
                {
                    SelectedProviderType.ServiceType = SelectedProviderType.eClaimsDisplayName;
                    SelectedProviderType.Occupation = SelectedProviderType.eClaimsDisplayName;
                    DbContext.StaffTypes.Add(SelectedProviderType);
                    logId = $"{SelectedProviderType.StaffTypeID}";
                    logDescription = SelectedProviderType.eClaimsDisplayName;
                }
                else
                {
                    staffType.EHCCode = SelectedProviderType.EHCCode;
                    staffType.eClaimsIsAvailable = SelectedProviderType.eClaimsIsAvailable;
                    staffType.eClaimsDisplayName = SelectedProviderType.eClaimsDisplayName;
                    staffType.eClaimsDescription = SelectedProviderType.eClaimsDescription;
                    // The system code is copied from the navigation property, so a null
                    // EClaimsSystemCode1 throws here. A null licensing body simply stores a null
                    // ID.
                    staffType.eClaimsSystemCode = SelectedProviderType.EClaimsSystemCode1.Code;
                    staffType.EClaimsLicensingBodyId = SelectedProviderType.EClaimsLicensingBody?.ID;
                    logId = $"{staffType.StaffTypeID}";
                    logDescription = staffType.eClaimsDisplayName;
                }

                // When an edit retargets the mapping to a different row, the old row is cleared so
                // that only one row carries it. An unchanged target, or an add, skips this.
                if (_previouslySelectedUoTypeId.HasValue && SelectedUoProviderType.StaffTypeID != _previouslySelectedUoTypeId.Value)
                {
                    ClearEclaimsFields(DbContext.StaffTypes.Find(_previouslySelectedUoTypeId.Value));
                }
            }

            // All changes from either branch, including clearing the old row, are committed in
            // this single SaveChanges call.
            DbContext.SaveChanges(ModificationListener);
            LogManager.AddItemToLog("StaffType", logId ?? "", GeneralLogCategory, EClaimCommandsModel.NewClaimName, "'" + logDescription + "' is " + LogAction + ".");
        }

        private static void ClearEclaimsFields(StaffType item)
        {
            // EHCCode becomes an empty string and the other e-claims fields become null or false.
            // The IsNullOrEmpty filters then treat the row as unmapped, so it leaves the refresh
            // list and becomes an Add/Edit candidate again.
            item.EHCCode = string.Empty;
            item.eClaimsIsAvailable = false;
            item.eClaimsDisplayName = null;
            item.eClaimsDescription = null;
            item.eClaimsSystemCode = null;
            item.EClaimsLicensingBodyId = null;
        }
    }
}
