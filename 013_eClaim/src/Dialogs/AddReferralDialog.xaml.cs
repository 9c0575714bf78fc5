using Client.Base.Dialogs.AbstractLayer;
using eClaim.Models;
using CustomElements.Commands;
using eClaim.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for AddReferralDialog.xaml
    /// </summary>
    public partial class AddReferralDialog
    {
        #region Static fields.
        /// <summary>
        /// A dependency property for <see cref="AddressTemplate"/>.
        /// </summary>
        public static readonly DependencyProperty AddressTemplateProperty = DependencyProperty.Register(
            "AddressTemplate", typeof(DataTemplate), typeof(AddReferralDialog));
        /// <summary>
        /// Static dependency property for <see cref="Provinces"/> property.
        /// </summary>
        public static readonly DependencyProperty ProvincesProperty = DependencyProperty.Register(
            "Provinces", typeof(IEnumerable<Province>), typeof(AddReferralDialog));
        /// <summary>
        /// Static dependency property for <see cref="Cities"/> property.
        /// </summary>
        public static readonly DependencyProperty CitiesProperty = DependencyProperty.Register(
            "Cities", typeof(IEnumerable<City>), typeof(AddReferralDialog));

        /// <summary>
        /// The resource dictionary containing the all templates for potentially different states of the dialog.
        /// </summary>
        private const string AddressTemplateDictionary = "AddressTemplates.xaml";
        /// <summary>
        /// The key for the template used to add an address.
        /// </summary>
        private const string AddAddressTemplate = "AddAddressTemplate";
        /// <summary>
        /// The key for the template used to edit an address.
        /// </summary>
        private const string EditAddressTemplate = "AddressTemplate"; 
        #endregion

        #region Constructors.
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AddReferralDialog()
        {
            // The dialog opens with the add-address template, so no address fields are shown until
            // the add command runs.
            this.InitializeComponent();
            this.AddressTemplate = ResourceHelper.GetWindowDialogTemplate(AddressTemplateDictionary, AddAddressTemplate);            
            this.AddAddressCommand.Executed += this.AddAddressCommand_Executed;
            this.RemoveAddressCommand.Executed += this.RemoveAddressCommand_Executed;
            // Loads provinces and cities for the address pickers; any exception is handed to the
            // base dialog rather than thrown here.
            this.Refresh();
        }
        #endregion
        /// <summary>
        /// Gets the command for adding the address.
        /// </summary>
        public NamedModelCommand AddAddressCommand { get; } = new NamedModelCommand { Name = "Add address" };

        /// <summary>
        /// Gets the command for removing the address.
        /// </summary>
        public NamedModelCommand RemoveAddressCommand { get; } = new NamedModelCommand { Name = "Remove address" };

        /// <summary>
        /// Gets the salutation list.
        /// </summary>
        public IEnumerable<EClaimsConstant> Salutations { get; }
            = CommonData.DbConstants.Where(item => item.Name == "Salutations");

        /// <summary>
        /// Gets the result node of the dialog.
        /// </summary>
        public InvoiceReferral Result { get; private set; }

        /// <summary>
        /// Gets or sets the value of the <see cref="AddressTemplateProperty"/>.
        /// </summary>
        public DataTemplate AddressTemplate
        {
            get { return (DataTemplate)this.GetValue(AddressTemplateProperty); }
            set { this.SetValue(AddressTemplateProperty, value); }
        }

        /// <summary>
        /// Gets the referral info.
        /// </summary>
        public InvoiceReferral Referral { get; } = new InvoiceReferral { ReferralSpecialty = "MD" };

        #region Component properties
        /// <summary>
        /// Gets or sets the <see cref="Provinces"/> property.
        /// </summary>
        public IEnumerable<Province> Provinces
        {
            get { return (IEnumerable<Province>)GetValue(ProvincesProperty); }
            set { SetValue(ProvincesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="Cities"/> property.
        /// </summary>
        public IEnumerable<City> Cities
        {
            get { return (IEnumerable<City>)GetValue(CitiesProperty); }
            set { SetValue(CitiesProperty, value); }
        }
        #endregion

        #region Overrides of AbstractDialog
        /// <inheritdoc/>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // The queries run on a worker task, but dependency properties can only be set on the
            // dispatcher thread, so the results are posted back through the Dispatcher.
            var refresh = new Task(() =>
            {
                try
                {
                    var provinces = this.DbContext.Provinces.ToList();
                    var cities = this.DbContext.Cities.ToList();
                    // BeginInvoke queues the assignment without waiting, so Provinces and Cities
                    // may still be unset when this method returns.
                    this.Dispatcher.BeginInvoke(new Action<IEnumerable<Province>, IEnumerable<City>>((provincesArg, citiesArg) =>
                    {
                        this.Provinces = provincesArg;
                        this.Cities = citiesArg;
                    }), provinces, cities);
                }
                catch (Exception innerException)
                {
                    // The exception is captured and returned, so the task itself always completes
                    // normally.
                    exception = innerException;
                }
            });
            refresh.Start();
            await refresh;
            return exception;
        }

        /// <inheritdoc/>
        protected override void OnSave(
            object commandParameter, DialogState currentState)
        {
            // Without a last name, the default "MD" specialty from the Referral initializer is
            // cleared, so an empty referral does not carry a specialty.
            if (string.IsNullOrEmpty(this.Referral.ReferralLastName))
            {
                this.Referral.ReferralSpecialty = null;
            }
            // Result is set only here, so it stays null when the dialog is discarded.
            this.Result = this.Referral;
            this.Close();
        }
        /// <inheritdoc/>
        protected override void OnDiscard(object commandParameter) => this.Close(); 
        #endregion
        /// <summary>
        /// Only the template changes; the address fields keep whatever values they already hold.
        /// </summary>
        private void AddAddressCommand_Executed(object sender, DoWorkEventArgs e)
            => this.AddressTemplate = ResourceHelper.GetWindowDialogTemplate(AddressTemplateDictionary, EditAddressTemplate);
        private void RemoveAddressCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // All four address fields are cleared before the template is swapped back, so no
            // hidden address values reach Result.
            this.Referral.ReferralCity = null;
            this.Referral.ReferralStreet = null;
            this.Referral.ReferralProvince = null;
            this.Referral.ReferralPostal = null;
            this.AddressTemplate = ResourceHelper.GetWindowDialogTemplate(AddressTemplateDictionary, AddAddressTemplate);
        }
    }
}
