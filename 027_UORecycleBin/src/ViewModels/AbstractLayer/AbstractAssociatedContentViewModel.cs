/*
 * Base view model for a list screen with a search box and add, edit, remove, save and discard
 * commands. The constructor wires each command's Executed event to a virtual handler; each handler
 * sets State, calls a matching On... hook that subclasses override, and switches CurrentTemplate
 * among the templates of TemplateSet. The remove, save and discard paths end in Refresh, which
 * sets State to busy, awaits OnRefresh, reports any exception it returns and sets State back to
 * idle. Searches reach Refresh either directly through SearchCommand or, for null and empty
 * values, through a short delayed re-check in OnSearch.
 */
using CustomElements.Commands;
using CustomElements.TemplateSet;
using CustomElements.Validation.Management;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace UO_Recycle_Bin.ViewModels.AbstractLayer
{
    public abstract class AbstractAssociatedContentViewModel : AbstractAssociatedViewModel
    {
        #region Custom Dependency Properties
        /// <summary>
        /// Set only by Refresh from the trimmed search text, for example 'Search results for 'abc''
        /// for a search of ' abc '.
        /// </summary>
        protected string SearchResultText { get; private set; }
        protected string SearchNoResultText { get; private set; }
        /// <summary>
        /// Supplies the view, add and edit templates that the handlers switch CurrentTemplate
        /// between; an override may build a new set on every read.
        /// </summary>
        protected abstract StandardTemplateSet TemplateSet { get; }

        public static readonly DependencyProperty SearchWatermarkTextProperty = DependencyProperty.Register(nameof(SearchWatermarkText), typeof(String), typeof(AbstractAssociatedContentViewModel), new PropertyMetadata());
        public String SearchWatermarkText
        {
            get => (String)GetValue(SearchWatermarkTextProperty);
            set => SetValue(SearchWatermarkTextProperty, value);
        }

        /// <summary>
        /// The change callback calls OnSearch only when the new value is null, an empty string or
        /// not a string at all; a non-empty string is refreshed by SearchCommandHandler instead.
        /// Setting the value it already holds raises no callback.
        /// </summary>
        public static readonly DependencyProperty SearchObjectProperty = DependencyProperty.Register(nameof(SearchObject), typeof(object), typeof(AbstractAssociatedContentViewModel), new PropertyMetadata((d, e) =>
        {
            var viewModel = d as AbstractAssociatedContentViewModel;
            if (String.IsNullOrEmpty(e.NewValue as String) && viewModel != null)
                viewModel.OnSearch(e);
        }));
        public object SearchObject
        {
            get => GetValue(SearchObjectProperty);
            set => SetValue(SearchObjectProperty, value);
        }

        public static readonly DependencyProperty SearchHeaderProperty = DependencyProperty.Register(nameof(SearchHeader), typeof(String), typeof(AbstractAssociatedContentViewModel), new PropertyMetadata());
        public String SearchHeader
        {
            get => (String)GetValue(SearchHeaderProperty);
            set => SetValue(SearchHeaderProperty, value);
        }
        #endregion

        #region Commands
        public NamedModelCommand AddCommand { get; } = new NamedModelCommand() { Name = "Add" };
        public IconModelCommand EditCommand { get; } = new IconModelCommand() { Name = "Edit", Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Black/edit-black.png", UriKind.Relative)) };
        public IconModelCommand RemoveCommand { get; } = new IconModelCommand() { Name = "Remove", Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Black/delete-black.png", UriKind.Relative)) };
        public IconModelCommand SaveCommand { get; set; } = new IconModelCommand() { Name = "Save", Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/save-blue.png", UriKind.Relative)) };
        public IconModelCommand DiscardCommand { get; set; } = new IconModelCommand() { Name = "Discard", Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/delete-blue.png", UriKind.Relative)) };
        public NamedModelCommand ReviewCommand { get; set; } = new NamedModelCommand() { Name = "Review" };
        public ModelCommand SearchCommand { get; set; } = new ModelCommand();
        #endregion

        #region Constructor
        /// <summary>
        /// Each handler is attached once here, so a command with a public setter loses its handler
        /// if it is replaced after construction.
        /// </summary>
        protected AbstractAssociatedContentViewModel(IViewModelManager viewModelManager) : base(viewModelManager)
        {
            AddCommand.Executed += AddCommandHandler;
            EditCommand.Executed += EditCommand_Execute;
            RemoveCommand.Executed += RemoveCommandHandler;
            SaveCommand.Executed += SaveCommandHandler;
            DiscardCommand.Executed += DiscardCommandHandler;
            ReviewCommand.Executed += ReviewCommand_Execute;
            SearchCommand.Executed += SearchCommandHandler;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Any search object is accepted, but only a string feeds the result texts; anything else
        /// counts as empty. State stays busy until the task from OnRefresh finishes, even when the
        /// caller does not await.
        /// </summary>
        protected async Task Refresh(Object search = null)
        {
            State = ViewModelState.busy;

            // Trims both ends, so a search of '  abc ' gives 'Search results for 'abc'' and 'No
            // results found for 'abc''; OnRefresh still receives the untrimmed object.
            String searchText = search as String ?? String.Empty;
            searchText = searchText.TrimStart();
            searchText = searchText.TrimEnd();
            SearchResultText = $"Search results for '{searchText}'";
            SearchNoResultText = $"No results found for '{searchText}'";

            Task<Exception> task = OnRefresh(search);
            await task;

            // OnRefresh reports failure by returning the exception rather than throwing, so the
            // result is inspected here.
            if (task.Result != null)
            {
                // The message is skipped only when the exception is an InvalidOperationException
                // thrown from a method named Open; every other exception, including other
                // InvalidOperationExceptions, is shown.
                if ((task.Result as InvalidOperationException) == null || task.Result.TargetSite?.Name != "Open")
                {
                    Client.Base.Resources.CommonData.ErrorMessage(task.Result, "Retrieving Data Error");
                }
            }

            State = ViewModelState.idle;
        }
        /// <summary>
        /// OnAdd runs before the add template is applied, so any selection it prepares is already
        /// in place when that template shows.
        /// </summary>
        protected virtual void AddCommandHandler(object sender, DoWorkEventArgs e)
        {
            State = ViewModelState.adding;
            OnAdd(e.Argument);
            CurrentTemplate = TemplateSet.AddTemplate;
        }
        protected virtual void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            State = ViewModelState.editing;
            OnEdit(e.Argument);
            CurrentTemplate = TemplateSet.EditTemplate;
        }
        protected virtual void ReviewCommand_Execute(object sender, DoWorkEventArgs e)
        {

        }
        /// <summary>
        /// State stays busy after OnRemove; the Refresh in finally reloads the list and returns
        /// State to idle whether removal succeeded, failed or was skipped by the subclass.
        /// </summary>
        protected virtual void RemoveCommandHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                State = ViewModelState.busy;
                OnRemove(e.Argument);
            }
            catch (Exception exp)
            {
                Client.Base.Resources.CommonData.ErrorMessage(exp);
            }
            finally
            {
                Refresh(SearchObject);
            }
        }
        protected virtual void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            // The owner window must implement IValidationGroupContainer or this cast throws.
            // NoErrors is updated by the ValidationChanged handler of the base class, so it is
            // read only after validation has run.
            ValidationManager.ValidateAll(((IValidationGroupContainer)ViewModelManager.OwnerWindow).ValidationGroup);
            if (!NoErrors) return;

            // The state before busy, adding or editing, is what OnSave receives to choose between
            // insert and update.
            ViewModelState oldState = State;
            State = ViewModelState.busy;
            try
            {
                OnSave(e.Argument, oldState);
                CurrentTemplate = TemplateSet.ViewTemplate;
                Refresh(SearchObject);
            }
            catch (Exception exp)
            {
                // On failure the earlier state and the edit template stay, so the user can correct
                // the input and save again.
                State = oldState;
                Client.Base.Resources.CommonData.ErrorMessage(exp);
            }
        }
        /// <summary>
        /// Leaves edit mode without saving; Refresh then reloads the data and moves State through
        /// busy to idle, ending adding or editing.
        /// </summary>
        protected virtual void DiscardCommandHandler(object sender, DoWorkEventArgs e)
        {
            OnDiscard(e.Argument);
            
            CurrentTemplate = TemplateSet.ViewTemplate;
            Refresh(SearchObject);
        }
        /// <summary>
        /// Setting SearchObject first lets the property callback handle null and empty searches
        /// with the delayed refresh; a non-empty string is refreshed at once here.
        /// </summary>
        private void SearchCommandHandler(object sender, DoWorkEventArgs e)
        {
            SearchObject = e.Argument;
            if (!String.IsNullOrEmpty(e.Argument as String))
                Refresh(SearchObject);
        }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// The default does no work and returns null, meaning success; overrides return a caught
        /// exception instead of throwing it, so that Refresh can report it.
        /// </summary>
        protected virtual async Task<Exception> OnRefresh(Object search)
        {
            Exception exception = null;
            Task task = new Task(() =>
            {
            
            });
            task.Start();
            await task;
            return exception;
        }
        protected virtual void OnAdd(Object commandParameter) { }
        protected virtual void OnEdit(Object commandParameter) { }
        protected virtual void OnRemove(Object commandParameter) { }
        protected virtual void OnSave(Object commandParameter, ViewModelState currentState) { }
        protected virtual void OnDiscard(Object commandParameter) { }
        /// <summary>
        /// Waits about 100 ms on a pool thread and then, on the UI thread, refreshes only if
        /// SearchObject still holds the same value, so a value replaced within that time never
        /// triggers its own refresh.
        /// </summary>
        protected virtual void OnSearch(DependencyPropertyChangedEventArgs e)
        {
            // The value is already current, so no second change callback is raised and this does
            // not loop.
            SearchObject = e.NewValue;

            Task task = new Task((searchObj) =>
            {
                Thread.Sleep(100);
                // SearchObject is a dependency property readable only on the dispatcher thread, so
                // the comparison and Refresh are posted there.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Equals(searchObj, SearchObject))
                        Refresh(SearchObject);
                }));
            }, e.NewValue);
            task.Start();
        }
        #endregion
    }
}
