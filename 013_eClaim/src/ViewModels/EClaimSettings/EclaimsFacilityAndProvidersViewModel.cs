/*
 * Backs a settings page that lists the organization record and its associate provider
 * registrations for electronic claims, and lets the user add, edit, remove and save them. The
 * constructor wires the address-copy commands, picks a view template based on whether any
 * organization OIN or provider registration exists, loads the list through Refresh and starts a
 * modification listener. OnRefresh builds the list on a worker task and assigns it through the
 * Dispatcher, while OnAdd and EditCommand_Execute choose templates and, for providers, load lookup
 * lists through RefreshResourceList. OnSave and OnRemove write through the shared DbContext, log
 * the action and then re-evaluate the view template. Most members cast SelectedFacilityOrProvider
 * to a concrete type, so they expect it to hold the matching kind of record.
 */
using Client.Base.Converters;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using eClaim.Resources;
using GeneralLogInfrastructure;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Veldenia.Models;
using System;
using System.Collections.Generic;
using eClaim.Models;

namespace eClaim.ViewModels.EClaimSettings
{
    public class EclaimsFacilityAndProvidersViewModel : TableOfContentsViewModel
    {
        /// <summary>
        /// Assigned to the organization's FacilityWarning in OnRefresh when no registration shares
        /// the organization's WLN, and set back to null otherwise.
        /// </summary>
        public readonly string FacilityWarningString = "At least one Associate Provider is required to submit " +
                                                       $"{Environment.NewLine}claims via TELUS eClaims Service for this organization.";

        /// <summary>
        /// OnRefresh replaces this collection with a new one on each reload instead of changing its
        /// items.
        /// </summary>
        public static readonly DependencyProperty FacilityAndProvidersProperty = DependencyProperty.Register("FacilityAndProviders", typeof(ObservableCollection<ICompanyOrProvider>), typeof(EclaimsFacilityAndProvidersViewModel), null);
        public ObservableCollection<ICompanyOrProvider> FacilityAndProviders
        {
            get { return (ObservableCollection<ICompanyOrProvider>)GetValue(FacilityAndProvidersProperty); }
            set { SetValue(FacilityAndProvidersProperty, value); }
        }

        /// <summary>
        /// OnAdd puts a loaded or newly built entity here, OnRemove swaps it for the instance
        /// fetched from DbContext, and OnRefresh restores it by ItemId after reloading.
        /// </summary>
        public static readonly DependencyProperty SelectedFacilityOrProviderProperty = DependencyProperty.Register("SelectedFacilityOrProvider", typeof(ICompanyOrProvider), typeof(EclaimsFacilityAndProvidersViewModel), null);
        public ICompanyOrProvider SelectedFacilityOrProvider
        {
            get { return (ICompanyOrProvider)GetValue(SelectedFacilityOrProviderProperty); }
            set { SetValue(SelectedFacilityOrProviderProperty, value); }
        }

        /// <summary>
        /// Filled by RefreshResourceList with active resources of type "Provider", ordered by staff
        /// name.
        /// </summary>
        public static readonly DependencyProperty UoResourceListProperty = DependencyProperty.Register("UoResourceList", typeof(ObservableCollection<Resource>), typeof(EclaimsFacilityAndProvidersViewModel), null);

        public ObservableCollection<Resource> UoResourceList
        {
            get { return (ObservableCollection<Resource>)GetValue(UoResourceListProperty); }
            set { SetValue(UoResourceListProperty, value); }
        }

        /// <summary>
        /// Filled by RefreshResourceList with staff types that have a non-empty EHCCode, ordered by
        /// eClaimsDisplayName.
        /// </summary>
        public static readonly DependencyProperty ProviderTypesProperty = DependencyProperty.Register("ProviderTypes", typeof(ObservableCollection<StaffType>), typeof(EclaimsFacilityAndProvidersViewModel), null);
        public ObservableCollection<StaffType> ProviderTypes
        {
            get { return (ObservableCollection<StaffType>)GetValue(ProviderTypesProperty); }
            set { SetValue(ProviderTypesProperty, value); }
        }

