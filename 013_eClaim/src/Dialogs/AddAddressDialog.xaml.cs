/*
 * Collects one new address in a dialog. When the dialog opens it loads every province and city
 * from the database on a background task and hands them to the UI thread as bindable lists. On
 * save it exposes the edited Address object through Result. Refresh errors are caught and returned
 * to the base dialog rather than thrown. Result stays null unless Save runs, so the caller can
 * tell a confirmed address from a dismissed dialog.
 */
using Client.Base.Dialogs.AbstractLayer;
using eClaim.Models;
using Client.Base.Models;
using Veldenia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for AddAddressDialog.xaml
    /// </summary>
    public partial class AddAddressDialog : AbstractDialog
    {
        public Address Result { get; private set; } = null;

        /// <summary>
        /// Created once and never replaced, so the form edits this same instance and Save hands
        /// that instance over as is.
        /// </summary>
        public Address Address { get; } = new Address();

        public AddAddressDialog()
        {
            InitializeComponent();
            // Called after InitializeComponent so the XAML elements exist before any loaded lists
            // are assigned.
            base.Refresh(null);
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            // A cold Task is created and then started explicitly, so the two database reads run on
            // a thread pool thread and the dialog stays responsive.
            var task = new Task(() =>
            {
                try
                {
                    var provinces = DbContext.Provinces.ToList();
                    var cities = DbContext.Cities.ToList();

                    // Dependency properties may only be set on the dialog's own thread, so the
                    // lists are queued to the Dispatcher. BeginInvoke does not wait, so the lists
                    // may be assigned after the returned task has already finished.
                    this.Dispatcher.BeginInvoke((Action<IEnumerable<Province>, IEnumerable<City>>)((provincesArg, citiesArg) =>
                    {
                        Provinces = provincesArg;
                        Cities = citiesArg;
                    }), provinces, cities);
                }
                catch (Exception ex)
                {
                    // Kept in the captured local and returned once the task is awaited; a null
                    // return means the load succeeded.
                    exception = ex;
                }
            });
            task.Start();
            await task;
            return exception;
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Result is assigned only here, so it stays null when the dialog is discarded.
            Result = Address;
            Close();
        }

        protected override void OnDiscard(object commandParameter)
        {
            // any data retrive operation is fruitless, so this operation can be immidiately performed
            Close();
        }



        /// <summary>
        /// Provinces
        /// </summary
        public IEnumerable<Province> Provinces
        {
            get { return (IEnumerable<Province>)GetValue(ProvincesProperty); }
            set { SetValue(ProvincesProperty, value); }
        }

        public static readonly DependencyProperty ProvincesProperty =
            DependencyProperty.Register("Provinces", typeof(IEnumerable<Province>), typeof(AddAddressDialog));


        /// <summary>
        /// Cities
        /// </summary
        public IEnumerable<City> Cities
        {
            get { return (IEnumerable<City>)GetValue(CitiesProperty); }
            set { SetValue(CitiesProperty, value); }
        }

        public static readonly DependencyProperty CitiesProperty =
            DependencyProperty.Register("Cities", typeof(IEnumerable<City>), typeof(AddAddressDialog));
    }
}
