/*
 * Lets the user pick a provider registration to replace a given Resource. The resource constructor
 * stores that resource and calls Refresh. The OnRefresh override queries the registrations marked
 * available on a separate task, sorts them by last name then first name, and hands the list to the
 * UI thread through the dispatcher. Save copies SelectedProvider into Result. Discard only closes,
 * leaving Result null.
 */
using Client.Base.Dialogs.AbstractLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for ChangeProviderDialog.xaml
    /// </summary>
    public partial class ChangeProviderDialog
    {
        #region Static fields.
        /// <summary>
        /// Static dependency property for <see cref="SelectedProvider"/> property.
        /// </summary>
        public static readonly DependencyProperty SelectedProviderProperty = DependencyProperty.Register(
            "SelectedProvider", typeof(eClaimsProviderRegistration), typeof(ChangeProviderDialog));
        /// <summary>
        /// Static dependency property for <see cref="Providers"/> property.
        /// </summary>
        public static readonly DependencyProperty ProvidersProperty = DependencyProperty.Register(
            "Providers", typeof(IEnumerable<eClaimsProviderRegistration>), typeof(ChangeProviderDialog));
        #endregion

        #region Constructors.
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ChangeProviderDialog()
        {
            // This constructor sets no FromProvider and does not call Refresh, so Providers stays
            // empty.
            this.InitializeComponent();
        }

        /// <summary>
        /// Creates a dialog to select a provider.
        /// </summary>
        /// <param name="provider">The provider being changed.</param>
        public ChangeProviderDialog(Resource provider)
        {
            this.InitializeComponent();
            this.FromProvider = provider;
            this.Refresh();
        } 
        #endregion

        #region Properties.
        /// <summary>
        /// Gets the current selected provider.
        /// </summary>
        public eClaimsProviderRegistration SelectedProvider
        {
            get { return (eClaimsProviderRegistration)this.GetValue(SelectedProviderProperty); }
            set { this.SetValue(SelectedProviderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of possible providers.
        /// </summary>
        public IEnumerable<eClaimsProviderRegistration> Providers
        {
            get { return (IEnumerable<eClaimsProviderRegistration>)this.GetValue(ProvidersProperty); }
            set { this.SetValue(ProvidersProperty, value); }
        }
        /// <summary>
        /// Gets the original provider.
        /// </summary>
        public Resource FromProvider { get; }
        /// <summary>
        /// Gets the result provider.
        /// </summary>
        public eClaimsProviderRegistration Result { get; private set; }
        #endregion

        #region Overrides of AbstractDialog
        /// <inheritdoc/>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            // Local function that receives the loaded list and assigns it to the Providers
            // dependency property. It is run through the dispatcher so the assignment happens on
            // the UI thread.
            void FilterProvidersList(IEnumerable<eClaimsProviderRegistration> providersArg)
                => this.Providers = providersArg;

            var refresh = new Task(() =>
            {
                try
                {
                    // Only registrations with IsAvailable set are offered.
                    var providers = from provider in this.DbContext.eClaimsProviderRegistrations
                                    where provider.IsAvailable
                                    select provider;
                    // The sort key joins last and first name with no separator. ToList runs the
                    // query here, on the worker task, instead of leaving it to the binding.
                    var filteredProviders = providers.OrderBy(item => item.LastName + item.FirstName).ToList();
                    // BeginInvoke queues the assignment without waiting for it, so the awaited
                    // task can finish before Providers is set.
                    this.Dispatcher.BeginInvoke(
                        (Action<IEnumerable<eClaimsProviderRegistration>>)FilterProvidersList, filteredProviders);
                }
                catch (Exception innerException)
                {
                    // A failure is captured and returned as the method's result instead of being
                    // thrown to the caller.
                    exception = innerException;
                }
            });
            // The task is created cold, so it must be started explicitly before it can be awaited.
            refresh.Start();
            await refresh;
            return exception;
        }
        /// <inheritdoc />
        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // If nothing was selected, Result is null.
            this.Result = this.SelectedProvider;
            this.Close();
        }
        /// <inheritdoc />
        protected override void OnDiscard(object commandParameter) => this.Close();
        #endregion
    }
}
