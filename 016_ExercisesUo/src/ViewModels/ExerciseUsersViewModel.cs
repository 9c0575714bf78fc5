/*
 * Lets the user choose which local application users may use the exercises feature, and keeps
 * their accounts on the remote exercise service in step. The view model switches display templates
 * as its state changes. Users with an exercise role fill Users and users without one fill UoUsers;
 * both lists are queried on a background task and assigned on the dispatcher thread. Editing,
 * removing, account creation, account update and activation first take a document lock keyed by
 * the user name through IsDocumentLocked, and the shared Locker is released after a save, a
 * discard or a cancelled action. Remote changes go out as add, modify or change-activity commands.
 * In the three account handlers, the local DbContext is saved only after the remote call reports
 * success, then Notify runs and a view template is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.Resources;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using CustomElements.Validation.Management;
using PhysioTec.Lib.Model;
using UniversalInfrastructure.Communication.ExercisesProcess;
using Veldenia.Models;
using CommonData = Exercises.Uo.Resources.CommonData;
using RunMessage = Exercises.Uo.Resources.RunMessage;

namespace Exercises.Uo.ViewModels
{
    public class ExerciseUsersViewModel : TableOfContentsNavigatedViewModel
    {
        #region ViewModelTemplate names

        /// <summary>
        /// Template key for the activation screen; it is used by OnChangeActiveUserAccountConnect,
        /// which several handlers call to return to that screen after they finish.
        /// </summary>
        private const string ChangeAccountActivityTemplate = "ChangeActiveUserAccountTemplate";

        #endregion

        #region Commands

        /// <summary>
        /// Each command's Name is the label it carries; its Executed handler is attached in the
        /// constructor, so a command with no subscription there does nothing.
        /// </summary>
        public NamedModelCommand CreateUserConnectCommand { get; } = new NamedModelCommand
        {
            Name = "Connect"
        };

        public NamedModelCommand CreateUserAccountCommand { get; } = new NamedModelCommand
        {
            Name = "Create New Account"
        };

        public NamedModelCommand UseExistUserAccountCommand { get; } = new NamedModelCommand
        {
            Name = "Use Exist Account"
        };

        public NamedModelCommand SaveNewUserAccountCommand { get; } = new NamedModelCommand
        {
            Name = "Create"
        };

        public NamedModelCommand UpdateUserAccountCommand { get; } = new NamedModelCommand
        {
            Name = "Edit User Account"
        };

        public NamedModelCommand DiscardUpdateUserAccountCommand { get; } = new NamedModelCommand
        {
            Name = "Discard"
        };

        public NamedModelCommand SaveUpdateUserAccountCommand { get; } = new NamedModelCommand
        {
            Name = "Update"
        };

        public NamedModelCommand ChangeActiveUserAccountCommand { get; } = new NamedModelCommand
        {
            Name = "Change Activity"
        };

        public NamedModelCommand SetActiveUserAccountCommand { get; } = new NamedModelCommand
        {
            Name = "Activate"
        };

        /// <summary>
        /// Raised by the availability toggle of a user row; the row's User arrives as the argument
        /// and is checked in OnCheckChangedCommand.
        /// </summary>
        public ModelCommand CheckChangedCommand { get; } = new ModelCommand();

        #endregion

        #region Constructor

        /// <summary>
        /// The template names must be set before GetViewModelTemplate runs below, because the
        /// lookup reads TemplatesResourceDictionary and ViewTemplate.
        /// </summary>
        public ExerciseUsersViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "Settings/ExerciseUsersView.xaml";
            ViewTemplate = "ExerciseUsersViewTemplate";
            AddTemplate = "ExerciseAddUsersViewTemplate";
            EditTemplate = "ExerciseEditUsersViewTemplate";

            // Appends to whatever name the base class gave AddCommand; this changes only this
            // instance's command.
            AddCommand.Name += " User";

            CreateUserConnectCommand.Executed += CreateUserConnectCommand_Executed;
            CreateUserAccountCommand.Executed += CreateUserAccountCommand_Executed;
            UseExistUserAccountCommand.Executed += UseExistUserAccountCommandOnExecuted;
            SaveNewUserAccountCommand.Executed += SaveNewUserAccountCommand_Executed;
            UpdateUserAccountCommand.Executed += UpdateUserAccountCommand_Executed;
            DiscardUpdateUserAccountCommand.Executed += DiscardUpdateUserAccountCommandOnExecuted;
            SaveUpdateUserAccountCommand.Executed += SaveUpdateUserAccountCommand_Executed;
            ChangeActiveUserAccountCommand.Executed += ChangeActiveUserAccountCommand_Executed;
            SetActiveUserAccountCommand.Executed += SetActiveUserAccountCommand_Executed;

            CheckChangedCommand.Executed += CheckChangedCommandHandler;

            // Starts on the read-only view template; OnAdd, OnEdit and the account handlers
            // replace it, and save or discard paths set it back.
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            Resources.CommonData.GetPhysiotecSettings(DbContext, true);
            // Loads the Users list through OnRefresh; the UI assignment is queued on the
            // dispatcher, so Users may still be empty when the constructor returns.
            Refresh(SearchObject);

            //observation to modification of users
            InvolveModificationListener();

            //listening on other locations' modification
            StartModificationListener("Exercise-User");
        }

        /// <summary>
        /// Fills the candidate list used when adding a user: valid users with no exercise role and
        /// no admin name, ordered by user name, plus the selectable roles.
        /// </summary>
        private void RefreshUoUsers()
        {
            // Cleared synchronously before the background query starts; OnAdd then sets a fresh
            // placeholder, which the task never overwrites.
            SelectedUoUser = null;
            var task = new Task(() =>
            {
                // The name filter compares lowercased names, so an account named "Admin" is
                // excluded when "admin" is in AdminUserNames. AsEnumerable makes the ordering run
                // in memory after the query returns.
                var list = DbContext.Users.Where(user => user.EXRCUserRoleId == null && user.Status == (int)UserStatus.Valid
                                                         && Client.Base.Resources.CommonData.AdminUserNames.All(u => u != user.UserName.ToLower())).AsEnumerable().OrderBy(item => item.UserName).ToList();
                // Roles become anonymous objects with Id and Value; the role whose Id is 4 is left
                // out of the choices.
                var roleList = DbContext.EXRC_UserRole.Where(r => r.Id != 4).Select(item => new { Id = item.Id, Value = item.UserRole }).ToList();
                // Dependency properties belong to the dispatcher thread, so the lists built on the
                // worker task are handed over through BeginInvoke instead of being assigned there.
                Dispatcher.BeginInvoke(new Action<IEnumerable<User>, IEnumerable<object>>((userList, uoRoleList) =>
                {
                    UoUsers = new ObservableCollection<User>(userList);
                    Roles = uoRoleList;
                })
                    , list, roleList);
            });
            task.Start();
        }

        #endregion

        #region DependencyProperties
        /// <summary>
        /// Users that already have an exercise role; rebuilt by OnRefresh as a new collection each
        /// time instead of being updated in place.
        /// </summary>
        public static readonly DependencyProperty UsersProperty =
            DependencyProperty.Register(nameof(Users), typeof(ObservableCollection<User>), typeof(ExerciseUsersViewModel), null);

        public ObservableCollection<User> Users
        {
            get { return (ObservableCollection<User>)GetValue(UsersProperty); }
            set { SetValue(UsersProperty, value); }
        }

        /// <summary>
        /// The row the other commands act on; most handlers read it without a null check, so it is
        /// expected to be set before they run.
        /// </summary>
        public static readonly DependencyProperty SelectedUserProperty =
            DependencyProperty.Register(nameof(SelectedUser), typeof(User), typeof(ExerciseUsersViewModel), null);

        public User SelectedUser
        {
            get { return (User)GetValue(SelectedUserProperty); }
            set { SetValue(SelectedUserProperty, value); }
        }

        /// <summary>
        /// Candidate users without a role, shown while adding; filled by RefreshUoUsers.
        /// </summary>
        public static readonly DependencyProperty UoUsersProperty = DependencyProperty.Register(nameof(UoUsers), typeof(ObservableCollection<User>), typeof(ExerciseUsersViewModel));

        public ObservableCollection<User> UoUsers
        {
            get { return (ObservableCollection<User>)GetValue(UoUsersProperty); }
            set { SetValue(UoUsersProperty, value); }
        }

        /// <summary>
        /// During adding this holds a placeholder User whose UserName and EXRCUserRoleId the add
        /// form fills in; OnSave copies the role onto the stored user with that name.
        /// </summary>
        public static readonly DependencyProperty SelectedUoUserProperty =
            DependencyProperty.Register(nameof(SelectedUoUser), typeof(User), typeof(ExerciseUsersViewModel), null);

        public User SelectedUoUser
        {
            get { return (User)GetValue(SelectedUoUserProperty); }
            set { SetValue(SelectedUoUserProperty, value); }
        }

        public static readonly DependencyProperty RolesProperty =
            DependencyProperty.Register(nameof(Roles), typeof(IEnumerable<object>), typeof(ExerciseUsersViewModel), null);

        public IEnumerable<object> Roles
        {
            get { return (IEnumerable<object>)GetValue(RolesProperty); }
            set { SetValue(RolesProperty, value); }
        }

        /// <summary>
        /// Static and shared by all instances; "English" is also the default that
        /// OnCreateUserAccountConnect applies when no remote person matches.
        /// </summary>
        public static List<string> Languages { get; set; } = new List<string> { "English", "French", "Spanish" };

        #endregion

        #region Helper Methods
        /// <summary>
        /// Replaces Locker with a new one and asks for a lock on the document id built from "User"
        /// and the selected user name. Callers stop when this returns true, that is, when Lock
        /// returns a non-null result.
        /// </summary>
        private bool IsDocumentLocked()
        {
            Locker = CreateLocker();
            return TableOfContentsViewModel.Lock(Locker, CommonData.CreateDocumentId("User", SelectedUser.UserName), true) is { };
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Returns at once when the remote user list is already cached. It returns false when no
        /// connection settings exist, and otherwise loads the list and returns whether that
        /// succeeded.
        /// </summary>
        private async Task<bool> GetPhysioTecUsers()
        {
            if (CommonData.PhysioTecUsers is { })
            { 
                return true;
            }

            var connData = CommonData.GetPhysiotecSettings(DbContext, false);
            if (connData is null)
            {
                return false;
            }

            return await CommonData.GetPhysioTecUsers(DbContext, connData);
        }

        /// <summary>
        /// Runs the user query on a task and waits for it with WhenAny, which completes without
        /// rethrowing, so a failure comes back as the returned exception instead of being thrown.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            // Any lock held for the previous selection is released before the list is reloaded.
            Locker?.Unlock();

           
            var isAdmin = CommonData.IsAdminUser;
            // A sa user excludes nobody. An admin excludes the other admin names: for admins "a1"
            // and "a2" with "a1" logged in, excludeUsers is {"a2"}. Everyone else gets an empty
            // set here.
            IEnumerable<string> excludeUsers = CommonData.IsSa ? Array.Empty<string>() : isAdmin ? Client.Base.Resources.CommonData.AdminUserNames.Where(u => u != CommonData.User.UserName.ToLower()) : Array.Empty<string>();
            // The selected name is captured now so the same user can be reselected in the new list
            // after it is rebuilt.
            var userName = SelectedUser == null ? string.Empty : SelectedUser.UserName;

            var task = new Task(() =>
            {
                // Keeps users with a role whose name is either outside excludeUsers (admins only)
                // or outside AdminUserNames. In the example above, "a1" passes through the first
                // branch and "a2" fails both branches. A non-admin sees no admin names.
                var list = DbContext.Users.Where(user => user.EXRCUserRoleId != null &&
                    (isAdmin && excludeUsers.All(u => u != user.UserName.ToLower()) ||
                     Client.Base.Resources.CommonData.AdminUserNames.All(u => u != user.UserName.ToLower()))
                    ).ToList();
                Dispatcher.BeginInvoke(new Action<IEnumerable<User>>(userList =>
                {
                    Users = new ObservableCollection<User>(userList);
                    // Reselects by user name, since the new list holds new objects; if the user is
                    // gone, the selection becomes null.
                    SelectedUser = Users.FirstOrDefault(user => user.UserName == userName);
                }), list);
            });

            task.Start();

            await Task.WhenAny(task);
            // InnerException unwraps the AggregateException that a faulted task stores; it is null
            // on success.
            return task.Exception?.InnerException;
        }

        protected override void OnAdd(object commandParameter)
        {
            State = TableOfContentsViewModel.ViewModelState.adding;
            DiscardCommand.Name = "Discard";

            // RefreshUoUsers clears SelectedUoUser synchronously, so the placeholder set next is
            // the one that survives.
            RefreshUoUsers();

            SelectedUoUser = new User { EXRCIsAvailable = true };
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, AddTemplate);
        }

        protected override void OnEdit(object commandParameter)
        {
            // Admin accounts cannot be edited. Because of the short-circuit, no lock is requested
            // for them.
            if (Client.Base.Resources.CommonData.AdminUserNames.Any(u => u == SelectedUser.UserName.ToLower()) || IsDocumentLocked())
            {
                return;
            }

            State = TableOfContentsViewModel.ViewModelState.editing;
            DiscardCommand.Name = "Discard changes";

            RefreshUoUsers();

            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, EditTemplate);
        }

        protected override void OnRemove(object commandParameter)
        {
            // Removing the logged-in user is refused before any confirmation or lock.
            if (SelectedUser.UserName == CommonData.User.UserName)
            {
                CommonData.PromptMessage("Can`t remove self.", "Prompt");
                return;
            }

            if (!CommonData.Confirm($"Are you sure you want to remove '{SelectedUser.UserName}' user?", "Remove user", "Remove", "Cancel"))
            {
                return;
            }

            if (IsDocumentLocked()) { return; }

            // Removal only clears the role and availability on the stored row. For a valid,
            // non-admin user this puts them back among the candidates that RefreshUoUsers loads.
            var user = DbContext.Users.First(item => item.UserName == SelectedUser.UserName);

            user.EXRCUserRoleId = null;
            user.EXRCIsAvailable = false;

            DbContext.SaveChanges(ModificationListener);
            Notify();
        }

        protected override void OnSave(object commandParameter, TableOfContentsViewModel.ViewModelState currentState)
        {
            // Validation covers the owner window's whole validation group; NoErrors reflects that
            // result.
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);
            if (!NoErrors)
            {
                return;
            }

            // Only adding needs explicit copying, because the placeholder is not the stored
            // entity; in other states SaveChanges writes whatever was changed on entities loaded
            // from DbContext.
            if (currentState == TableOfContentsViewModel.ViewModelState.adding)
            {
                var user = DbContext.Users.FirstOrDefault(item => item.UserName == SelectedUoUser.UserName);
                user.EXRCIsAvailable = true;
                user.EXRCUserRoleId = SelectedUoUser.EXRCUserRoleId;
            }

            DbContext.SaveChanges(ModificationListener);
            Notify();
            Locker?.Unlock();
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        /// <summary>
        /// Returns to idle and the view template; edits already made on loaded entities are not
        /// reloaded here.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            Locker?.Unlock();
            State = TableOfContentsViewModel.ViewModelState.idle;
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        /// <summary>
        /// Asynchronous: the remote user list must be available before the connection screen opens,
        /// and on failure the view stays as it was.
        /// </summary>
        private async void OnCreateUserConnect(object commandParameter)
        {
            if (!await GetPhysioTecUsers())
            {
                return;
            }

            State = TableOfContentsViewModel.ViewModelState.editing;
            DiscardCommand.Name = "Discard";

            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "ExerciseCreateUserConectionTemplate");
        }

        /// <summary>
        /// Prepares SelectedUser for a new remote account: it activates the user, uses the user
        /// name as the remote id and prefills name, email and language.
        /// </summary>
        private void OnCreateUserAccountConnect(object commandParameter)
        {
            if (IsDocumentLocked()) { return; }

            SelectedUser.EXRCIsActive = true;
            SelectedUser.EXRCUserId = SelectedUser.UserName;
            // When the connected user is the logged-in one, the shared CommonData.User gets the
            // same remote id so both copies agree.
            if (CommonData.User.UserName == SelectedUser.UserName)
            {
                CommonData.User.EXRCUserId = SelectedUser.UserName;
            }

            // A remote person whose Id equals the user name supplies the prefill; otherwise staff
            // data is used if available.
            var person = CommonData.PhysioTecUsers.FirstOrDefault(u => u.Id == SelectedUser.UserName);
            if (person is null)
            {
                SelectedUser.EXRCUserLanguage = "English";

                // Staff are matched on "first last" joined by one space: StaffName "Ann Lee"
                // matches first_name "Ann" and last_name "Lee". An empty StaffName skips the
                // query.
                var employee = !string.IsNullOrEmpty(SelectedUser.StaffName) ? DbContext.Staffs.FirstOrDefault(s => s.first_name + " " + s.last_name == SelectedUser.StaffName) : null;
                if (employee is { })
                {
                    SelectedUser.EXRCUserFirstName = employee.first_name;
                    SelectedUser.EXRCUserLastName = employee.last_name;
                    SelectedUser.EXRCUserEmail = employee.Email;
                }
            }
            else
            {
                // The remote locale is converted into one of the language names the form offers.
                SelectedUser.EXRCUserLanguage = CommonData.Locale2Language(person.Locale);
                SelectedUser.EXRCUserFirstName = person.Firstname;
                SelectedUser.EXRCUserLastName = person.Lastname;
                SelectedUser.EXRCUserEmail = person.Email;
            }

            State = TableOfContentsViewModel.ViewModelState.editing;
            DiscardCommand.Name = "Discard";
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "CreateUserAccountTemplate");
        }

        /// <summary>
        /// Takes the lock and opens the update form; SaveUpdateUserAccountCommand_Executed or
        /// DiscardUpdateUserAccountCommandOnExecuted leaves it.
        /// </summary>
        private void OnUpdateUserAccountConnect(object commandParameter)
        {
            if (IsDocumentLocked()) { return; }

            State = TableOfContentsViewModel.ViewModelState.editing;
            DiscardCommand.Name = "Discard changes";
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "UpdateUserAccountTemplate");
        }

        /// <summary>
        /// Shared return point for the activation screen; it sets editing state and no lock is
        /// taken here.
        /// </summary>
        private void OnChangeActiveUserAccountConnect(object commandParameter)
        {
            State = TableOfContentsViewModel.ViewModelState.editing;
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ChangeAccountActivityTemplate);
        }

        /// <summary>
        /// Errors from the toggle are shown through ErrorMessage instead of propagating to the
        /// command.
        /// </summary>
        protected virtual void CheckChangedCommandHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                OnCheckChangedCommand(e.Argument);
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, 5);
            }
        }

        protected virtual void OnCheckChangedCommand(object commandParameter)
        {
            // Only a toggle on the selected row is copied; any other argument falls through to the
            // save below.
            if (commandParameter is User user && SelectedUser != null && SelectedUser.UserName == user.UserName)
            {
                // Disabling oneself is refused, and the toggle is flipped back: a user who
                // unchecks their own row is rechecked, and the method returns before saving.
                if (user.UserName == CommonData.User.UserName)
                {
                    CommonData.PromptMessage("Can`t disable self.", "Prompt");
                    user.IsExrcAvailable = !user.IsExrcAvailable;
                    return;
                }

                SelectedUser.IsExrcAvailable = user.IsExrcAvailable;
            }
            DbContext.SaveChanges();
            Notify();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Editing always goes through OnEdit, so the admin check and the lock are applied.
        /// </summary>
        protected override void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            OnEdit(e.Argument);
        }

        private void CreateUserConnectCommand_Executed(object sender, DoWorkEventArgs e)
        {
            OnCreateUserConnect(e.Argument);
        }

        /// <summary>
        /// Static because it only shows a message with links and uses no instance state.
        /// </summary>
        private static void UseExistUserAccountCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            CommonData.PromptMessageWithHyperLink(new []{ new RunMessage{Text = "Please "},
                                                          new RunMessage{Text = "Contact us",IsHLink = true, RefHLink = @"https://vendor.example/contact/"},
                                                          new RunMessage{Text = " if you already have an existing account with "},
                                                          new RunMessage{Text = "Physiotec",IsHLink = true, RefHLink = @"https://www.physiotec.ca/"},
                                                          new RunMessage{Text = "."}}, "Existing Physiotec account", "Ok");
        }

        private void CreateUserAccountCommand_Executed(object sender, DoWorkEventArgs e)
        {
            OnCreateUserAccountConnect(e.Argument);
        }
        /// <summary>
        /// Validates the form and makes sure the remote user list is loaded. It then adds the
        /// account remotely when no remote user has this id, or modifies it when one does.
        /// </summary>
        private async void SaveNewUserAccountCommand_Executed(object sender, DoWorkEventArgs e)
        {
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);
            if (!NoErrors)
            {
                return;
            }

            var connData = CommonData.GetPhysiotecSettings(DbContext, false);
            if (connData == null) { return; }

            if (!await GetPhysioTecUsers())
            {
                return;
            }

            // Form values are read before any further await, and the language name is converted to
            // a locale for the command.
            var userId = SelectedUser.EXRCUserId;
            var remoteUser = CommonData.PhysioTecUsers.FirstOrDefault(u => u.Id == userId);
            var lastName = SelectedUser.EXRCUserLastName;
            var firstName = SelectedUser.EXRCUserFirstName;
            var email = SelectedUser.EXRCUserEmail;
            var language = CommonData.Language2Locale(SelectedUser.EXRCUserLanguage);

            if (remoteUser == null)
            {
                var command = new ExerciseAddUserCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString, UniversalInfrastructure.AbstractLayer.AbstractProcessCommand.Actions.none)
                {
                    UserId = userId,
                    FirstName = firstName,
                    LastName = lastName,
                    Locale = language,
                    Email = email
                };

                // On a failed remote call the handler returns while still in its current state and
                // holding the lock, so the user can retry or discard.
                if (!await CommonData.PhysioTecPUT(DbContext, connData, "Add user", command))
                {
                    return;
                }
            }
            else
            {
                var command = new ExerciseModifyUserCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString, UniversalInfrastructure.AbstractLayer.AbstractProcessCommand.Actions.none)
                {
                    UserId = userId,
                    FirstName = firstName,
                    LastName = lastName,
                    Locale = language,
                    Email = email
                };

                if (!await CommonData.PhysioTecPUT(DbContext, connData, "Modify user", command))
                {
                    return;
                }
            }

            // Idle is set before saving, and the local save is wrapped so Notify, unlock and the
            // template reset still run if it throws.
            State = TableOfContentsViewModel.ViewModelState.idle;

            try
            {
                DbContext.SaveChanges(ModificationListener);
            }
            catch (Exception exception)
            {
                CommonData.ErrorMessage(exception);
            }

            Notify();
            Locker?.Unlock();
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        private void UpdateUserAccountCommand_Executed(object sender, DoWorkEventArgs e)
        {
            OnUpdateUserAccountConnect(e.Argument);
        }

        /// <summary>
        /// Releases the lock and goes back to the activation screen; values typed into the form are
        /// not restored.
        /// </summary>
        private void DiscardUpdateUserAccountCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            Locker?.Unlock();
            OnChangeActiveUserAccountConnect(null);
        }

        /// <summary>
        /// Always sends a modify command, since this path is reached for an account that already
        /// exists remotely.
        /// </summary>
        private async void SaveUpdateUserAccountCommand_Executed(object sender, DoWorkEventArgs e)
        {
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);
            if (!NoErrors)
            {
                return;
            }

            var connData = CommonData.GetPhysiotecSettings(DbContext, false);
            if (connData == null) { return; }

            var userId = SelectedUser.EXRCUserId;
            var lastName = SelectedUser.EXRCUserLastName;
            var firstName = SelectedUser.EXRCUserFirstName;
            var email = SelectedUser.EXRCUserEmail;
            var language = CommonData.Language2Locale(SelectedUser.EXRCUserLanguage);

            var command = new ExerciseModifyUserCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType,CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString, UniversalInfrastructure.AbstractLayer.AbstractProcessCommand.Actions.none)
            {
                UserId = userId,
                FirstName = firstName,
                LastName = lastName,
                Locale = language,
                Email = email
            };

            if (!await CommonData.PhysioTecPUT(DbContext, connData, "Modify user", command))
            {
                return;
            }

            State = TableOfContentsViewModel.ViewModelState.idle;

            // The local save follows the remote success, so the stored row and the remote account
            // carry the same values.
            DbContext.SaveChanges(ModificationListener);
            Notify();
            Locker?.Unlock();

            OnChangeActiveUserAccountConnect(null);
        }

        private void ChangeActiveUserAccountCommand_Executed(object sender, DoWorkEventArgs e)
        {
            OnChangeActiveUserAccountConnect(e.Argument);
        }

        /// <summary>
        /// Toggles the remote active flag. A null EXRCIsActive counts as inactive, so it becomes an
        /// activation: null gives isActive false, ActivityNew true, and EXRCIsActive true after
        /// success.
        /// </summary>
        private async void SetActiveUserAccountCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var isActive = SelectedUser.EXRCIsActive ?? false;
            var connData = CommonData.GetPhysiotecSettings(DbContext, false);
            if (connData == null) { return; }

            // Settings are checked before the lock, so a missing configuration returns without
            // holding a lock; after locking, both cancel and remote failure unlock.
            if (IsDocumentLocked()) { return; }

            if (!CommonData.Confirm($"Are you sure you want to {(SelectedUser.EXRCIsActive == true ? "deactivate" : "activate")} this user in Physiotec?", $"Confirm {(SelectedUser.EXRCIsActive == true ? "deactivation" : "activation")}", $"{(SelectedUser.EXRCIsActive == true ? "Deactivate" : "Activate")}", "Cancel"))
            {
                Locker?.Unlock();
                return;
            }

            State = TableOfContentsViewModel.ViewModelState.editing;

            var userId = SelectedUser.EXRCUserId;

            var command = new ExerciseChangeActivityUserCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType,CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString, UniversalInfrastructure.AbstractLayer.AbstractProcessCommand.Actions.none)
            {
                UserId = userId,
                ActivityNew = !isActive
            };

            if (!await CommonData.PhysioTecPUT(DbContext, connData, "Change user activity", command))
            {
                Locker?.Unlock();
                return;
            }

            // The local flag flips only after the remote call succeeds, which keeps a failed
            // request from changing the stored state.
            SelectedUser.EXRCIsActive = !isActive;
            State = TableOfContentsViewModel.ViewModelState.idle;

            DbContext.SaveChanges(ModificationListener);
            Notify();
            Locker?.Unlock();

            OnChangeActiveUserAccountConnect(null);
        }
        #endregion

        #region Pseudo-Functions

        /// <summary>
        /// Display texts are computed from SelectedUser on every read, so they need a selection.
        /// </summary>
        public string ConnectUserName => $"Connect '{SelectedUser.UserName}' to exercises app";

        public string CreateUserAccountName => $"Create New Physiotec user account for '{SelectedUser.UserName}'";

        public string UpdateUserAccountName => $"Update Physiotec user account for '{SelectedUser.UserName}'";

        public string ChangeActiveUserAccountName => $"Physiotec user account for '{SelectedUser.UserName}'";

        /// <summary>
        /// Null and false both read as "Inactive", matching how
        /// SetActiveUserAccountCommand_Executed treats null.
        /// </summary>
        public string ChangeActiveUserState => SelectedUser.EXRCIsActive == true ? "Active" : "Inactive";

        public string ChangeActiveUserCommand => SelectedUser.EXRCIsActive == true ? "Deactivate" : "Activate";

        /// <summary>
        /// Joined with one space: "Ann" and "Lee" give "Ann Lee", and empty parts leave a stray
        /// space.
        /// </summary>
        public string PhUserName => $"{SelectedUser.EXRCUserFirstName} {SelectedUser.EXRCUserLastName}";

        #endregion
    }
}
