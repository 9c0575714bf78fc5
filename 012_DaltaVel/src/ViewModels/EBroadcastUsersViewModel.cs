/*
 * Manages which existing users hold a broadcast role, as a table-of-contents view model whose view
 * switches between view, add and edit templates from one resource dictionary. Database queries run
 * on background tasks, and their results are handed back to the UI thread through the Dispatcher
 * before any dependency property is set. Adding does not create a user: it gives a role and
 * availability to an existing user who has none. Removing does not delete the user either: it
 * clears those two values, so the user leaves the listed set.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base;
using Client.Base.Models;
using Client.Base.ViewModels.AbstractLayer;
using DaltaVel.Resources;
using System.Data;
using System.Collections.ObjectModel;
using System.Data.Entity;
using CustomElements.Commands;
using Veldenia.Models;
#endregion

namespace DaltaVel.ViewModels
{
    #region Extended

    /// <summary>
    /// Broadcast user - extended
    /// </summary>
    public class EBroadcastUsersViewModel:TableOfContentsViewModel
    {

        #region ViewModel
        /// <summary>
        /// Clears the previous pick first so a save cannot use a user from an older list, then
        /// loads the candidate users and roles without blocking the caller.
        /// </summary>
        private void RefreshUoUsers()
        {
            SelectedUoUser = null;
            var t= new Task(()=>PopulateUoUsers());
            t.Start();
        }


        #endregion

        #region Not Overriden
        /// <summary>
        /// The template keys must be set before the view template is resolved and before the first
        /// refresh, which loads the listed users.
        /// </summary>
        public  EBroadcastUsersViewModel(Window ownerWindow,
            Client.Base.ViewModels.ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "Settings/EBroadcastUsersView.xaml";
            ViewTemplate = "EBroadcastUsersViewTemplate";
            AddTemplate = "EBroadcastAddUsersViewTemplate";
            EditTemplate = "EBroadcastEditUsersViewTemplate";
            
            AddCommand.Name += " User";
            
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            Refresh(SearchObject);

            InvolveModificationListener();
            // Listens for modifications under the key "Broadcasts-User".
            StartModificationListener("Broadcasts-User");
            
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            // The selected name is captured before reloading, so the same user can be selected
            // again by name in the new list, or the selection becomes null if that name is gone.
            var userName = SelectedUser == null ? string.Empty : SelectedUser.UserName;
            
            
            var t=new Task(() =>
            {
                // Lists only users that have a role, leaving out the "sa" and "admin" accounts.
                var users = DbContext.Users.Where(user => user.EMUserRoleId != null && user.UserName != "sa" && user.UserName != "admin").ToList();
                // Users is a dependency property and must be set on the UI thread. The task
                // therefore finishes once this update is queued, not once it has run.
                Dispatcher.BeginInvoke(new Action<IEnumerable<User>>(userList =>
                {
                    this.Users = new ObservableCollection<User>(userList);
                    SelectedUser = this.Users.FirstOrDefault(user => user.UserName == userName);
                }), users);
            });
            t.Start();
            // A failing query surfaces through the await and is returned to the caller instead of
            // being thrown.
            try
            {
                await t;
            }
            catch (Exception ex)
            {
                return ex;
            }
            return null;
        }

        protected override void OnAdd(object commandParameter)
        {
            State = ViewModelState.adding;
            ((NamedModelCommand)DiscardCommand).Name = "Discard";

            RefreshUoUsers();
            // This new, unsaved user only holds the role and availability chosen in the add form.
            // OnSave copies these values onto the picked existing user.
            SelectedUser=new User
            {
                EMIsAvailable =true
            };
           
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, AddTemplate);
            
        }

        protected override void OnEdit(object commandParameter)
        {
            State = ViewModelState.editing;
            ((NamedModelCommand)DiscardCommand).Name = "Discard changes";
            // The edit form needs the role list, which is loaded together with the candidate
            // users.
            RefreshUoUsers();
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, EditTemplate);
        }
        protected override void OnRemove(object commandParameter)
        {
            if (!CommonData.Confirm("Are you sure you want to remove " + SelectedUser.UserName + " user?", "Remove user"))
            {
                return;
            }

            var user = DbContext.Users.FirstOrDefault(item => item.UserName == SelectedUser.UserName);
            if (user == null) return;

            // With its role id cleared, the user no longer passes the filter in OnRefresh. The row
            // is kept in the database.
            user.EMUserRoleId = null;
            user.EMIsAvailable = false;

            DbContext.SaveChanges();
            Notify(true);

            
        }
        protected override void OnSave(object commandParameter, ViewModelState currentState)
        {
            if (currentState == ViewModelState.adding)
            {
                // If no candidate is picked, or the picked name is no longer in the database, the
                // method returns before saving. The add template then stays shown.
                if (SelectedUoUser == null) return;
                var user = DbContext.Users.FirstOrDefault(item => item.UserName == SelectedUoUser.UserName);
                if (user == null) return;
                user.EMUserRoleId = SelectedUser.EMUserRoleId;
                user.EMIsAvailable = SelectedUser.EMIsAvailable;


            }
            // When editing, SelectedUser is an entity loaded by this same context in OnRefresh, so
            // changes bound to it are saved here without being copied.
            DbContext.SaveChanges();
            Notify(true);

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
        protected override void OnDiscard(object commandParameter)
        {
            // Unlock
            if (Locker != null) Locker.Unlock();
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        /// <summary>
        /// Runs the edit path directly with the command's argument.
        /// </summary>
        protected override void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            var userCopy = SelectedUser;
            State = ViewModelState.editing;
            OnEdit(e.Argument);
        }
        #endregion

        #region Dependency properties

        /// <summary>
        /// Registered with no metadata, so the default value is null and there is no change
        /// callback. Each refresh replaces the whole collection.
        /// </summary>
        public static readonly DependencyProperty UsersProperty = DependencyProperty.Register("Users", typeof(ObservableCollection<User>),
            typeof(EBroadcastUsersViewModel), null);

        public ObservableCollection<User> Users
        {
            get { return (ObservableCollection<User>)GetValue(UsersProperty); }
            set { SetValue(UsersProperty, value); }
        }

        public static readonly DependencyProperty SelectedUserProperty = DependencyProperty.Register("SelectedUser", typeof(User),
            typeof(EBroadcastUsersViewModel), null);

        public User SelectedUser
        {
            get { return (User)GetValue(SelectedUserProperty); }
            set { SetValue(SelectedUserProperty, value); }
        }

        /// <summary>
        /// These are the candidate users for the add form, filled by PopulateUoUsers.
        /// </summary>
        public static readonly DependencyProperty UoUsersProperty = DependencyProperty.Register("UoUsers", typeof(ObservableCollection<User>),
            typeof(EBroadcastUsersViewModel), null);
        public ObservableCollection<User> UoUsers
        {
            get { return (ObservableCollection<User>)GetValue(UoUsersProperty); }
            set { SetValue(UoUsersProperty, value); }
        }

        public static readonly DependencyProperty SelectedUoUserProperty = DependencyProperty.Register("SelectedUoUser", typeof(User),
            typeof(EBroadcastUsersViewModel), null);

        public User SelectedUoUser
        {
            get { return (User)GetValue(SelectedUoUserProperty); }
            set { SetValue(SelectedUoUserProperty, value); }
        }
        
        /// <summary>
        /// Holds anonymous objects exposing Id and UserRole, so bindings must use those property
        /// names.
        /// </summary>
        public static readonly DependencyProperty RolesProperty = DependencyProperty.Register("Roles", typeof(IEnumerable<object>),
            typeof(EBroadcastUsersViewModel), null);

        public IEnumerable<object> Roles
        {
            get { return (IEnumerable<object>)GetValue(RolesProperty); }
            set { SetValue(RolesProperty, value); }
        }

        #endregion

        private void PopulateUoUsers()
        {
            // This runs on a worker thread while the view model's own context may be in use on
            // the UI thread (save, remove, refresh), so the queries use a context of their own. It
            // is not disposed, so the listed users can still load their linked data.
            var dbContext = new UniversalCPRContext();
            // Candidates are users with status 1 and no role, sorted by user name.
            var activeUsers = dbContext.Users.Where(user => user.EM_UserRole == null &&  user.Status == 1).OrderBy(item => item.UserName).ToList();

            // Only the id and the role name are loaded, and the "sa" role is left out.
            var roleList = dbContext.EM_UserRole.Where(role => role.UserRole != "sa").Select(item => new {item.Id, item.UserRole}).ToList();
            Dispatcher.BeginInvoke(new Action<IEnumerable<User>,IEnumerable<object>>((userList, uoRoleList) =>
            {
                
                UoUsers = new ObservableCollection<User>(userList);
                Roles = uoRoleList;
            }), activeUsers, roleList);
        }

        /// <summary>
        /// Does the same assignments without a Dispatcher, so it must be called on the UI thread.
        /// </summary>
        private void PopulateUoUsers(IEnumerable<User> userList,IEnumerable<object> uoRoleList)
        {

            UoUsers = new ObservableCollection<User>(userList);
            Roles = uoRoleList;
        }
       
    }
    #endregion
}
