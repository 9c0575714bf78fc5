/*
 * A dialog that lets the user pick one provider registration from a bound list and hands the
 * choice back through Result. The constructor stores the list in the Providers dependency
 * property. If a current provider is given, it preselects the list entry with the same Id. Saving
 * copies the selected Provider into Result and closes. Discarding closes and leaves Result as it
 * was.
 */
using Client.Base.Dialogs.AbstractLayer;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Veldenia.Models;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectProviderDialog.xaml
    /// </summary>
    public partial class SelectProviderDialog : AbstractDialog
    {
        public static readonly DependencyProperty ProviderProperty = DependencyProperty.Register(nameof(Provider),
                                                                                                 typeof(eClaimsProviderRegistration),
                                                                                                 typeof(SelectProviderDialog));

        public static readonly DependencyProperty ProvidersProperty = DependencyProperty.Register(nameof(Providers),
                                                                                                 typeof(IEnumerable<eClaimsProviderRegistration>),
                                                                                                 typeof(SelectProviderDialog));

        public eClaimsProviderRegistration Result { get; private set; }

        public SelectProviderDialog ()
        {
            InitializeComponent();
        }

        public SelectProviderDialog (IEnumerable<eClaimsProviderRegistration> providers, eClaimsProviderRegistration provider = null)
        {
            InitializeComponent();

            this.Providers = providers;

            if (provider != null)
            {
                // Result starts as the passed provider, so discarding the dialog still reports the
                // original choice rather than null.
                this.Result = provider;
                // Matching by Id instead of by reference selects the list's own instance, so the
                // selection shows in the list; if no entry has that Id, Provider stays null.
                this.Provider = this.Providers.FirstOrDefault(item => item.Id == provider.Id);
            }
        }

        protected override void OnSave (object commandParameter, DialogState currentState)
        {
            // Provider may be null when nothing is selected, in which case saving sets Result to
            // null.
            this.Result = this.Provider;

            this.Close();
        }

        protected override void OnDiscard (object commandParameter)
        {
            this.Close();
        }

        public eClaimsProviderRegistration Provider {
            get { return (eClaimsProviderRegistration)GetValue(ProviderProperty); }
            set { SetValue(ProviderProperty, value); }
        }

        public IEnumerable<eClaimsProviderRegistration> Providers {
            get { return (IEnumerable<eClaimsProviderRegistration>)GetValue(ProvidersProperty); }
            set { SetValue(ProvidersProperty, value); }
        }
    }
}
