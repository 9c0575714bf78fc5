using Client.Base.Dialogs.AbstractLayer;
using eClaim.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Veldenia.Models;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for EditAddressDialog.xaml
    /// </summary>
    public partial class EditAddressDialog
    {
        #region Static fields.
        /// <summary>
        /// Static dependency property for <see cref="Provinces"/> property.
        /// </summary>
        public static readonly DependencyProperty ProvincesProperty = DependencyProperty.Register(
            "Provinces", typeof(IEnumerable<Province>), typeof(EditAddressDialog));
        #endregion

        #region Constructors.
        /// <summary>
        /// Default constructor.
        /// </summary>
        public EditAddressDialog()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Creates the address editor with a given address.
        /// </summary>
        /// <param name="address">The address to be edited.</param>
        public EditAddressDialog(Address address)
        {
            this.InitializeComponent();
            // Result starts as the original address, so a discard hands the caller back the
            // unchanged original.
            this.Result = address;
            // Edits go to a clone, so the original is untouched until the caller acts on Result. A
            // null address throws here, and the cast gives null if Clone returns any other type.
            this.Address = address.Clone() as Address;
            this.Refresh();
        }
        #endregion

        /// <summary>
        /// Gets the result address.
        /// </summary>
        public Address Result { get; private set; }
        /// <summary>
        /// Gets the edited address.
        /// </summary>
        public Address Address { get; }

        #region Component properties
        /// <summary>
        /// Gets or sets the <see cref="Provinces"/> property.
        /// </summary>
        public IEnumerable<Province> Provinces
        {
            get { return (IEnumerable<Province>)GetValue(ProvincesProperty); }
            set { SetValue(ProvincesProperty, value); }
        }
        #endregion

        #region Overrides of AbstractDialog
        /// <inheritdoc/>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            var refresh = new Task(() =>
            {
                try
                {
                    // Provinces are read on the worker task, then posted to the dispatcher thread,
                    // because Provinces is a dependency property.
                    var provinces = this.DbContext.Provinces.ToList();
                    this.Dispatcher.BeginInvoke(new Action<IEnumerable<Province>>(provincesArg =>
                    {
                        this.Provinces = provincesArg;
                    }), provinces);
                }
                catch (Exception innerException)
                {
                    exception = innerException;
                }
            });
            refresh.Start();
            await refresh;
            return exception;
        }

        /// <inheritdoc/>
        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // On save, Result becomes the clone, a different instance from the one passed in, so
            // callers must read Result.
            this.Result = this.Address;
            this.Close();
        }
        /// <inheritdoc/>
        protected override void OnDiscard(object commandParameter) => this.Close(); 
        #endregion
    }
}
