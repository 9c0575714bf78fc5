/*
 * Lists the users that have a parameter row for at least one of the four modules (HCAI, eClaims,
 * WSIB (ON), OHIP), lets the operator give such rows to users who have none, change each module's
 * role, or strip all rows from a user. OnRefresh loads users and role lists on a background task
 * and hands them to the UI thread through the Dispatcher, where it also caches each module's
 * "Viewer" role and picks the list template. The Add and Edit handlers switch state and template,
 * while OnAdd and OnEdit fill the four Selected*UserRole properties. Saving runs validation, then
 * OnSave, which uses AssignedUserRoles to copy those selections into the selected user's parameter
 * entities before SaveChanges and logging. DbContext, SelectedUoUser, the selected roles and the
 * cached default roles are shared by all of these, and the defaults stay null until a refresh has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.Modules.AbstractLayer;
using Client.Base.Resources;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using CustomElements.Validation.Management;
using GeneralLogInfrastructure;
using Veldenia.Models;

namespace Client.Base.ViewModels.Settings
{
    /// <summary>
    /// <strong>Relative path:</strong> 
    /// <para> - Manage workspace > Settings > Users.</para>
    /// <strong>Implements:</strong> 
    /// <para> - <see cref="TableOfContentsViewModel"/></para>
    /// </summary>
    public class UsersViewModel : TableOfContentsViewModel
    {
        #region Fields

        /// <summary>
        /// Used twice in OnRefresh: to leave out a user with this user name and to leave out a role
        /// with this role name from every module's role list.
        /// </summary>
        private const string SaUserRole = "sa";
        /// <summary>
        /// Label of an unsaved role entry placed at index 0 of each role list; choosing it marks
        /// the module parameter as unavailable instead of deleting it.
        /// </summary>
        private const string NoAccessUserRole = "No access";
        /// <summary>
        /// Role name looked up after each refresh to fill the four default role fields; those
        /// defaults are stored on parameters whose module is set to no access.
        /// </summary>
        private const string DefaultUserRole = "Viewer";

        /// <summary>
        /// After a refresh the initial template is shown when UoUsers is empty and the usual
        /// template otherwise.
        /// </summary>
        private const string InitialViewTemplate = "InitialUsersViewTemplate";
        private const string UsualViewTemplate = "UsersViewTemplate";
        /// <summary>
        /// Maps each module name (the same strings used by the module checks and stored in
        /// EdtDefaultModule) to a getter for that module's current role selection; OnSave reads it
        /// to find which modules are enabled.
        /// </summary>
        private readonly Dictionary<string, Func<IUserRole>> _userRoles;

        /// <summary>
        /// Filled on the UI thread at the end of each OnRefresh; null before the first refresh
        /// finishes or when the module has no role named "Viewer".
        /// </summary>
        private HCAIUserRole _defaultHcaiUserRole;
        private eClaimsUserRole _defaulteClaimsUserRole;
        private WSIBUserRole _defaultWsibUserRole;
        private OHIPUserRole _defaultOhipUserRole;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the role map, sets the template names, shows the empty template and requests a
        /// refresh before starting the modification listener on "Users-User".
        /// </summary>
        public UsersViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // The lambdas read the dependency properties when invoked, so the map always reflects
            // the selections at save time, not at construction.
            this._userRoles = new Dictionary<string, Func<IUserRole>>()
            {
                { "HCAI", () => this.SelectedHCAIUserRole }, { "eClaims", () => this.SelectedClaimsUserRole }, 
                { "WSIB (ON)", () => this.SelectedWSIBUserRole }, { "OHIP", () => this.SelectedOHIPUserRole }
            };
            
            TemplatesResourceDictionary = "Settings/UsersView.xaml";
            ViewTemplate = "EmptyUsersViewTemplate";
            AddTemplate = "AddUsersViewTemplate";
            EditTemplate = "EditUsersViewTemplate";
            // Appends to the label of the inherited add command, so the button reads with " User"
            // at the end.
            AddCommand.Name += " User";

            // The empty template stays visible until the refresh's dispatcher callback replaces it
            // with the initial or usual template.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(ResourceHelper.ViewTemplateAddress, TemplatesResourceDictionary, ViewTemplate);

            Refresh(SearchObject);

            this.InvolveModificationListener();
            this.StartModificationListener("Users-User");
        }

        #endregion

        #region Properties

        #region Dependency properties

        /// <summary>
        /// Users who can be added: valid status and no parameter in any module; filled
        /// asynchronously by RefreshNewUsers.
        /// </summary>
        public static readonly DependencyProperty NewUsersProperty = DependencyProperty.Register("NewUsers", typeof(ObservableCollection<User>), typeof(UsersViewModel), new PropertyMetadata());
        public ObservableCollection<User> NewUsers
        {
            get => (ObservableCollection<User>)this.GetValue(UsersViewModel.NewUsersProperty);
            set => this.SetValue(UsersViewModel.NewUsersProperty, value);
        }
        
        /// <summary>
        /// Users shown in the list: valid status, at least one module parameter, and neither "sa"
        /// nor "admin" as user name.
        /// </summary>
        public static readonly DependencyProperty UoUsersProperty = DependencyProperty.Register("UoUsers", typeof(ObservableCollection<User>), typeof(UsersViewModel), new PropertyMetadata());
        public ObservableCollection<User> UoUsers
        {
            get => (ObservableCollection<User>)this.GetValue(UsersViewModel.UoUsersProperty);
            set => this.SetValue(UsersViewModel.UoUsersProperty, value);
        }

        /// <summary>
        /// The user that Edit, Remove and Save act on; each refresh reselects it by user name.
        /// </summary>
        public static readonly DependencyProperty SelectedUoUserProperty = DependencyProperty.Register("SelectedUoUser", typeof(User), typeof(UsersViewModel), new PropertyMetadata());
        public User SelectedUoUser
        {
            get => (User)this.GetValue(UsersViewModel.SelectedUoUserProperty);
            set => this.SetValue(UsersViewModel.SelectedUoUserProperty, value);
        }

        /// <summary>
        /// Each module's role list is rebuilt by OnRefresh and always starts with the unsaved "No
        /// access" entry, so First() on it gives that entry.
        /// </summary>
        public static readonly DependencyProperty eClaimsUserRolesProperty = DependencyProperty.Register("eClaimsUserRoles", typeof(IEnumerable<eClaimsUserRole>), typeof(UsersViewModel), new PropertyMetadata());
        public IEnumerable<eClaimsUserRole> eClaimsUserRoles
        {
            get => (IEnumerable<eClaimsUserRole>)this.GetValue(UsersViewModel.eClaimsUserRolesProperty);
            set => this.SetValue(UsersViewModel.eClaimsUserRolesProperty, value);
        }
        
        public static readonly DependencyProperty WSIBUserRolesProperty = DependencyProperty.Register("WSIBUserRoles", typeof(IEnumerable<WSIBUserRole>), typeof(UsersViewModel), new PropertyMetadata());
        public IEnumerable<WSIBUserRole> WSIBUserRoles
        {
            get => (IEnumerable<WSIBUserRole>)this.GetValue(UsersViewModel.WSIBUserRolesProperty);
            set => this.SetValue(UsersViewModel.WSIBUserRolesProperty, value);
        }
        
        public static readonly DependencyProperty HCAIUserRolesProperty = DependencyProperty.Register("HCAIUserRoles", typeof(IEnumerable<HCAIUserRole>), typeof(UsersViewModel), new PropertyMetadata());
        public IEnumerable<HCAIUserRole> HCAIUserRoles
        {
            get => (IEnumerable<HCAIUserRole>)this.GetValue(UsersViewModel.HCAIUserRolesProperty);
            set => this.SetValue(UsersViewModel.HCAIUserRolesProperty, value);
        }
        
        public static readonly DependencyProperty OHIPUserRolesProperty = DependencyProperty.Register("OHIPUserRoles", typeof(IEnumerable<OHIPUserRole>), typeof(UsersViewModel), new PropertyMetadata());
        public IEnumerable<OHIPUserRole> OHIPUserRoles
        {
            get => (IEnumerable<OHIPUserRole>)this.GetValue(UsersViewModel.OHIPUserRolesProperty);
            set => this.SetValue(UsersViewModel.OHIPUserRolesProperty, value);
        }

        /// <summary>
        /// The selected roles are bound to the add and edit views and are the values returned by
        /// the _userRoles getters.
        /// </summary>
        public static readonly DependencyProperty SelectedClaimsUserRoleProperty = DependencyProperty.Register("SelectedClaimsUserRole", typeof(eClaimsUserRole), typeof(UsersViewModel), new PropertyMetadata());
        public eClaimsUserRole SelectedClaimsUserRole
        {
            get => (eClaimsUserRole)this.GetValue(UsersViewModel.SelectedClaimsUserRoleProperty);
            set => this.SetValue(UsersViewModel.SelectedClaimsUserRoleProperty, value);
        }
        
        public static readonly DependencyProperty SelectedWSIBUserRoleProperty = DependencyProperty.Register("SelectedWSIBUserRole", typeof(WSIBUserRole), typeof(UsersViewModel), new PropertyMetadata());
        public WSIBUserRole SelectedWSIBUserRole
        {
            get => (WSIBUserRole)this.GetValue(UsersViewModel.SelectedWSIBUserRoleProperty);
            set => this.SetValue(UsersViewModel.SelectedWSIBUserRoleProperty, value);
        }
        
        public static readonly DependencyProperty SelectedHCAIUserRoleProperty = DependencyProperty.Register("SelectedHCAIUserRole", typeof(HCAIUserRole), typeof(UsersViewModel), new PropertyMetadata());
        public HCAIUserRole SelectedHCAIUserRole
        {
            get => (HCAIUserRole)this.GetValue(UsersViewModel.SelectedHCAIUserRoleProperty);
            set => this.SetValue(UsersViewModel.SelectedHCAIUserRoleProperty, value);
        }
        
        public static readonly DependencyProperty SelectedOHIPUserRoleProperty = DependencyProperty.Register("SelectedOHIPUserRole", typeof(OHIPUserRole), typeof(UsersViewModel), new PropertyMetadata());
        public OHIPUserRole SelectedOHIPUserRole
        {
            get => (OHIPUserRole)this.GetValue(UsersViewModel.SelectedOHIPUserRoleProperty);
            set => this.SetValue(UsersViewModel.SelectedOHIPUserRoleProperty, value);
        }

        #endregion

        /// <summary>
        /// Evaluated once when the instance is created; the names compared here must match the keys
        /// of _userRoles and the strings stored in EdtDefaultModule.
        /// </summary>
        public bool IsHcaiModuleAvailable { get; } = AbstractModule.Instances.Any(item => item.Name == "HCAI");
        public bool IseClaimsModuleAvailable { get; } = AbstractModule.Instances.Any(item => item.Name == "eClaims");
        public bool IsWsibModuleAvailable { get; } = AbstractModule.Instances.Any(item => item.Name == "WSIB (ON)");
        public bool IsOhipModuleAvailable { get; } = AbstractModule.Instances.Any(item => item.Name == "OHIP");

        #endregion

        #region Methods

        #region Helper methods

        // RefreshCollection of Users whose modules are not applied to
        private void RefreshNewUsers()
        {
            // Runs the query on a thread-pool thread; it keeps users with valid status and no
            // parameter row in any of the four modules, ordered by user name.
            var task = new Task(() => 
            {
                var newUsers = this.DbContext.Users
                    .Where(
                        user => 
                            user.Status == (int)UserStatus.Valid && 
                            !user.eClaimsUserParameters.Any() &&
                            !user.WSIBUserParameters.Any() && 
                            !user.HCAIUserParameters.Any() &&
                            !user.OHIPUserParameters.Any()
                    )
                    .OrderBy(item => item.UserName)
                    .ToList();

                // NewUsers is a dependency property, so it is set through the Dispatcher; the task
                // is not awaited, so OnAdd returns before the list appears.
                this.Dispatcher.BeginInvoke(new Action(() =>
                                                       {
                                                           this.NewUsers = new ObservableCollection<User>(newUsers);
                                                       }));
            });

            task.Start();
        }

        // Method that finalizes Users
        private void AssignedUserRoles(Type roleType = null)
        {
            if (this.SelectedUoUser == null) return;

            // Set User to HCAI module role
            if (this.SelectedHCAIUserRole != null && this.IsHcaiModuleAvailable)
            {
                // A null roleType updates every module; a given type limits the update to that one
                // module.
                if (roleType == null || roleType == typeof(HCAIUserRole))
                {
                    // Only the first parameter per module is read or changed; any further rows are
                    // left as they are.
                    var userParam = this.SelectedUoUser.HCAIUserParameters.FirstOrDefault();
                    if (null == userParam)
                    {
                        userParam = new HCAIUserParameter
                        {
                            User = this.SelectedUoUser,
                            HCAIUserRole = this._defaultHcaiUserRole
                        };
                    }

                    // The match is by role name, so the unsaved entry from OnRefresh, or any
                    // stored role with that same name, counts as no access.
                    if (this.SelectedHCAIUserRole.UserRole == UsersViewModel.NoAccessUserRole)
                    {
                        userParam.IsAvailable = false;
                        userParam.HCAIUserRole = this._defaultHcaiUserRole;
                    }
                    else
                    {
                        userParam.IsAvailable = true;
                        userParam.HCAIUserRole = this.SelectedHCAIUserRole;
                    }

                    // The collection is empty only when the parameter was created just above, so
                    // an existing parameter is changed in place and never added twice.
                    if (!this.SelectedUoUser.HCAIUserParameters.Any())
                        this.SelectedUoUser.HCAIUserParameters.Add(userParam);
                }
            }

            // Set User to eClaims module role
            if (this.SelectedClaimsUserRole != null && this.IseClaimsModuleAvailable)
            {
                // Same steps as for HCAI, using the eClaims selection, collection and cached
                // default.
                if (roleType == null || roleType == typeof(eClaimsUserRole))
                {
                    var userParam = this.SelectedUoUser.eClaimsUserParameters.FirstOrDefault();
                    if (null == userParam)
                    {
                        userParam = new eClaimsUserParameter
                        {
                            User = this.SelectedUoUser,
                            eClaimsUserRole = this._defaulteClaimsUserRole
                        };
                    }

                    if (this.SelectedClaimsUserRole.UserRole == UsersViewModel.NoAccessUserRole)
                    {
                        userParam.IsAvailable = false;
                        userParam.eClaimsUserRole = _defaulteClaimsUserRole;
                    }
                    else
                    {
                        userParam.IsAvailable = true;
                        userParam.eClaimsUserRole = this.SelectedClaimsUserRole;
                    }

                    if (!this.SelectedUoUser.eClaimsUserParameters.Any())
                        this.SelectedUoUser.eClaimsUserParameters.Add(userParam);
                }
            }

            // Set User to WSIB module role
            if (this.SelectedWSIBUserRole != null && this.IsWsibModuleAvailable)
            {
                // Same steps as for HCAI, using the WSIB selection, collection and cached default.
                if (roleType == null || roleType == typeof(WSIBUserRole))
                {
                    var userParam = this.SelectedUoUser.WSIBUserParameters.FirstOrDefault();
                    if (null == userParam)
                    {
                        userParam = new WSIBUserParameter
                        {
                            User = this.SelectedUoUser,
                            WSIBUserRole = this._defaultWsibUserRole
                        };
                    }

                    if (this.SelectedWSIBUserRole.UserRole == UsersViewModel.NoAccessUserRole)
                    {
                        userParam.IsAvailable = false;
                        userParam.WSIBUserRole = _defaultWsibUserRole;
                    }
                    else
                    {
                        userParam.IsAvailable = true;
                        userParam.WSIBUserRole = this.SelectedWSIBUserRole;
                    }

                    if (!this.SelectedUoUser.WSIBUserParameters.Any())
                        this.SelectedUoUser.WSIBUserParameters.Add(userParam);
                }
            }

            // Set User to OHIP module role
            if (this.SelectedOHIPUserRole != null && this.IsOhipModuleAvailable)
            {
                // Same steps as for HCAI, using the OHIP selection, collection and cached default.
                if (roleType == null || roleType == typeof(OHIPUserRole))
                {
                    var userParam = this.SelectedUoUser.OHIPUserParameters.FirstOrDefault();
                    if (null == userParam)
                    {
                        userParam = new OHIPUserParameter
                        {
                            User = this.SelectedUoUser,
                            OHIPUserRole = _defaultOhipUserRole
                        };
                    }

                    if (this.SelectedOHIPUserRole.UserRole == UsersViewModel.NoAccessUserRole)
                    {
                        userParam.IsAvailable = false;
                        userParam.OHIPUserRole = _defaultOhipUserRole;
                    }
                    else
                    {
                        userParam.IsAvailable = true;
                        userParam.OHIPUserRole = this.SelectedOHIPUserRole;
                    }

                    if (!this.SelectedUoUser.OHIPUserParameters.Any())
                        this.SelectedUoUser.OHIPUserParameters.Add(userParam);
                }
            }
        }
        #endregion
        
        #region ViewModel methods

        /// <summary>
        /// Remembers the selected user name, loads users and roles on a background task, awaits it
        /// and returns the task's first inner exception, or null when it finished without one.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            // Read before the task starts, so the background code only uses a string and not the
            // dependency property.
            var userName = this.SelectedUoUser == null ? string.Empty : this.SelectedUoUser.UserName;
            var task = new Task(() => 
                                {
                                    // Materialised with ToList inside the task, so the database
                                    // query runs off the UI thread.
                                    var uoUsers = this.DbContext.Users.Where(user => user.Status == (int)UserStatus.Valid && user.UserName != UsersViewModel.SaUserRole && user.UserName != "admin" && 
                                                                ( user.eClaimsUserParameters.Any() || user.WSIBUserParameters.Any() || user.HCAIUserParameters.Any() || user.OHIPUserParameters.Any() ) ).ToList();
                                    // Reads each user's four parameter collections on the
                                    // background task, so any loading these reads cause happens
                                    // here and not on the UI thread; every user is returned
                                    // unchanged.
                                    uoUsers = uoUsers.Select(user =>
                                    {
                                        var eClaimsUserParameters = user.eClaimsUserParameters;
                                        var wsibUserParameters = user.WSIBUserParameters;
                                        var hcaiUserParameters = user.HCAIUserParameters;
                                        var ohipUserParameters = user.OHIPUserParameters;
                                        return user;
                                    }).ToList();

                                    // Roles named "sa" are dropped, then the "No access" entry is
                                    // inserted at index 0; it is never added to the context.
                                    var eClaimsUserRoles = this.DbContext.eClaimsUserRoles.Where(item => item.UserRole != UsersViewModel.SaUserRole).ToList();
                                    eClaimsUserRoles.Insert(0, new eClaimsUserRole { UserRole = UsersViewModel.NoAccessUserRole });

                                    var wsibUserRoles = this.DbContext.WSIBUserRoles.Where(item => item.UserRole != UsersViewModel.SaUserRole).ToList();
                                    wsibUserRoles.Insert(0, new WSIBUserRole { UserRole = UsersViewModel.NoAccessUserRole });

                                    var hcaiUserRoles = this.DbContext.HCAIUserRoles.Where(item => item.UserRole != UsersViewModel.SaUserRole).ToList();
                                    hcaiUserRoles.Insert(0, new HCAIUserRole { UserRole = UsersViewModel.NoAccessUserRole });

                                    var ohipUserRoles = this.DbContext.OHIPUserRoles.Where(item => item.UserRole != UsersViewModel.SaUserRole).ToList();
                                    ohipUserRoles.Insert(0, new OHIPUserRole { UserRole = UsersViewModel.NoAccessUserRole });

                                    // Every view-model property and default-role field is set
                                    // inside this callback, on the UI thread.
                                    this.Dispatcher.BeginInvoke(
                                        new Action(() =>
                                        {
                                            this.UoUsers = new ObservableCollection<User>(uoUsers);
                                            this.eClaimsUserRoles = eClaimsUserRoles;
                                            // The default is the role named "Viewer"; it is null
                                            // if that list has none.
                                            _defaulteClaimsUserRole = eClaimsUserRoles.FirstOrDefault(item => item.UserRole == UsersViewModel.DefaultUserRole);
                                            this.WSIBUserRoles = wsibUserRoles;
                                            _defaultWsibUserRole = wsibUserRoles.FirstOrDefault(item => item.UserRole == UsersViewModel.DefaultUserRole);
                                            this.HCAIUserRoles = hcaiUserRoles;
                                            _defaultHcaiUserRole = hcaiUserRoles.FirstOrDefault(item => item.UserRole == UsersViewModel.DefaultUserRole);
                                            this.OHIPUserRoles = ohipUserRoles;
                                            _defaultOhipUserRole = ohipUserRoles.FirstOrDefault(item => item.UserRole == UsersViewModel.DefaultUserRole);
                                            // Reselects the previous user by name; if that user no
                                            // longer qualifies, the selection becomes null.
                                            this.SelectedUoUser = uoUsers.FirstOrDefault(item => item.UserName == userName);
                                            // Example: a refresh that finds 0 users gives the
                                            // initial template; one that finds 3 gives the usual
                                            // template.
                                            this.ModelTemplate = 
                                                ResourceHelper.GetViewModelTemplate(
                                                    ResourceHelper.ViewTemplateAddress,
                                                    this.TemplatesResourceDictionary,
                                                    this.UoUsers.Count > 0 ? 
                                                        UsersViewModel.UsualViewTemplate : 
                                                        UsersViewModel.InitialViewTemplate);
                                        }));
                                });
            
            task.Start();
            // Awaiting WhenAny does not rethrow a failure, so the error is read from the task
            // afterwards; the dispatcher callback is only queued by the task, so it can run after
            // this point and its errors are not part of the result.
            await Task.WhenAny(task);

            return task.Exception?.InnerException;
        }

        /// <summary>
        /// Starts loading candidate users and sets every module's selection to index 0, the "No
        /// access" entry; the role lists must already be set by a refresh.
        /// </summary>
        protected override void OnAdd(object commandParameter)
        {
            ((NamedModelCommand)DiscardCommand).Name = "Discard";
            RefreshNewUsers();
            this.SelectedHCAIUserRole = this.HCAIUserRoles.FirstOrDefault();
            this.SelectedClaimsUserRole = this.eClaimsUserRoles.FirstOrDefault();
            this.SelectedWSIBUserRole = this.WSIBUserRoles.FirstOrDefault();
            this.SelectedOHIPUserRole = this.OHIPUserRoles.FirstOrDefault();
        }

        /// <summary>
        /// For each module, shows the stored role when the user's parameter is available and the
        /// list's first entry ("No access") otherwise.
        /// </summary>
        protected override void OnEdit(object commandParameter)
        {
            if (this.SelectedUoUser == null) return;

            ((NamedModelCommand)DiscardCommand).Name = "Discard changes";
            
            // When the user has no parameter here, a new unattached one is built only to feed the
            // next expression; its IsAvailable stays at its default and it is never saved.
            var userParam = this.SelectedUoUser?.HCAIUserParameters.FirstOrDefault();
            if (null == userParam)
            {
                userParam = new HCAIUserParameter
                {
                    User = this.SelectedUoUser,
                    HCAIUserRole = this.HCAIUserRoles.First()
                };
            }
            this.SelectedHCAIUserRole = userParam.IsAvailable ? userParam.HCAIUserRole : this.HCAIUserRoles.First();
            
            var eClaimsUserParam = this.SelectedUoUser?.eClaimsUserParameters.FirstOrDefault();
            if (null == eClaimsUserParam)
            {
                eClaimsUserParam = new eClaimsUserParameter
                {
                    User = this.SelectedUoUser,
                    eClaimsUserRole = this.eClaimsUserRoles.First()
                };
            }
            this.SelectedClaimsUserRole = eClaimsUserParam.IsAvailable ? eClaimsUserParam.eClaimsUserRole : this.eClaimsUserRoles.First();

            var wsibUserParam = this.SelectedUoUser?.WSIBUserParameters.FirstOrDefault();
            if (null == wsibUserParam)
            {
                wsibUserParam = new WSIBUserParameter
                {
                    User = this.SelectedUoUser,
                    WSIBUserRole = this.WSIBUserRoles.First()
                };
            }
            this.SelectedWSIBUserRole = wsibUserParam.IsAvailable ? wsibUserParam.WSIBUserRole : this.WSIBUserRoles.First();
            
            var ohipUserParam = this.SelectedUoUser?.OHIPUserParameters.FirstOrDefault();
            if (null == ohipUserParam)
            {
                ohipUserParam = new OHIPUserParameter
                {
                    User = this.SelectedUoUser,
                    OHIPUserRole = this.OHIPUserRoles.First()
                };
            }
            this.SelectedOHIPUserRole = ohipUserParam.IsAvailable ? ohipUserParam.OHIPUserRole : this.OHIPUserRoles.First();
        }

        /// <summary>
        /// Stops without a message when the user is null, the licence check reports expiry, or the
        /// operator declines the confirmation.
        /// </summary>
        protected override void OnRemove(object commandParameter)
        {
            if (this.SelectedUoUser == null) return;
            if (CommonData.IsExpired) return;
            if (!CommonData.Confirm("Are you sure you want to remove the user " + this.SelectedUoUser.UserName + "?", "Remove user")) return;

            // The first parameter of each module is removed and logged, and all removals are saved
            // in one call; the user record itself remains, so after a refresh the user leaves
            // UoUsers and appears again among the candidates in NewUsers.
            if (this.SelectedUoUser.WSIBUserParameters.Any()) 
            {   
                this.DbContext.WSIBUserParameters.Remove(this.SelectedUoUser.WSIBUserParameters.First());
                this.LogManager.AddItemToLog("User", this.SelectedUoUser.UserName ?? string.Empty, this.GeneralLogCategory, "WSIB", "'" + this.SelectedUoUser.UserName + "' is " + this.LogAction + ".", false);
            }
            
            if (this.SelectedUoUser.eClaimsUserParameters.Any()) 
            {   
                this.DbContext.eClaimsUserParameters.Remove(this.SelectedUoUser.eClaimsUserParameters.First());
                this.LogManager.AddItemToLog("User", this.SelectedUoUser.UserName ?? string.Empty, this.GeneralLogCategory, "eClaims", "'" + this.SelectedUoUser.UserName + "' is " + this.LogAction + ".", false);
            }
            
            if (this.SelectedUoUser.HCAIUserParameters.Any()) 
            {   
                this.DbContext.HCAIUserParameters.Remove(this.SelectedUoUser.HCAIUserParameters.First());
                this.LogManager.AddItemToLog("User", this.SelectedUoUser.UserName ?? string.Empty, this.GeneralLogCategory, "HCAI", "'" + this.SelectedUoUser.UserName + "' is " + this.LogAction + ".", false);
            }
            
            if (this.SelectedUoUser.OHIPUserParameters.Any()) 
            {   
                this.DbContext.OHIPUserParameters.Remove(this.SelectedUoUser.OHIPUserParameters.First());
                this.LogManager.AddItemToLog("User", this.SelectedUoUser.UserName ?? string.Empty, this.GeneralLogCategory, "OHIP", "'" + this.SelectedUoUser.UserName + "' is " + this.LogAction + ".", false);
            }
            
            this.DbContext.SaveChanges(this.ModificationListener);
        }

        /// <summary>
        /// Implements save function to DataBase
        /// </summary>
        /// <param name="commandParameter">The command-parameter</param>
        /// <param name="currentState">Last state of model</param>
        protected override void OnSave(object commandParameter, ViewModelState currentState)
        {
            // Copies all four selections into the user's parameters, then checks EdtDefaultModule
            // against the modules whose selection is not "No access". Example: HCAI and OHIP
            // enabled and EdtDefaultModule "WSIB (ON)" replaces it with the first enabled name;
            // when no module is enabled the value is left as it is.
            if (this.SelectedUoUser == null) return;
            
            this.AssignedUserRoles();
            // Built from the selections alone; module availability is not checked here, unlike in
            // AssignedUserRoles.
            var enabledModules = this._userRoles
                                     .Where(item =>
                                     {
                                         var res = item.Value.Invoke();
                                         return res == null ? false : res.UserRole != UsersViewModel.NoAccessUserRole;
                                     })
                                     .Select(userRole => userRole.Key)
                                     .ToList();
            if (enabledModules.Any() && enabledModules.All(item => item != SelectedUoUser.EdtDefaultModule))
            {
                this.SelectedUoUser.EdtDefaultModule = enabledModules.First();
            }

            var user = this.SelectedUoUser;

            // Entry states are read before SaveChanges, since saving turns them to Unchanged; both
            // Added and Modified count, so new and changed parameters are logged alike.
            var isNewHcaiUserParameter = user.HCAIUserParameters.Any() && this.DbContext.Entry(user.HCAIUserParameters.FirstOrDefault()).State != EntityState.Unchanged;
            var isNeweClaimsUserParameter = user.eClaimsUserParameters.Any() && this.DbContext.Entry(user.eClaimsUserParameters.FirstOrDefault()).State != EntityState.Unchanged;
            var isNewWsibUserParameter = user.WSIBUserParameters.Any() &&  this.DbContext.Entry(user.WSIBUserParameters.FirstOrDefault()).State != EntityState.Unchanged;
            var isNewOhipUserParameter = user.OHIPUserParameters.Any() && this.DbContext.Entry(user.OHIPUserParameters.FirstOrDefault()).State != EntityState.Unchanged;

            this.DbContext.SaveChanges(this.ModificationListener);
            // Logging happens only after SaveChanges returns, so a failed save writes no log
            // entries.
            if (isNewWsibUserParameter) this.LogManager.AddItemToLog("User", user.UserName ?? string.Empty, this.GeneralLogCategory, "WSIB", "'" + user.UserName + "' is " + this.LogAction + ".", false);
            if (isNeweClaimsUserParameter) this.LogManager.AddItemToLog("User", user.UserName ?? string.Empty, this.GeneralLogCategory, "eClaims", "'" + user.UserName + "' is " + this.LogAction + ".", false);
            if (isNewHcaiUserParameter) this.LogManager.AddItemToLog("User", user.UserName ?? string.Empty, this.GeneralLogCategory, "HCAI", "'" + user.UserName + "' is " + this.LogAction + ".", false);
            if (isNewOhipUserParameter) this.LogManager.AddItemToLog("User", user.UserName ?? string.Empty, this.GeneralLogCategory, "OHIP", "'" + user.UserName + "' is " + this.LogAction + ".", false);
        }

        protected override void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            // Validation runs before the state changes; with errors the view keeps its current
            // state and nothing is saved.
            ValidationManager.ValidateAll(((IValidationGroupContainer)this.OwnerWindow).ValidationGroup);
            if (!this.NoErrors) return;

            // The previous state is kept so a failed save can restore it in the catch block.
            var lastState = State;
            State = ViewModelState.busy;

            try
            {
                this.OnSave(e.Argument, lastState);
                // Reached only when OnSave returns without throwing; then the view template is
                // restored and the list is refreshed.
                this.Locker?.Unlock();

                this.ModelTemplate = ResourceHelper.GetViewModelTemplate(ResourceHelper.ViewTemplateAddress, TemplatesResourceDictionary, ViewTemplate);

                Refresh(SearchObject);
            }
            catch (Exception ex)
            {
                State = lastState;
                CommonData.ErrorMessage(ex);
            }
        }

        /// <summary>
        /// Returns without action when expired; otherwise sets the log category that OnSave later
        /// writes with, then fills the selections before the add template is shown.
        /// </summary>
        protected override void AddCommandHandler(object sender, DoWorkEventArgs e)
        {
            if (CommonData.IsExpired) return;

            this.GeneralLogCategory = GeneralLogManager.LogCategories.Add;
            State = ViewModelState.adding;
            this.OnAdd(e.Argument);
            this.ModelTemplate = ResourceHelper.GetViewModelTemplate(ResourceHelper.ViewTemplateAddress, TemplatesResourceDictionary, AddTemplate);
        }

        /// <summary>
        /// Same order as adding, with the edit log category and template; OnEdit returns early when
        /// no user is selected, yet the edit template is still loaded.
        /// </summary>
        protected override void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            if (CommonData.IsExpired) return;

            this.GeneralLogCategory = GeneralLogManager.LogCategories.Edit;
            State = ViewModelState.editing;
            this.OnEdit(e.Argument);
            this.ModelTemplate = ResourceHelper.GetViewModelTemplate(ResourceHelper.ViewTemplateAddress, TemplatesResourceDictionary, EditTemplate);
        }

        /// <summary>
        /// After the base discard step, unlocks, shows the view template and refreshes so the list
        /// and selections are read again.
        /// </summary>
        protected override void DiscardCommandHandler(object sender, DoWorkEventArgs e)
        {
            this.OnDiscard(e.Argument);
            this.Locker?.Unlock();
            this.ModelTemplate = ResourceHelper.GetViewModelTemplate(ResourceHelper.ViewTemplateAddress, TemplatesResourceDictionary, ViewTemplate);

            Refresh(SearchObject);
        }

        #endregion
        
        #endregion
    }
}
