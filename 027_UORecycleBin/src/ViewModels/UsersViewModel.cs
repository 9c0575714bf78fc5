/*
 * Maintains the RecycleBinUserParameters table: it lists the existing parameter rows, the active
 * users that have none, and the roles, and it adds, edits or removes parameter rows through a new
 * UniversalCPRContext per operation. It fills the base class hooks: OnRefresh loads the data on a
 * pool thread and hands it to the UI thread, OnAdd and OnEdit prepare the selection and the
 * discard label, and OnSave and OnRemove write the selected entity back by attaching it to a fresh
 * context.
 */
using CustomElements.Commands;
using CustomElements.TemplateSet;
using CustomElements.Validation.Management;
using System;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;
using UO_Recycle_Bin.DbContext;
using UO_Recycle_Bin.Resources;
using UO_Recycle_Bin.ViewModels.AbstractLayer;

namespace UO_Recycle_Bin.ViewModels
{
    public class UsersViewModel : AbstractAssociatedContentViewModel
    {
        /// <summary>
        /// Builds a new template set on every read, so each call resolves the templates through
        /// ResourceHelper again.
        /// </summary>
        protected override StandardTemplateSet TemplateSet => new StandardTemplateSet(viewTemplateKey: "UsersViewTemplate", addTemplateKey: "AddUsersViewTemplate", editTemplateKey: "EditUsersViewTemplate", viewModelUriPath: "Settings/UsersView.xaml", GetViewModelTemplateCallback: ResourceHelper.GetViewModelTemplate);

        public UsersViewModel(IViewModelManager viewModelManager) : base(viewModelManager)
        {         
            // Each instance owns its AddCommand, so the name becomes 'Add User' once per view
            // model.
            AddCommand.Name += " User";

            CurrentTemplate = TemplateSet.ViewTemplate;
            // Not awaited, so the constructor returns while the load is still running and State is
            // busy.
            Refresh(SearchObject);
        }