        /// <summary>
        /// Filled by RefreshResourceList; in edit mode it also holds the body that the selected
        /// registration already references, even if that body is unavailable.
        /// </summary>
        public static readonly DependencyProperty LicensingBodyListProperty = DependencyProperty.Register("LicensingBodyList", typeof(ObservableCollection<EClaimsLicensingBody>), typeof(EclaimsFacilityAndProvidersViewModel), null);
        public ObservableCollection<EClaimsLicensingBody> LicensingBodyList
        {
            get { return (ObservableCollection<EClaimsLicensingBody>)GetValue(LicensingBodyListProperty); }
            set { SetValue(LicensingBodyListProperty, value); }
        }

        /// <summary>
        /// Shows the selected registration's FullAddress. OnRefresh clears it, RefreshResourceList
        /// sets it, and CopyAddress updates it after changing the address fields.
        /// </summary>
        public static readonly DependencyProperty ProviderAddressProperty = DependencyProperty.Register("ProviderAddress", typeof(string), typeof(EclaimsFacilityAndProvidersViewModel), null);
        public string ProviderAddress
        {
            get { return (string)GetValue(ProviderAddressProperty); }
            set { SetValue(ProviderAddressProperty, value); }
        }

        /// <summary>
        /// The constructor subscribes each command's Executed event to its handler below.
        /// </summary>
        public NamedModelCommand CopyAddressFromOrganizationCommand { get; } = new NamedModelCommand { Name = "Copy from Organization" };
        public NamedModelCommand CopyAddressFromStaffCommand { get; } = new NamedModelCommand { Name = "Copy from Staff" };

        #region Constructors
        public EclaimsFacilityAndProvidersViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            CopyAddressFromOrganizationCommand.Executed += CopyAddressFromOrganizationCommandHandler;
            CopyAddressFromStaffCommand.Executed += CopyAddressFromStaffCommandHandler;

            SelectedFacilityOrProvider = null;
            // The staff-copy command's IsEnabled follows
            // SelectedProviderRegistration.NotifyResource on this view model, passed through
            // NullToBooleanConverter.
            BindingOperations.SetBinding(CopyAddressFromStaffCommand, ModelCommand.IsEnabledProperty,
                            new Binding("SelectedProviderRegistration.NotifyResource")
                            {
                                Source = this,
                                Converter = new NullToBooleanConverter(),
                                ConverterParameter = ""
                            });

            // The dictionary path must be set before the template is resolved, because
            // GetViewModelTemplate needs both the dictionary and the ViewTemplate name that
            // SetViewTemplate picks.
            TemplatesResourceDictionary = "EClaimSettings/EclaimsFacilityAndProvidersView.xaml";
            SetViewTemplate();
            // Appends " Provider" to whatever name the base class gave the add command.
            AddCommand.Name += " Provider";
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            Refresh(SearchObject);
            InvolveModificationListener();
            // The listener key joins NewClaimName with the two tables that this page writes.
            StartModificationListener(EClaimCommandsModel.NewClaimName + "-eClaimsProviderRegistration/Business_Center");
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Runs the three lookups on the calling thread through DbContext. Only the assignment of
        /// the results is queued to the Dispatcher. When isEdit is true, SelectedFacilityOrProvider
        /// must be an eClaimsProviderRegistration, because the licensing-body filter casts it to
        /// read LicensingBodyId.
        /// </summary>
        private void RefreshResourceList(bool isEdit)
        {
            var resources = DbContext.Resources.Where(resource => resource.type == "Provider" && resource.status == (int)Resource.ResourceStatus.Active)
                .OrderBy(r => r.staff_name).ToList();
            var providerTypes = DbContext.StaffTypes.Where(sType => !string.IsNullOrEmpty(sType.EHCCode))
                .OrderBy(type => type.eClaimsDisplayName).ToList();
            // Only available bodies are listed, plus, when editing, the one already linked to the
            // selected registration. That linked body stays selectable after it has been marked
            // unavailable.
            var licensingBodies = DbContext.EClaimsLicensingBodies.Where(b => b.IsAvailable
                                                    || (isEdit && b.ID == ((eClaimsProviderRegistration)SelectedFacilityOrProvider).LicensingBodyId))
                                                    .OrderBy(sType => sType.Description).ToList();

            // A null selection gives an empty string; any other selection is cast, so it must be a
            // provider registration.
            ProviderAddress = SelectedFacilityOrProvider != null ? ((eClaimsProviderRegistration)SelectedFacilityOrProvider).FullAddress : string.Empty;

            // The task only queues the assignment, so the three collections change later on the UI
            // thread, after this method has returned.
            var t = new Task(() => Dispatcher.BeginInvoke(new Action<IEnumerable<Resource>, IEnumerable<StaffType>, IEnumerable<EClaimsLicensingBody>>(
                (resourceList, providerTypeList, licensingBodyList) =>
                {
                    UoResourceList = new ObservableCollection<Resource>(resourceList);
                    LicensingBodyList = new ObservableCollection<EClaimsLicensingBody>(licensingBodyList);
                    ProviderTypes = new ObservableCollection<StaffType>(providerTypeList);
                }), resources, providerTypes, licensingBodies));
            t.Start();
        }

