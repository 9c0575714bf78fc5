/*
 * Edits an InvoiceReferral through a clone, so the caller's object stays unchanged until the user
 * saves. The address area switches between two data templates from AddressTemplates.xaml: an "add"
 * template when there is no street, and an edit template otherwise. The add and remove commands
 * swap these templates, and remove also clears the clone's address fields. Province and city lists
 * load from DbContext on a background task and are assigned on the UI thread. Result starts as the
 * original referral and is replaced by the edited clone only on save.
 */
using System;
using eClaim.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CustomElements.Commands;
using Client.Base.Dialogs.AbstractLayer;
using eClaim.Resources;
using Veldenia.Models;

namespace eClaim.Dialogs
{
	/// <summary>
	/// Interaction logic for EditReferralDialog.xaml
	/// </summary>
	public partial class EditReferralDialog : AbstractDialog
	{
		/// <summary>
		/// Holds the caller's original object until OnSave runs, so discarding returns the unedited
		/// referral.
		/// </summary>
		public InvoiceReferral Result { get; private set; }
		/// <summary>
		/// Bindings edit this copy; the "as" cast gives null if Clone returns a different type.
		/// </summary>
		public InvoiceReferral Referral { get; }

		private const string AddressTemplateDictionary = "AddressTemplates.xaml";
		private const string AddAddressTemplate = "AddAddressTemplate";
		private const string EditAddressTemplate = "AddressTemplate";

		public static readonly DependencyProperty AddressTemplateProperty =
			 DependencyProperty.Register(
				 "AddressTemplate", typeof(DataTemplate), typeof(EditReferralDialog),
				 new PropertyMetadata(null));

		public DataTemplate AddressTemplate
		{
			get
			{
				return (DataTemplate)GetValue(AddressTemplateProperty);
			}
			set
			{
				SetValue(AddressTemplateProperty, value);
			}
		}

		public static readonly DependencyProperty ProvincesProperty =
			DependencyProperty.Register(
				"Provinces", typeof(IEnumerable<Province>), typeof(EditReferralDialog),
				new PropertyMetadata(null));

		public IEnumerable<Province> Provinces
		{
			get
			{
				return (IEnumerable<Province>)GetValue(ProvincesProperty);
			}
			set
			{
				SetValue(ProvincesProperty, value);
			}
		}

		public static readonly DependencyProperty CitiesProperty =
			 DependencyProperty.Register(
				 "Cities", typeof(IEnumerable<City>), typeof(EditReferralDialog),
				 new PropertyMetadata(null));

		public IEnumerable<City> Cities
		{
			get
			{
				return (IEnumerable<City>)GetValue(CitiesProperty);
			}
			set
			{
				SetValue(CitiesProperty, value);
			}
		}

		/// <summary>
		/// Both commands are handled by the event handlers wired up in the constructor.
		/// </summary>
		public NamedModelCommand AddAddressCommand { get; } = new NamedModelCommand()
		{
			Name = "Add address"
		};

		public NamedModelCommand RemoveAddressCommand { get; } = new NamedModelCommand()
		{
			Name = "Remove address"
		};

		/// <summary>
		/// Where is deferred, so the "Salutations" filter over CommonData.DbConstants runs again
		/// each time the list is enumerated.
		/// </summary>
		public IEnumerable<EClaimsConstant> Salutations { get; } =
			 CommonData.DbConstants.Where(item => item.Name == "Salutations");

		public EditReferralDialog(InvoiceReferral referral)
		{
			Result = referral;
			Referral = referral.Clone() as InvoiceReferral;
			InitializeComponent();

			// Runs after InitializeComponent; a null or empty street selects the add template, and
			// any other value selects the edit template.
			AddressTemplate = ResourceHelper.GetWindowDialogTemplate(AddressTemplateDictionary,
				string.IsNullOrEmpty(Referral.ReferralStreet) ? AddAddressTemplate : EditAddressTemplate);

			AddAddressCommand.Executed += AddAddressCommand_Executed;
			RemoveAddressCommand.Executed += RemoveAddressCommand_Executed;
			Refresh();
		}

		protected override async Task<Exception> OnRefresh(object search)
		{
			Exception exception = null;
			// Both queries run on a task that is created unstarted and then started; exceptions
			// are caught into a local and returned instead of thrown.
			var task = new Task(() =>
			{
				try
				{
					// ایجاد لیست استانها
					var provinces = DbContext.Provinces.ToList();

					// ایجاد لیست شهرها
					var cities = DbContext.Cities.ToList();

					// Dependency properties must be set on the UI thread; BeginInvoke queues the
					// assignment without waiting, so the lists may appear after the returned task
					// has already finished.
					Dispatcher.BeginInvoke(
						new System.Action<IEnumerable<Province>, IEnumerable<City>>((provincesArg, citiesArg) =>
						{
							Provinces = provincesArg;
							Cities = citiesArg;
						}), provinces, cities);
				}
				catch (Exception ex)
				{
					exception = ex;
				}
			});

			task.Start();

			// The result is null when both queries succeeded.
			await task;

			return exception;
		}

		protected override void OnSave(object commandParameter,
			DialogState currentState)
		{
			// Hands the edited clone back as the result.
			Result = Referral;
			Close();
		}

		protected override void OnDiscard(object commandParameter)
		{
			Close();
		}

		private void AddAddressCommand_Executed(object sender,
			DoWorkEventArgs e)
		{
			// Only swaps the template; the clone's address fields stay as they are.
			AddressTemplate = ResourceHelper.GetWindowDialogTemplate(AddressTemplateDictionary,
				EditAddressTemplate);
		}

		private void RemoveAddressCommand_Executed(object sender,
			DoWorkEventArgs e)
		{
			// Clears all four address fields, so a later save returns a referral with no address;
			// the add template is then shown again.
			Referral.ReferralCity = null;
			Referral.ReferralStreet = null;
			Referral.ReferralProvince = null;
			Referral.ReferralPostal = null;

			AddressTemplate = ResourceHelper.GetWindowDialogTemplate(AddressTemplateDictionary,
				AddAddressTemplate);
		}
	}
}
