/*
 * Edits one ClientCaseCharge in place. The four-argument constructor stores the charge and its
 * lookup lists as dependency properties and subscribes to the charge's PropertyChanged. From then
 * on, choosing a service code, tax or item, or changing the minutes, fills the dependent charge
 * fields. Save and discard both unsubscribe and close, and save exposes the charge as Result.
 * Edits are written straight into the object the caller passed, so they stay on it whichever way
 * the dialog closes.
 */
using Client.Base.Dialogs.AbstractLayer;
using eClaim.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Veldenia.Models;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for ChangeChargeDialog.xaml
    /// </summary>
    public partial class ChangeChargeDialog
    {
        #region Static fields.
        /// <summary>
        /// Static dependency property for <see cref="Charge"/> property.
        /// </summary>
        public static readonly DependencyProperty ChargeProperty = DependencyProperty.Register(
            "Charge", typeof(ClientCaseCharge), typeof(ChangeChargeDialog));
        /// <summary>
        /// Static dependency property for <see cref="ServiceCodes"/> property.
        /// </summary>
        public static readonly DependencyProperty ServiceCodesProperty = DependencyProperty.Register(
            "ServiceCodes", typeof(IEnumerable<ServiceCode>), typeof(ChangeChargeDialog));
        /// <summary>
        /// Static dependency property for <see cref="Items"/> property.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            "Items", typeof(IEnumerable<IActivityOrProduct>), typeof(ChangeChargeDialog));
        /// <summary>
        /// Static dependency property for <see cref="Taxes"/> property.
        /// </summary>
        public static readonly DependencyProperty TaxesProperty = DependencyProperty.Register(
            "Taxes", typeof(ObservableCollection<Tax>), typeof(ChangeChargeDialog));
        #endregion

        #region Constructors.
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ChangeChargeDialog()
        {
            // Charge, the lists and the change handler stay unset here. OnSave and OnDiscard both
            // read Charge, so Charge must be set before either runs.
            this.InitializeComponent();
        }
        /// <summary>
        /// Creates the dialog for a given charge.
        /// </summary>
        /// <param name="charge">The charge being edited.</param>
        /// <param name="serviceCodes">The list of service codes.</param>
        /// <param name="items">The list of items.</param>
        /// <param name="taxes">The list of taxes.</param>
        public ChangeChargeDialog(
            ClientCaseCharge charge, IEnumerable<ServiceCode> serviceCodes, IEnumerable<IActivityOrProduct> items, ObservableCollection<Tax> taxes)
        {
            // The values are assigned before InitializeComponent so they are already in place when
            // the XAML bindings are created.
            this.Taxes = taxes;
            this.Items = items;
            this.ServiceCodes = serviceCodes;
            this.Charge = charge;
            // This subscription must be removed in OnSave and OnDiscard. Otherwise the charge,
            // which outlives the dialog, keeps a reference to it through the event.
            this.Charge.PropertyChanged += this.ClientCaseChargePropertyChanged;
            this.InitializeComponent();
        }
        #endregion

        #region Properties.
        /// <summary>
        /// Gets or sets the charge being changed.
        /// </summary>
        public ClientCaseCharge Charge
        {
            get { return (ClientCaseCharge)this.GetValue(ChargeProperty); }
            set { this.SetValue(ChargeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the service codes list.
        /// </summary>
        public IEnumerable<ServiceCode> ServiceCodes
        {
            get { return (IEnumerable<ServiceCode>)this.GetValue(ServiceCodesProperty); }
            set { this.SetValue(ServiceCodesProperty, value); }
        }
        /// <summary>
        /// Gets or sets the items list.
        /// </summary>
        public IEnumerable<IActivityOrProduct> Items
        {
            get { return (IEnumerable<IActivityOrProduct>)this.GetValue(ItemsProperty); }
            set { this.SetValue(ItemsProperty, value); }
        }
        /// <summary>
        /// Gets or sets the taxes list.
        /// </summary>
        public ObservableCollection<Tax> Taxes
        {
            get { return (ObservableCollection<Tax>)this.GetValue(TaxesProperty); }
            set { this.SetValue(TaxesProperty, value); }
        }

        /// <summary>
        /// Gets the result charge.
        /// </summary>
        public ClientCaseCharge Result { get; private set; } 
        #endregion

        #region Overrides of AbstractDialog
        /// <inheritdoc />
        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Result is the same instance that was passed in and edited, not a copy.
            this.Result = this.Charge;
            this.Charge.PropertyChanged -= this.ClientCaseChargePropertyChanged;
            this.Close();
        }
        /// <inheritdoc />
        protected override void OnDiscard(object commandParameter)
        {
            this.Charge.PropertyChanged -= this.ClientCaseChargePropertyChanged;
            this.Close();
        } 
        #endregion

        #region Event Handlers
        /// <summary>
        /// Reacts to four property names, each handled independently. A null selection returns
        /// early and leaves the related fields as they were. Assigning SelectedServiceCode inside
        /// the item branch can re-enter this handler under that name if the charge raises the event
        /// for it, which writes the same code fields again.
        /// </summary>
        private void ClientCaseChargePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedServiceCode")
            {
                // Copies the chosen code's identifier and display name onto the charge.
                if (this.Charge.SelectedServiceCode == null) return;
                this.Charge.NotifyItemServiceCode = this.Charge.SelectedServiceCode.ServiceCode1;
                this.Charge.ItemServiceCodeDescription = this.Charge.SelectedServiceCode.eClaimsServiceCodeDisplayName;
            }
            if (e.PropertyName == "SelectedTax")
            {
                // Copies the tax code and both rates from the chosen tax.
                if (this.Charge.SelectedTax == null) return;
                this.Charge.NotifyItemTaxId = this.Charge.SelectedTax.TaxCode;
                this.Charge.GST = this.Charge.SelectedTax.GSTRate;
                this.Charge.PST = this.Charge.SelectedTax.PSTRate;
            }
            if (e.PropertyName == "SelectedItem")
            {
                if (this.Charge.SelectedItem == null) return;
                var item = this.Charge.SelectedItem;
                // Finds the service code whose ServiceCode1 equals the item's ServiceCode, or null
                // when there is none.
                var serviceCode = this.ServiceCodes.FirstOrDefault(
                    code => code.ServiceCode1 == item.ServiceCode);
                this.Charge.NotifyItemID = item.ItemId;
                this.Charge.NotifyItemCategory = item.Category;
                this.Charge.ItemType = item.Type;
                this.Charge.NotifyItemDescription = item.Description;
                this.Charge.NotifyItemRate = item.EhcFee;
                this.Charge.ItemMeasure = item.UnitOfMeasure;
                // Only an "hr" item gets minutes, computed as Unit times 60 with ties rounded to
                // even. For example, Unit 1.5 gives 90, Unit 0.0125 gives 0.75 and rounds to 1,
                // and 2.5 minutes would round to 2. A null Unit, or any other measure, gives 0.
                this.Charge.NotifyItemMin = item.UnitOfMeasure == "hr" ? (int)Math.Round(item.Unit.GetValueOrDefault() * 60, MidpointRounding.ToEven) : 0;
                this.Charge.SelectedServiceCode = serviceCode;
                // With no matching code, the number and description become empty strings rather
                // than null.
                this.Charge.NotifyItemServiceCode = serviceCode == null ? string.Empty : serviceCode.ServiceCode1;
                this.Charge.ItemServiceCodeDescription = serviceCode == null ? string.Empty : serviceCode.eClaimsServiceCodeDisplayName;
            }
            if (e.PropertyName == "NotifyItemMin")
            {
                // Any positive minute count makes the measure "hr", and zero or less makes it
                // "pr". The base unit is minutes over 60 as a double, so 45 gives 0.75 rather than
                // 0, and 90 gives 1.5. A "pr" charge always gets 1.
                this.Charge.ItemMeasure = this.Charge.NotifyItemMin > 0 ? "hr" : "pr";
                this.Charge.ItemBaseUnit = this.Charge.ItemMeasure == "hr" ? this.Charge.NotifyItemMin / 60d : 1d;
            }
        }
        
        #endregion
    }
}