        /// <summary>
        /// Uses its own short-lived context, so the answer reflects the database rather than
        /// unsaved changes in DbContext. If the query throws, the error is shown and the full
        /// template is used.
        /// </summary>
        private void SetViewTemplate()
        {
            try
            {
                using (var db = new UniversalCPRContext())
                {
                    var companyExists = db.Business_Center.Any(item => !string.IsNullOrEmpty(item.eClaimsOIN));
                    var anyProviders = db.eClaimsProviderRegistrations.Any();

                    // The initial template is chosen only when there is no organization with an
                    // OIN and no provider registration at all.
                    ViewTemplate = companyExists || anyProviders ? "EclaimsFacilityAndProvidersViewTemplate" : "EclaimsInitialFacilityAndProvidersViewTemplate";
                }
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex);
                ViewTemplate = "EclaimsFacilityAndProvidersViewTemplate";
            }
        }

        /// <summary>
        /// Queries and orders the list on a worker task, then queues the assignment to the
        /// Dispatcher. The method returns only exceptions thrown while querying, and null when the
        /// query succeeds.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            ProviderAddress = null;
            // The selection's id is captured before reloading so the same item can be selected
            // again in the new list; with nothing selected, an empty string is captured.
            var facilityOrProviderId = SelectedFacilityOrProvider == null ? "" : SelectedFacilityOrProvider.ItemId;

            var t = new Task(() =>
            {
                try
                {
                    // The first Business_Center with a non-empty OIN serves as the organization
                    // row in the list.
                    var businessCenter = DbContext.Business_Center.FirstOrDefault(company => !string.IsNullOrEmpty(company.eClaimsOIN));
                    var associateProviders = DbContext.eClaimsProviderRegistrations.ToList();

                    List<ICompanyOrProvider> associateCompanyAndProviders = new List<ICompanyOrProvider>();
                    // With no organization, all registrations are listed by last name. Otherwise
                    // registrations at other WLNs come first, then the organization, then those at
                    // its WLN. For example, with an organization WLN of A, registration X at B and
                    // Y at A, the list is [X, organization, Y].
                    if (businessCenter == null)
                    {
                        associateCompanyAndProviders.AddRange(associateProviders.OrderBy(provider => provider.LastName));
                    }
                    else
                    {
                        associateCompanyAndProviders.AddRange(
                            associateProviders.Where(provider => provider.WorkLocationNumber != businessCenter.eClaimsWLN).OrderBy(prov => prov.CompanyOrProviderName));

                        var localProviders =
                                associateProviders.Where(provider => provider.WorkLocationNumber == businessCenter.eClaimsWLN).OrderBy(prov => prov.CompanyOrProviderName).ToList();

                        // The warning is set on the organization entity itself, so the view can
                        // show it on that row.
                        businessCenter.FacilityWarning = !localProviders.Any() ? FacilityWarningString : null;

                        associateCompanyAndProviders.Add(businessCenter);
                        associateCompanyAndProviders.AddRange(localProviders); 
                    }

                    // Awaiting the task below only waits until this delegate is queued; the
                    // collection and selection are assigned afterwards on the UI thread.
                    Dispatcher.BeginInvoke(new Action<IEnumerable<ICompanyOrProvider>>((facilityAndProviderList) =>
                    {
                        FacilityAndProviders = new ObservableCollection<ICompanyOrProvider>(facilityAndProviderList);
                        SelectedFacilityOrProvider = FacilityAndProviders.FirstOrDefault(item => item.ItemId == facilityOrProviderId);
                    }), associateCompanyAndProviders);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            });
            t.Start();
            await t;
            return exception;
        }