        #region Virtual Methods
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            Task task = new Task(() =>
            {
                try
                {
                    using (UniversalCPRContext db = new UniversalCPRContext())
                    {
                        // Only users with Status 1 are listed, and the sa and admin accounts are
                        // left out of both users and parameters; the role query excludes only sa.
                        var users = db.Users.Where(item => item.Status == 1 && item.UserName != "sa" &&  item.UserName != "admin").ToList();
                        var userParm = db.RecycleBinUserParameters.Where(item => item.User.UserName != "sa" && item.User.UserName != "admin").OrderBy(item => item.UserName).ToList();
                        // Removes users that already have a parameter row, leaving those that can
                        // still be added; Except compares using the User type's equality, and both
                        // lists come from the same context.
                        users = users.Except(userParm.Select(item => item.User)).ToList();
                        var recycleBinUserRoles = db.RecycleBinUserRoles.Where(item=>item.UserRole != "sa").ToList();

                        // Results are assigned on the UI thread because these are dependency
                        // properties; the call is posted, not waited for, so the task can finish
                        // before the collections change.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Users = new ObservableCollection<User>(users);
                            RecycleBinUserParameters = new ObservableCollection<RecycleBinUserParameter>(userParm);
                            Roles = recycleBinUserRoles;
                        }));
                    }
                }
                catch (Exception exp)
                {
                    // Captured rather than thrown, so that Refresh can show it.
                    exception = exp;
                }
            });
            task.Start();
            await task;
            return exception;
        }

        protected override void OnAdd(Object commandParameter)
        {
            DiscardCommand.Name = "Discard";
            // A new, untracked parameter with IsAvailable set; OnSave inserts it later because the
            // state is then adding.
            SelectedRecycleBinUserParameter = new RecycleBinUserParameter() { IsAvailable = true};
        }
        protected override void OnEdit(Object commandParameter)
        {
            DiscardCommand.Name = "Discard changes";
        }

        protected override void OnRemove(Object commandParameter)
        {
            // Nothing is deleted without a selection or when the user declines;
            // RemoveCommandHandler still refreshes in both cases.
            if (SelectedRecycleBinUserParameter == null) return;

            if (!CommonData.Confirm($"Are you sure you want to remove {SelectedRecycleBinUserParameter.User.UserName} user?", "Remove user"))
                return;

            using (UniversalCPRContext db = new UniversalCPRContext())
            {
                // The selection was loaded by another, already disposed context, so it is attached
                // here before Remove can mark it as deleted.
                db.RecycleBinUserParameters.Attach(SelectedRecycleBinUserParameter);
                db.RecycleBinUserParameters.Remove(SelectedRecycleBinUserParameter);
                db.SaveChanges();
            }
        }

        protected override void OnSave(Object commandParameter, ViewModelState currentState)
        {
            if (SelectedRecycleBinUserParameter == null) return;

             using (UniversalCPRContext db = new UniversalCPRContext())
            {
                
                // Attaching the role first marks it unchanged, so adding or attaching the
                // parameter does not try to insert the role as a new row. A null role makes this
                // throw, and SaveCommandHandler then shows the error and keeps the edit open.
                db.RecycleBinUserRoles.Attach(SelectedRecycleBinUserParameter.RecycleBinUserRole); 

                if (currentState == ViewModelState.adding)
                {
                    // The user is attached for the same reason, so Add inserts only the parameter
                    // row.
                    db.Users.Attach(SelectedRecycleBinUserParameter.User);
                    db.RecycleBinUserParameters.Add(SelectedRecycleBinUserParameter);
                }
                else
                {
                    // Copies the key of the chosen role into RoleId, because marking the entry
                    // Modified writes the parameter's scalar properties.
                    SelectedRecycleBinUserParameter.RoleId = SelectedRecycleBinUserParameter.RecycleBinUserRole.Id;
                    db.RecycleBinUserParameters.Attach(SelectedRecycleBinUserParameter);
                    // Modified marks every scalar property as changed, so SaveChanges updates the
                    // whole row with the values held in the selection.
                    db.Entry(SelectedRecycleBinUserParameter).State = EntityState.Modified;
                }
                db.SaveChanges();
            }
        }     
        #endregion

        #region Custom Dependency Properties

        public static readonly DependencyProperty RecycleBinUserParametersProperty = DependencyProperty.Register(nameof(RecycleBinUserParameters), typeof(ObservableCollection<RecycleBinUserParameter>), typeof(UsersViewModel), new PropertyMetadata());
        public ObservableCollection<RecycleBinUserParameter> RecycleBinUserParameters
        {
            get => (ObservableCollection<RecycleBinUserParameter>)GetValue(RecycleBinUserParametersProperty);
            set => SetValue(RecycleBinUserParametersProperty, value);
        }

        public static readonly DependencyProperty SelectedRecycleBinUserParameterProperty = DependencyProperty.Register(nameof(SelectedRecycleBinUserParameter), typeof(RecycleBinUserParameter), typeof(UsersViewModel), new PropertyMetadata());
        public RecycleBinUserParameter SelectedRecycleBinUserParameter
        {
            get => (RecycleBinUserParameter)GetValue(SelectedRecycleBinUserParameterProperty);
            set => SetValue(SelectedRecycleBinUserParameterProperty, value);
        }

        /// <summary>
        /// Filled by OnRefresh with active users that have no parameter row yet.
        /// </summary>
        public static readonly DependencyProperty UsersProperty = DependencyProperty.Register(nameof(Users), typeof(ObservableCollection<User>), typeof(UsersViewModel), new PropertyMetadata());
        public ObservableCollection<User> Users
        {
            get => (ObservableCollection<User>)GetValue(UsersProperty);
            set => SetValue(UsersProperty, value);
        }

        /// <summary>
        /// Receives the list loaded by OnRefresh; a new list is set on each refresh.
        /// </summary>
        public static readonly DependencyProperty RolesProperty = DependencyProperty.Register(nameof(Roles), typeof(System.Collections.Generic.IEnumerable<RecycleBinUserRole>), typeof(UsersViewModel), new PropertyMetadata());
        public System.Collections.Generic.IEnumerable<RecycleBinUserRole> Roles
        {
            get => (System.Collections.Generic.IEnumerable<RecycleBinUserRole>)GetValue(RolesProperty);
            set => SetValue(RolesProperty, value);
        }

        #endregion
    }
}
