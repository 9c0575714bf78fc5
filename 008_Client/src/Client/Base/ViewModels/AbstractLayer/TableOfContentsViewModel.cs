/*
 * Base view model for a list screen with a searchable data grid and add, edit, remove, save,
 * discard and review commands, which derived view models fill in through the virtual On* hooks.
 * Command handlers move State between idle, busy, adding and editing, swap ModelTemplate between
 * the view, add and edit templates, and end by calling Refresh, which rebuilds DbContext and runs
 * OnRefresh with the current SearchObject. A Locker and a ModificationListener talk to the
 * selected database server on background tasks; their errors are logged and retried after a
 * configured delay on the dispatcher, and modifications reported by other clients trigger a
 * refresh while idle. Column visibility and order of MainDataGrid are loaded per user, view-model
 * type and template sign when the grid is assigned, and saved again on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Client.Base.Converters;
using Client.Base.Dialogs;
using Client.Base.Models;
using Client.Base.Resources;
using Client.Base.Utils;
using CustomElements.Commands;
using CustomElements.Validation.Management;
using GeneralLogInfrastructure;
using UniversalCommunications;
using UniversalCommunications.Errors;
using UniversalCommunications.Locking;
using UniversalCommunications.Notifications;

namespace Client.Base.ViewModels.AbstractLayer
{
    public abstract class TableOfContentsViewModel : AbstractViewModel
    {
        #region Enumerations

        /// <summary>
        /// Drives command enabling and whether incoming modifications refresh the grid; Refresh
        /// sets busy while loading and always returns to idle in its finally block.
        /// </summary>
        public enum ViewModelState { idle, busy, adding, editing }

        #endregion Enumerations

        #region Fields

        /// <summary>
        /// Filled by Refresh from the trimmed search text, for example a search of "  abc " gives
        /// "Search results for 'abc'".
        /// </summary>
        protected string SearchResultText;
        private string _searchNoResultText;
        /// <summary>
        /// Backing fields for Locker and ModificationListener; Dispose clears them directly instead
        /// of through the setters.
        /// </summary>
        private Locker _locker;
        private ModificationListener _modificationListener;
        /// <summary>
        /// Backing field for GeneralLogCategory, whose setter also derives LogAction.
        /// </summary>
        private GeneralLogManager.LogCategories _generalLogCategory;

        /// <summary>
        /// Created in LoadDataGridConfig; while it is null, GetDataGridColumns returns an empty
        /// list and SaveDataGridConfig does nothing.
        /// </summary>
        private DataGridConfiguration _dataGridConfig;

        #endregion Fields

        #region Dependency Property

        /// <summary>
        /// Identifies the SearchWatermarkText dependency property..
        /// </summary>
        public static readonly DependencyProperty SearchWatermarkTextProperty = DependencyProperty.Register(nameof(SearchWatermarkText), typeof(string), typeof(TableOfContentsViewModel));

        /// <summary>
        /// Identifies the SearchObject dependency property..
        /// </summary>
        public static readonly DependencyProperty SearchObjectProperty = DependencyProperty.Register(nameof(SearchObject), typeof(object), typeof(TableOfContentsViewModel));

        /// <summary>
        /// Identifies the State dependency property..
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(nameof(State), typeof(ViewModelState), typeof(TableOfContentsViewModel), new PropertyMetadata(ViewModelState.idle));

        /// <summary>
        /// Identifies the SearchHeader dependency property..
        /// </summary>
        public static readonly DependencyProperty SearchHeaderProperty = DependencyProperty.Register(nameof(SearchHeader), typeof(string), typeof(TableOfContentsViewModel));

        /// <summary>
        /// Identifies the MainDataGrid dependency property.
        /// </summary>
        public static readonly DependencyProperty MainDataGridProperty = DependencyProperty.Register(nameof(MainDataGrid), typeof(DataGrid), typeof(TableOfContentsViewModel), new PropertyMetadata((d, e) =>
        {
            // Runs whenever MainDataGrid changes; a null or non-DataGrid new value is ignored,
            // otherwise the stored column layout is applied to the new grid.
            if (d is not TableOfContentsViewModel viewModel)
            {
                return;
            }

            if (e.NewValue is not DataGrid)
            {
                return;
            }

            viewModel.LoadDataGridConfig();
        }));

        /// <summary>
        /// Identifies the ExcludedDataGridConfigMemberPathList dependency property.
        /// </summary>
        public static readonly DependencyProperty ExcludedDataGridConfigMemberPathListProperty = DependencyProperty.Register(nameof(ExcludedDataGridConfigMemberPathList), typeof(List<string>), typeof(TableOfContentsViewModel));

        #endregion Dependency Property

        #region Events

        /// <summary>
        /// An event that represents the notification that the TableOfContents has been loaded.
        /// </summary>
        public event EventHandler Loaded;

        #endregion Events

        #region Properties


        public string SearchWatermarkText
        {
            get => (string)GetValue(SearchWatermarkTextProperty);
            set => SetValue(SearchWatermarkTextProperty, value);
        }

        /// <summary>
        /// Past-tense verb for the current log category, set only by the GeneralLogCategory setter.
        /// </summary>
        protected string LogAction { get; private set; }

        protected GeneralLogManager.LogCategories GeneralLogCategory
        {
            get => _generalLogCategory;
            // Maps each listed category to a verb, for example Edit gives "modified" and None
            // gives an empty string; a category not listed here leaves LogAction at its previous
            // value.
            set
            {
                _generalLogCategory = value;
                if (_generalLogCategory == GeneralLogManager.LogCategories.Add)
                {
                    LogAction = "created";
                }

                if (_generalLogCategory == GeneralLogManager.LogCategories.Edit)
                {
                    LogAction = "modified";
                }

                if (_generalLogCategory == GeneralLogManager.LogCategories.Delete)
                {
                    LogAction = "deleted";
                }

                if (_generalLogCategory == GeneralLogManager.LogCategories.ReActivate)
                {
                    LogAction = "submitted";
                }

                if (_generalLogCategory == GeneralLogManager.LogCategories.Restore)
                {
                    LogAction = "restored";
                }

                if (_generalLogCategory == GeneralLogManager.LogCategories.Review)
                {
                    LogAction = "read";
                }

                if (_generalLogCategory == GeneralLogManager.LogCategories.PollRequest)
                {
                    LogAction = "poll request";
                }

                if (_generalLogCategory == GeneralLogManager.LogCategories.None)
                {
                    LogAction = string.Empty;
                }
            }
        }

        /// <summary>
        /// Plain flag with no behaviour in this class; it defaults to true.
        /// </summary>
        public bool Searchable { get; set; } = true;

        public object SearchObject
        {
            get => GetValue(SearchObjectProperty);
            set => SetValue(SearchObjectProperty, value);
        }

        #region ViewModel

        public ViewModelState State
        {
            get => (ViewModelState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        #endregion ViewModel

        #region DataGrid

        public string SearchHeader
        {
            get => (string)GetValue(SearchHeaderProperty);
            set => SetValue(SearchHeaderProperty, value);
        }
        
        public DataGrid MainDataGrid
        {
            get => GetValue(MainDataGridProperty) as DataGrid;
            set => SetValue(MainDataGridProperty, value);
        }

        #region Lock and Modification

        /// <summary>
        /// Swapping the locker moves the VerificationErrorFound handler from the old instance to
        /// the new one, so a replaced locker never keeps calling back into this view model.
        /// </summary>
        public Locker Locker
        {
            get => _locker;
            set
            {
                if (_locker != null)
                {
                    _locker.VerificationErrorFound -= Locker_VerificationErrorFound;
                }

                _locker = value;

                if (_locker != null)
                {
                    _locker.VerificationErrorFound += Locker_VerificationErrorFound;
                }
            }
        }

        /// <summary>
        /// Same handler swap as Locker, for both VerificationErrorFound and ModificationFound;
        /// assigning here is what wires modifications from other clients to OnObjectChanged.
        /// </summary>
        public ModificationListener ModificationListener
        {
            get => _modificationListener;
            set
            {
                if (_modificationListener != null)
                {
                    _modificationListener.VerificationErrorFound -= ModificationListener_VerificationErrorFound;
                    _modificationListener.ModificationFound -= ModificationListener_ModificationFound;
                }

                _modificationListener = value;

                if (_modificationListener != null)
                {
                    _modificationListener.VerificationErrorFound += ModificationListener_VerificationErrorFound;
                    _modificationListener.ModificationFound += ModificationListener_ModificationFound;
                }
            }
        }

        #endregion Lock and Modification

        #region Command Execution

        /// <summary>
        /// Built with the instance, so CommonData.User and CommonData.SelectedDbDescription must
        /// already be set when a derived view model is constructed.
        /// </summary>
        protected readonly GeneralLogManager LogManager = new GeneralLogManager(CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString, CommonData.SelectedDbDescription.ServerMachineName);
        /// <summary>
        /// Replaced wholesale by ResetDbContext before every refresh, so callers should not hold on
        /// to an earlier instance.
        /// </summary>
        public UniversalCPRContext DbContext { get; private set; } = new UniversalCPRContext();
        public NamedModelCommand AddCommand { get; } = new() { Name = "Add" };
        public NamedModelCommand EditCommand { get; } = new() { Name = "Edit" };

        public IconModelCommand RemoveCommand { get; } = new()
        {
            Name = "Remove",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/DarkBlue/delete-dark-blue.png",
                UriKind.Relative))
        };

        public IconModelCommand SaveCommand { get; } = new()
        {
            Name = "Save",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/save-blue.png",
                UriKind.Relative))
        };

        public IconModelCommand DiscardCommand { get; } = new()
        {
            Name = "Discard",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/delete-blue.png",
                UriKind.Relative))
        };

        public NamedModelCommand ReviewCommand { get; } = new() { Name = "Review" };
        /// <summary>
        /// Unlike the other commands this one has a public setter; a replacement command does not
        /// get SearchCommandHandler attached.
        /// </summary>
        public ModelCommand SearchCommand { get; set; } = new();

        /// <summary>
        /// The empty name leaves the command shown by its column icon only.
        /// </summary>
        public IconModelCommand DataGridConfigCommand { get; } = new()
        {
            Name = "",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/DarkBlue/columns-dark-blue.png",
                UriKind.Relative))
        };

        #endregion Command Execution

        /// <summary>
        /// Represents excluded datagrid columns (for the currently bound model) during the DataGridConfigDialog loading
        /// </summary>
        public List<string> ExcludedDataGridConfigMemberPathList
        {
            get => (List<string>)GetValue(ExcludedDataGridConfigMemberPathListProperty);
            set => SetValue(ExcludedDataGridConfigMemberPathListProperty, value);
        }

        #endregion DataGrid

        /// <summary>
        /// Supplies ViewTemplateAddress for every template swap; Dispose sets it to null.
        /// </summary>
        public ITableOfContentViewModelManager TableOfContentViewModelManager { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Handlers are attached once here; the command objects are get-only, so these
        /// subscriptions last for the view model's lifetime.
        /// </summary>
        protected TableOfContentsViewModel(Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow)
        {
            // View model manager
            TableOfContentViewModelManager = tableOfContentViewModelViewManager;

            // Commands
            AddCommand.Executed += AddCommandHandler;
            EditCommand.Executed += EditCommand_Execute;
            RemoveCommand.Executed += RemoveCommandHandler;
            SaveCommand.Executed += SaveCommandHandler;
            DiscardCommand.Executed += DiscardCommandHandler;
            ReviewCommand.Executed += ReviewCommand_Execute;
            SearchCommand.Executed += SearchCommandHandler;
            DataGridConfigCommand.Executed += DataGridConfigCommandOnExecuted;


            #region Bindings

            // Add enabling follows State through a converter that receives the idle state name as
            // its parameter.
            BindingOperations.SetBinding(AddCommand, ModelCommand.IsEnabledProperty,
                new Binding(nameof(State))
                {
                    Source = this,
                    Converter = new TableOfContentsModelStateToBooleanConverter(),
                    ConverterParameter = ViewModelState.idle.ToString()
                });

            // Save is enabled exactly while NoErrors is true, matching the check
            // SaveCommandHandler repeats after validating.
            BindingOperations.SetBinding(SaveCommand, ModelCommand.IsEnabledProperty,
                new Binding(nameof(NoErrors))
                {
                    Source = this
                });

            #endregion Bindings
        }

        #endregion Constructors

        #region Methods

        protected virtual void OnLoaded()
        {
            Loaded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Changes reported by other clients reload the grid only while idle, so an add, edit or
        /// running load is not overwritten.
        /// </summary>
        protected virtual void OnObjectChanged(NotificationCommand command)
        {
            if (State == ViewModelState.idle)
            {
                Refresh(SearchObject);
            }
        }

        /// <summary>
        /// Callers do not await this method, so it returns to them at the first await while the
        /// load continues.
        /// </summary>
        protected async Task Refresh(object search = null)
        {
            State = ViewModelState.busy;
            // A non-string search object is turned into text with ToString and null becomes an
            // empty string before trimming.
            var s = (search as string ?? search?.ToString() ?? string.Empty).TrimStart().TrimEnd();
            SearchResultText = $"Search results for '{s}'";
            _searchNoResultText = $"No results found for '{s}'";
            try
            {
                // A fresh context is created before OnRefresh so each load sees current database
                // values rather than cached entities.
                ResetDbContext();
                var task = OnRefresh(search);

                await task;
                if (task.Result != null)
                {
                    // An InvalidOperationException thrown from a method named Open is dropped
                    // without a message; any other returned exception is shown.
                    if (task.Result is not InvalidOperationException ||
                        task.Result.TargetSite?.Name != "Open"
                        )
                    {
                        CommonData.ErrorMessage(task.Result, "Retrieving Data Error");
                    }
                }
            }
            catch (Exception exception)
            {
                // Covers exceptions thrown by OnRefresh itself rather than returned through its
                // result.
                CommonData.ErrorMessage(exception, "Refresh Data Error");
            }
            finally
            {
                State = ViewModelState.idle;
            }
        }

        /// <summary>
        /// Disposal failures of the old context are swallowed; the finally block guarantees a new
        /// context either way.
        /// </summary>
        protected virtual void ResetDbContext()
        {
            try
            {
                DbContext.DisposeAfterOperation();
            }
            catch
            {
                // ignored
            }
            finally
            {
                DbContext = new UniversalCPRContext();
            }
        }

        /// <summary>
        /// Grid layout is saved first while MainDataGrid and _dataGridConfig still exist; because
        /// one try covers every step, an exception stops the remaining cleanup silently.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                SaveDataGridConfig();
                base.Dispose();
                TableOfContentViewModelManager = null;
                if (!DbContext.Disposing)
                {
                    DbContext.Dispose();
                }

                LogManager.Dispose();

                if (Locker != null)
                {
                    // The handler is removed before Unlock so that an error raised while unlocking
                    // does not start the retry loop.
                    Locker.VerificationErrorFound -= Locker_VerificationErrorFound;
                    Locker.Unlock();
                    _locker = null;
                }

                if (_modificationListener != null)
                {
                    _modificationListener.StopListening();
                    _modificationListener = null;
                }
            }
            catch
            {
                // ignored
            }
        }

        #region Modification (Notification) and Locking

        /// <summary>
        /// Creates the modification listener for the selected database server.
        /// </summary>
        protected virtual void InvolveModificationListener()
        {
            // Assigning through the property attaches both listener handlers; the server comes
            // from the selected database description and the numeric arguments are passed to the
            // listener unchanged.
            ModificationListener = new ModificationListener(CommonData.SelectedDbDescription.ServerMachineName, 48661, 2000, 0);
        }

        /// <summary>
        /// Stops any current listening, then starts again on a thread-pool task with a new random
        /// modifier id; a returned error is re-raised as VerificationErrorFound, which schedules a
        /// retry.
        /// </summary>
        protected virtual void StartModificationListener(string objectId)
        {
            _modificationListener?.StopListening();
            var task = new Task(() =>
            {
                var error = _modificationListener?.StartListening(
                    Guid.NewGuid().ToString(),
                    objectId,
                    Environment.MachineName,
                    CommonData.User.UserName,
                    CommonData.AppId
                    );
                if (error != null)
                {
                    _modificationListener?.RaiseVerificationErrorFound(error);
                }
            });
            task.Start();
        }

        /// <summary>
        /// Same as the previous overload, but the caller chooses the modifier id.
        /// </summary>
        protected virtual void StartModificationListener(string modifierId, string objectId)
        {
            _modificationListener?.StopListening();
            var task = new Task(() =>
            {
                var error = _modificationListener?.StartListening(
                    modifierId,
                    objectId,
                    Environment.MachineName,
                    CommonData.User.UserName,
                    CommonData.AppId
                    );
                if (error != null)
                {
                    _modificationListener?.RaiseVerificationErrorFound(error);
                }
            });
            task.Start();
        }

        // Override this function if your _modificationListener should listen other objects than your context's root entity 
        protected virtual void StartModificationListener(NotificationCommand command)
        {
            // Restarts listening from a complete notification command; the error handler uses this
            // overload to resume with the listener's last command.
            _modificationListener?.StopListening();
            var task = new Task(() =>
            {
                var error = _modificationListener?.StartListening(command);
                if (error != null)
                {
                    _modificationListener?.RaiseVerificationErrorFound(error);
                }
            });
            task.Start();
        }

        /// <summary>
        /// Sends the command to other clients off the UI thread; failures go through the same
        /// verification error path as listening.
        /// </summary>
        protected virtual void Notify(NotificationCommand command)
        {
            var task = new Task(() =>
            {
                var error = _modificationListener?.Notify(command);
                if (error != null)
                {
                    _modificationListener?.RaiseVerificationErrorFound(error);
                }
            });
            task.Start();
        }

        /// <summary>
        /// Resends the listener's stored internal command; the flag is passed straight to
        /// NotifyByInternalNotificationCommand.
        /// </summary>
        protected virtual void Notify(bool checkInternalCommand = true)
        {
            var task = new Task(() =>
            {
                var error = _modificationListener?.NotifyByInternalNotificationCommand(checkInternalCommand);
                if (error != null)
                {
                    _modificationListener?.RaiseVerificationErrorFound(error);
                }
            });
            task.Start();
        }

        /// <summary>
        /// The caller must assign the result to Locker for verification errors to reach this view
        /// model.
        /// </summary>
        public static Locker CreateLocker()
        {
            return new Locker(CommonData.SelectedDbDescription.ServerMachineName, 48662, 5000, 0);
        }

        /// <summary>
        /// Each call uses a fresh random id. Returns null when locker is null or locking succeeds.
        /// With messageIfError false the error is returned without any message; otherwise a
        /// LockingException shows who holds the object and any other error is shown as a channel
        /// error.
        /// </summary>
        public static Exception Lock(Locker locker, string objectId, bool messageIfError = true)
        {
            var error = locker?.Lock(
                Guid.NewGuid().ToString(),
                objectId,
                Environment.MachineName,
                CommonData.User.UserName,
                CommonData.AppId
            );

            if (!messageIfError || error == null)
            {
                return error;
            }

            if (error is LockingException lockingException)
            {
                var response = lockingException.ResponseCommand;
                CommonData.WarningMessage(
                    $"Object is locked: Machine Name = {response.ClientMachineName}, User Name = {response.UserName}, AppId = {response.AppId}, ObjectId = {response.ObjectId}",
                    "Locking Channel:");
            }
            else
            {
                CommonData.ErrorMessage(error, "Locking Channel Error:");
            }

            return error;
        }

        private void Locker_VerificationErrorFound(object sender, ErrorEventArgs e)
        {
            // Events can still arrive from background work after Dispose, so they are ignored
            // here.
            if (IsDisposed)
            {
                return;
            }

            var error = e.GetException();
            // A lock held by another client only produces a warning with the holder's machine,
            // user and app; there is no retry for it.
            if (error is LockingException lockingException)
            {
                var response = lockingException.ResponseCommand;
                CommonData.WarningMessage(
                    $"Object is locked: Machine Name = {response.ClientMachineName}, User Name = {response.UserName}, AppId = {response.AppId}, ObjectId = {response.ObjectId}",
                    "Locking Channel:");
            }
            else
            {
                LockerErrorsProcessing(sender as Locker, error);
            }
        }

        /// <summary>
        /// Releases the lock, logs the error, then waits DelayAfterLockingError seconds on a
        /// background task, for example 3 gives a 3000 ms sleep, before trying to lock again on the
        /// dispatcher.
        /// </summary>
        private void LockerErrorsProcessing(Locker processableLocker, Exception error)
        {
            processableLocker?.Unlock();
            ErrorLog.RegisterApplicationError(
                System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name,
                GetType().Name, "Locker", error);
            var task = new Task(locker =>
            {
                var currentLocker = locker as Locker;
                // Once Dispose has cleared _locker, the retry is abandoned before sleeping.
                if (_locker == null)
                {
                    return;
                }

                Thread.Sleep(ConfigurationHelper.DelayAfterLockingError * 1000);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    // A failed relock calls this method again, so the cycle repeats after each
                    // delay until locking succeeds or the view model is disposed.
                    var newError = processableLocker?.LockByInternalLockCommand();
                    if (newError != null)
                    {
                        LockerErrorsProcessing(currentLocker, newError);
                    }
                }));
            }, processableLocker);
            task.Start();
        }

        private void ModificationListener_VerificationErrorFound(object sender, ErrorEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            // Listening is stopped at once, then restarted after DelayAfterNotificationsError
            // seconds with the same notification command unless the view model was disposed in the
            // meantime.
            var listener = sender as ModificationListener;
            listener?.StopListening();

            ErrorLog.RegisterApplicationError(
                System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name,
                GetType().Name, "ModificationListener", e.GetException());
            var task = new Task(modificationListener =>
            {
                var mListener = modificationListener as ModificationListener;
                if (mListener == null)
                {
                    return;
                }

                Thread.Sleep(ConfigurationHelper.DelayAfterNotificationsError * 1000);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!IsDisposed)
                    {
                        StartModificationListener(mListener.NotificationCommand);
                    }
                }));
            }, listener);
            task.Start();
        }

        private void ModificationListener_ModificationFound(object s, ModificationEventArgs e)
        {
            // Invoke blocks the listener thread until OnObjectChanged has run on the UI thread.
            Dispatcher.Invoke(() => OnObjectChanged(e.ModifierCommand));
        }

        #endregion Modification (Notification) and Locking

        #region Command Handlers

        /// <summary>
        /// State is set to adding before OnAdd so the hook and the bound Add enabling see the new
        /// state; the add template is then loaded.
        /// </summary>
        protected virtual void AddCommandHandler(object sender, DoWorkEventArgs e)
        {
            GeneralLogCategory = GeneralLogManager.LogCategories.Add;
            State = ViewModelState.adding;
            OnAdd(e.Argument);
            ModelTemplate = ResourceHelper.GetViewModelTemplate(
                TableOfContentViewModelManager.ViewTemplateAddress,
                TemplatesResourceDictionary, AddTemplate);
        }

        protected virtual void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            // Editing needs the selected item; a null argument leaves the state and template
            // unchanged.
            if (e.Argument == null)
            {
                return;
            }

            GeneralLogCategory = GeneralLogManager.LogCategories.Edit;
            State = ViewModelState.editing;
            OnEdit(e.Argument);
            // The edit template is swapped only when both names are set, otherwise the current
            // template stays.
            if (!string.IsNullOrEmpty(TemplatesResourceDictionary) &&
                !string.IsNullOrEmpty(EditTemplate))
            {
                ModelTemplate = ResourceHelper.GetViewModelTemplate(TableOfContentViewModelManager.ViewTemplateAddress,
                    TemplatesResourceDictionary,
                    EditTemplate);
            }
        }

        protected virtual void ReviewCommand_Execute(object sender, DoWorkEventArgs e)
        {
        }

        protected virtual void RemoveCommandHandler(object sender, DoWorkEventArgs e)
        {
            GeneralLogCategory = GeneralLogManager.LogCategories.Delete;

            try
            {
                // Confirmation is asked only when a derived class set ConfirmationItemName; with
                // no name the item is removed without asking.
                if (!string.IsNullOrEmpty(ConfirmationItemName))
                {
                    var confirmation = CommonData.Confirm(
                        $"Are you sure you want to delete this {ConfirmationItemName}?",
                        $"Delete {ConfirmationItemName}");
                    if (!confirmation)
                    {
                        // Even on cancel the finally block still runs Refresh, which leaves State
                        // idle.
                        return;
                    }
                }

                State = ViewModelState.busy;
                OnRemove(e.Argument);
                Locker?.Unlock();
            }
            catch (Exception exception)
            {
                // Errors from OnRemove are shown, and Refresh still runs afterwards.
                CommonData.ErrorMessage(exception);
            }
            finally
            {
                Refresh(SearchObject);
            }
        }

        protected virtual void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            // OwnerWindow must implement IValidationGroupContainer or the cast throws; validation
            // updates NoErrors, which is checked next.
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);
            if (!NoErrors)
            {
                return;
            }

            // The pre-busy state lets OnSave tell an add from an edit and is restored if saving
            // throws, leaving the form open.
            var currentState = State;
            State = ViewModelState.busy;
            try
            {
                OnSave(e.Argument, currentState);
                Locker?.Unlock();
                ModelTemplate =
                    ResourceHelper.GetViewModelTemplate(TableOfContentViewModelManager.ViewTemplateAddress,
                        TemplatesResourceDictionary,
                        ViewTemplate);
                // Refresh sets State back to idle once the reload ends.
                Refresh(SearchObject);
            }
            catch (Exception exception)
            {
                State = currentState;
                CommonData.ErrorMessage(exception);
            }
        }
        /// <summary>
        /// Set by derived view models: the item name used in the delete confirmation and the
        /// resource dictionary and keys of the view, add and edit templates.
        /// </summary>
        protected string ConfirmationItemName;
        protected string TemplatesResourceDictionary;

        protected string ViewTemplate;
        protected string AddTemplate;
        protected string EditTemplate;

        protected virtual void DiscardCommandHandler(object sender, DoWorkEventArgs e)
        {
            OnDiscard(e.Argument);
            Locker?.Unlock();
            // The null check keeps discard from throwing after Dispose has cleared the manager.
            if (TableOfContentViewModelManager != null)
            {
                ModelTemplate =
                    ResourceHelper.GetViewModelTemplate(TableOfContentViewModelManager.ViewTemplateAddress,
                        TemplatesResourceDictionary,
                        ViewTemplate);
            }

            Refresh(SearchObject);
        }

        private void SearchCommandHandler(object sender, DoWorkEventArgs e)
        {
            // SearchObject is assigned before OnSearch, so the event args carry the old value
            // alongside the now-current one.
            var oldValue = SearchObject;
            SearchObject = e.Argument;
            OnSearch(new DependencyPropertyChangedEventArgs(SearchObjectProperty, oldValue, e.Argument));
        }

        /// <summary>
        /// Handles the DataGridConfigCommand event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridConfigCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            if (MainDataGrid == null)
            {
                return;
            }

            // The dialog gets only columns that may be hidden, leaving out excluded names and
            // numeric or date columns.
            var columns = GetDataGridColumns(false);
            if (!columns.Any())
            {
                CommonData.PromptMessage("No available columns for configuration.", "Prompt");
                return;
            }

            var configDialog = new DataGridConfigDialog
            {
                Owner = OwnerWindow,
                Columns = new ObservableCollection<DataGridColumnInfo>(columns)
            };

            var selectedDialogResult = configDialog.ShowDialog();
            if (selectedDialogResult != true)
            {
                return;
            }

            // Apply changes to visibility
            foreach (var columnInfo in configDialog.Columns.ToList())
            {
                // Columns are matched by their string header; only visibility is applied here,
                // while the current display order is saved later by SaveDataGridConfig.
                var column = MainDataGrid.Columns.FirstOrDefault(c =>
                    c.Header is string columnHeader &&
                    columnHeader == columnInfo.Name);

                if (column == null)
                {
                    continue;
                }
                
                var newVisibility = columnInfo.Visible ? Visibility.Visible : Visibility.Collapsed;
                if (column.Visibility != newVisibility)
                {
                    column.Visibility = newVisibility;
                }
            }
        }


        #endregion Command Handlers

        #region Abstraction

        /// <summary>
        /// Call it to setup current ViewModel datagrid to your previous searchObject refreshing the grid, but to refresh,
        /// your ViewModel should override OnRefresh or OnSearch to restore its DataGrid's search content from the search object.
        /// </summary>
        /// <param name="search"></param>
        protected virtual async Task<Exception> OnRefresh(object search)
        {
            // Default load runs an empty task and reports no error; derived classes return an
            // exception instead of throwing so Refresh can decide whether to show it.
            Exception exception = null;
            var task = new Task(() => { });
            task.Start();
            await task;
            return exception;
        }

        protected virtual void OnAdd(object commandParameter)
        {
        }

        protected virtual void OnEdit(object commandParameter)
        {
        }

        protected virtual void OnRemove(object commandParameter)
        {
        }

        protected virtual void OnSave(object commandParameter, ViewModelState currentState)
        {
        }

        protected virtual void OnDiscard(object commandParameter)
        {
        }

        protected virtual void OnSearch(DependencyPropertyChangedEventArgs e)
        {
            // True right after SearchCommandHandler's assignment, so a search command refreshes
            // with the new value.
            if (Equals(e.NewValue, SearchObject))
            {
                Refresh(SearchObject);
            }
        }

        #endregion Abstraction

        #region Helper Functions

        /// <summary>
        /// With all true, as when saving, every column with a non-empty string header is returned;
        /// with all false, as for the dialog, excluded names and numeric or date text columns are
        /// dropped.
        /// </summary>
        private List<DataGridColumnInfo> GetDataGridColumns(bool all)
        {
            if (MainDataGrid == null || _dataGridConfig == null)
            {
                return new List<DataGridColumnInfo>();
            }

            // Resolve the item type to match the column bindings against its property types
            var firstItemType = MainDataGrid.SelectedItem?.GetType() ?? MainDataGrid.ItemsSource?.OfType<object>().FirstOrDefault()?.GetType();

            return MainDataGrid.Columns
                .Where(c => c.Header is string headerName && !string.IsNullOrEmpty(headerName))
                .Select(c =>
                {
                    var columnName = (string)c.Header;

                    if (!all)
                    {
                        // Exclude redundant names
                        if (ExcludedDataGridConfigMemberPathList?.Any(x => x.ToLower() == columnName.ToLower()) == true)
                        {
                            return null;
                        }

                        // Exclude numeric and date bindings
                        if (c is DataGridTextColumn { Binding: Binding binding })
                        {
                            var propertyPath = binding.Path?.Path;

                            if (firstItemType != null && !string.IsNullOrEmpty(propertyPath))
                            {
                                // GetProperty finds only a direct property, so a dotted binding
                                // path yields null and the column is kept.
                                var property = firstItemType.GetProperty(propertyPath);

                                if (property != null)
                                {
                                    var type = property.PropertyType;

                                    // Only double, float, decimal and DateTime are dropped;
                                    // integer and nullable types stay configurable.
                                    if (type == typeof(double) || type == typeof(float) ||
                                        type == typeof(decimal) || type == typeof(DateTime))
                                    {
                                        return null;
                                    }
                                }
                            }
                        }
                    }

                    return new DataGridColumnInfo
                    {
                        Name = columnName,
                        Visible = c.Visibility == Visibility.Visible,
                        Order = c.DisplayIndex
                    };
                })
                .Where(c => c != null)
                .ToList();
        }

        /// <summary>
        /// Applies the columns visibility and order from DataGridConfiguration to the MainDataGrid's columns
        /// </summary>
        private void LoadDataGridConfig()
        {
            // Called from the MainDataGrid change callback, so ModelTemplate must already carry a
            // TemplateSign resource.
            if (MainDataGrid == null)
            {
                return;
            }

            try
            {
                var userName = CommonData.User.UserName;
                var viewModelName = GetType().Name;
                // A missing ModelTemplate makes this throw into the empty catch before
                // _dataGridConfig is created, and nothing is saved later.
                var templateSign = (string)ModelTemplate.Resources["TemplateSign"];

                // The stored layout is keyed by user name, view-model type name and template sign.
                _dataGridConfig = new DataGridConfiguration(userName, viewModelName, templateSign);

                var colInfos = _dataGridConfig.GetColumnInfos();

                if (!colInfos.Any())
                {
                    return;
                }

                var datagridColumns = MainDataGrid.Columns;

                foreach (var columnInfo in colInfos)
                {
                    var column = datagridColumns.FirstOrDefault(c => c.Header is string && (string)c.Header == columnInfo.Name);

                    if (column == null)
                    {
                        continue;
                    }

                    var targetVisibility = columnInfo.Visible ? Visibility.Visible : Visibility.Collapsed;
                    if (column.Visibility != targetVisibility)
                    {
                        column.Visibility = targetVisibility;
                    }

                    // A negative order keeps the column's current position; an order past the
                    // column count throws and is swallowed, which skips the remaining entries.
                    if (columnInfo.Order >= 0)
                    {
                        column.DisplayIndex = columnInfo.Order;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void SaveDataGridConfig()
        {
            if (MainDataGrid == null || _dataGridConfig == null)
            {
                return;
            }
            // Saves every string-headed column, including excluded ones, with its visibility and
            // current DisplayIndex.
            _dataGridConfig.SaveColumnInfos(GetDataGridColumns(true));
        }

        /// <summary>
        /// Accepts a province code or name and returns the stored code, or an empty string for
        /// null, empty or unknown input.
        /// </summary>
        protected static string GetProvinceCode(string provinceString)
        {
            if (string.IsNullOrEmpty(provinceString))
            {
                return string.Empty;
            }

            var provinces = CommonData.Provinces.ToList();
            // Codes are trimmed but the input is not, so " ab" fails here while "ab" matches a
            // stored "AB ", and the code is returned untrimmed.
            var province = provinces.FirstOrDefault(item =>
                string.Equals(item.ProvCode.Trim(), provinceString, StringComparison.CurrentCultureIgnoreCase));

            if (province != null)
            {
                return province.ProvCode;
            }

            // Falls back to a case-insensitive match on the province name, with both sides
            // trimmed.
            province = provinces.FirstOrDefault(item =>
                string.Equals(item.ProvName.Trim(), provinceString.Trim(), StringComparison.CurrentCultureIgnoreCase));

            return province == null ? string.Empty : province.ProvCode;
        }

        #endregion Helper Functions

        #endregion Methods
    }
}