        /// <summary>
        /// The command parameter is a Type that chooses between the organization form and the
        /// provider form; any other value changes only the discard button's name.
        /// </summary>
        protected override void OnAdd(object commandParameter)
        {
            DiscardCommand.Name = "Discard";

            var parameterType = commandParameter as Type;
            if (parameterType == typeof(Business_Center))
            {
                AddTemplate = "EclaimsAddCompanyViewTemplate";
                // Adding the organization edits the existing first Business_Center row instead of
                // creating one, and nothing more happens if no such row exists.
                SelectedFacilityOrProvider = DbContext.Business_Center.FirstOrDefault();
                if (this.SelectedFacilityOrProvider == null) { return; };
                (this.SelectedFacilityOrProvider as Business_Center).NotifyeClaimsIsAvailableDefaultUser = false;
                (this.SelectedFacilityOrProvider as Business_Center).eClaimsIsAvailable = true;
            }
            else if (parameterType == typeof(eClaimsProviderRegistration))
            {
                AddTemplate = "EclaimsAddProviderViewTemplate";
                var businessCenter = DbContext.Business_Center.FirstOrDefault();

                // The new registration is not added to DbContext here; OnSave adds it when the
                // state is adding. Passing false lists only available licensing bodies.
                SelectedFacilityOrProvider = new eClaimsProviderRegistration { IsAvailable = true, BusinessCenter = businessCenter };
                RefreshResourceList(false);
            }
        }

        /// <summary>
        /// Stops when the record is locked or the user declines. Otherwise it either deletes a
        /// provider registration or clears the organization's electronic-claims fields, then saves,
        /// logs and re-evaluates the view template.
        /// </summary>
        protected override void OnRemove(object commandParameter)
        {
            if (IsDocumentLocked(SelectedFacilityOrProvider) == true) { return; }
            var result = CommonData.Confirm("Once removed, you will no longer be able to submit claims for this provider. Instead, you may want to disable the provider. Are you sure you want to delete “provider name”?", "Confirm provider delete");
            if (result == false) { return; }

            string log;
            string tablename;
            string details;

            if (SelectedFacilityOrProvider is Business_Center)
            {
                // The organization is fetched again from DbContext by BusinessID, so the changes
                // below apply to the instance that SaveChanges writes.
                SelectedFacilityOrProvider = DbContext.Business_Center.FirstOrDefault(
                    company => company.BusinessID == ((Business_Center)SelectedFacilityOrProvider).BusinessID);
                if (SelectedFacilityOrProvider == null) { return; }
                // The log text is built before the fields are blanked, so it records the WLN and
                // OIN being removed.
                log = "'" + ((Business_Center)SelectedFacilityOrProvider).eClaimsOrganizationName + "' is " + LogAction + "." + Environment.NewLine +
                                        "WLN = " + ((Business_Center)SelectedFacilityOrProvider).eClaimsWLN + ", OIN = " + ((Business_Center)SelectedFacilityOrProvider).eClaimsOIN;

                details = ((Business_Center)SelectedFacilityOrProvider).BusinessID.ToString();
                tablename = "Business_Center";

                ((Business_Center)SelectedFacilityOrProvider).eClaimsWLN = string.Empty;
                ((Business_Center)SelectedFacilityOrProvider).eClaimsOIN = string.Empty;
                ((Business_Center)SelectedFacilityOrProvider).eClaimsOrganizationName = string.Empty;
                ((Business_Center)SelectedFacilityOrProvider).eClaimsUserName = string.Empty;
                ((Business_Center)SelectedFacilityOrProvider).eClaimsUserPassword = string.Empty;
                ((Business_Center)SelectedFacilityOrProvider).eClaimsUserFirstName = string.Empty;
                ((Business_Center)SelectedFacilityOrProvider).eClaimsUserLastName = string.Empty;
            }
            else
            {
                // The registration is fetched again by Id so the entity passed to Remove comes
                // from DbContext.
                SelectedFacilityOrProvider = DbContext.eClaimsProviderRegistrations.FirstOrDefault(
                    provider => provider.Id == ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Id);
                if (SelectedFacilityOrProvider == null) { return; }
                log = "'" + SelectedFacilityOrProvider.CompanyOrProviderName + "' is " + LogAction + "." + Environment.NewLine +
                                      "WLN = " + SelectedFacilityOrProvider.Wln + ", PIN = " + SelectedFacilityOrProvider.Pin;

                tablename = "eClaimsProviderRegistration";
                details = ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Id.ToString();

                DbContext.eClaimsProviderRegistrations.Remove((eClaimsProviderRegistration)(SelectedFacilityOrProvider));
            }

            DbContext.SaveChanges(ModificationListener);
            LogManager.AddItemToLog(tablename, details, GeneralLogCategory, EClaimCommandsModel.NewClaimName, log);

            // Removing the last record can switch the page back to the initial template, so the
            // template is chosen and resolved again.
            SetViewTemplate();
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        /// <summary>
        /// Handles both record types. A new registration takes its name and prefix from the linked
        /// staff member and is added to DbContext. The organization's default user fields are
        /// cleared when that option is off, and the organization's providers are disabled when it
        /// is unavailable. One SaveChanges call follows.
        /// </summary>
        protected override void OnSave(object commandParameter, ViewModelState currentState)
        {
            var details = string.Empty;
            var log = string.Empty;
            var tablename = string.Empty;

            if (SelectedFacilityOrProvider is eClaimsProviderRegistration)
            {
                if (currentState == ViewModelState.adding)
                {
                    ((eClaimsProviderRegistration)SelectedFacilityOrProvider).FirstName =
                        ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Resource.Staff.first_name;
                    ((eClaimsProviderRegistration)SelectedFacilityOrProvider).LastName =
                        ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Resource.Staff.last_name;
                    ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Prefix =
                        ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Resource.Staff.salutation;

                    DbContext.eClaimsProviderRegistrations.Add((eClaimsProviderRegistration)SelectedFacilityOrProvider);
                }

                details = ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Id.ToString();
                log = "'" + ((eClaimsProviderRegistration)SelectedFacilityOrProvider).CompanyOrProviderName + "' is " + LogAction + "." + Environment.NewLine +
                                        "WLN = " + SelectedFacilityOrProvider.Wln + ", PIN = " + SelectedFacilityOrProvider.Pin;
                tablename = "eClaimsProviderRegistration";
            }

            if (SelectedFacilityOrProvider is Business_Center)
            {
                var company = (Business_Center)SelectedFacilityOrProvider;

                if (!company.eClaimsIsAvailableDefaultUser)
                {
                    company.eClaimsUserName = string.Empty;
                    company.eClaimsUserPassword = string.Empty;
                    company.eClaimsUserFirstName = string.Empty;
                    company.eClaimsUserLastName = string.Empty;
                }

                if (!company.eClaimsIsAvailable)
                {
                    // Marks every listed registration at the organization's WLN unavailable before
                    // the save when the organization is disabled.
                    foreach (var provider in FacilityAndProviders.OfType<eClaimsProviderRegistration>().Where(item => item.WorkLocationNumber == company.eClaimsWLN))
                    {
                        provider.IsAvailable = false;
                    }
                }

                details = company.BusinessID.ToString();
                log = "'" + SelectedFacilityOrProvider.CompanyOrProviderName + "' is " + LogAction + "." + Environment.NewLine +
                                        "WLN = " + SelectedFacilityOrProvider.Wln + ", OIN = " + SelectedFacilityOrProvider.Oin;

                tablename = "Business_Center";
            }

            DbContext.SaveChanges(ModificationListener);
            // The log entry is written only when the selection matched one of the two types,
            // because only then is details filled.
            if (!string.IsNullOrEmpty(details)) { LogManager.AddItemToLog(tablename, details, GeneralLogCategory, EClaimCommandsModel.NewClaimName, log); }
            SetViewTemplate();
        }

        protected override void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            // Sets the log category to Modified, the state to editing and the discard button's
            // name before choosing the edit template for the selected type. For other types, the
            // previous EditTemplate is reused.
            if (IsDocumentLocked(SelectedFacilityOrProvider) == true) { return; }

            GeneralLogCategory = GeneralLogManager.LogCategories.Modified;
            State = ViewModelState.editing;
            DiscardCommand.Name = "Discard changes";

            switch (SelectedFacilityOrProvider)
            {
                case Business_Center business_Center:
                    EditTemplate = "EclaimsEditCompanyViewTemplate";
                    break;
                case eClaimsProviderRegistration eClaimsProviderRegistration:
                    var businessCenter = DbContext.Business_Center.FirstOrDefault();
                    ((eClaimsProviderRegistration)SelectedFacilityOrProvider).BusinessCenter = businessCenter;
                    // Passing true keeps the registration's current licensing body in the list
                    // even when that body is unavailable.
                    RefreshResourceList(true);
                    EditTemplate = "EclaimsEditProviderViewTemplate";
                    break;
            }

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, EditTemplate);
        }

        /// <summary>
        /// Does nothing when the registration has no linked resource or when no staff row matches
        /// the resource's staff_id.
        /// </summary>
        private void CopyAddressFromStaffCommandHandler(object sender, DoWorkEventArgs e)
        {
            if (((eClaimsProviderRegistration)SelectedFacilityOrProvider).Resource == null) { return; }

            var staff = DbContext.Staffs.FirstOrDefault(st => st.staff_id == ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Resource.staff_id);

            if (staff != null) { CopyAddress(staff.HomeStreet, staff.HomeCity, staff.HomeZip, staff.HomeState, staff.HomeCountry); }
        }

        private void CopyAddressFromOrganizationCommandHandler(object sender, DoWorkEventArgs e)
        {
            // Uses the first Business_Center row, the same one that OnAdd and EditCommand_Execute
            // attach to registrations.
            var businessCenter = DbContext.Business_Center.FirstOrDefault();

            if (businessCenter != null) { CopyAddress(businessCenter.Address, businessCenter.City, businessCenter.PostalCode, businessCenter.Province, businessCenter.Country); }
        }

        /// <summary>
        /// Writes the five address fields onto the selected registration, which must be an
        /// eClaimsProviderRegistration. The province is stored as the value GetProvinceCode returns
        /// for it, and ProviderAddress is refreshed from FullAddress afterwards.
        /// </summary>
        private void CopyAddress(string street, string city, string postal, string province,  string country)
        {
            ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Street = street;
            ((eClaimsProviderRegistration)SelectedFacilityOrProvider).City = city;
            ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Zip = postal;
            ((eClaimsProviderRegistration)SelectedFacilityOrProvider).State = GetProvinceCode(province);
            ((eClaimsProviderRegistration)SelectedFacilityOrProvider).Country = country;

            ProviderAddress = ((eClaimsProviderRegistration)SelectedFacilityOrProvider).FullAddress;
        }

        /// <summary>
        /// Creates a new locker on each call and keeps it in Locker. It returns true when Lock
        /// returns a non-null outcome for a document id built from the record's ItemId, and callers
        /// stop when it returns true.
        /// </summary>
        private bool IsDocumentLocked(ICompanyOrProvider selectedFacilityOrProvider)
        {
            Locker = CreateLocker();
            var documentId = CommonData.CreateDocumentId(string.Empty, selectedFacilityOrProvider.ItemId);
            var outcome = Lock(Locker, documentId);
            return outcome != null;
        }

        #endregion Methods
    }
}
