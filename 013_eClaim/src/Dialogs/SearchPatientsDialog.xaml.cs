/*
 * Lets the user search active, open patient cases and pick one, flagging for each whether it has a
 * registered eClaims insurer and unbilled EHC charges. The constructor wires both commands and
 * calls Refresh(null) for an initial load. OnRefresh runs its queries on a background task,
 * loading insurers, coverages and charge case IDs into memory before matching each case against
 * them. It filters the cases by the two checkbox flags and posts the list to ClientCases on the UI
 * thread. SelectCommand stores the chosen case in Result, resets the context and closes the
 * dialog.
 */
using System;
using eClaim.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using Client.Base;
using Client.Base.Dialogs.AbstractLayer;
using Client.Base.Models;
using CustomElements.Commands;
using Veldenia.Models;
using System.Windows;

namespace eClaim.Dialogs
{
	public partial class SearchPatientsDialog : AbstractDialog
	{
		/// <summary>
		/// Set only by SelectCommand, and only to a case with a date of birth, so it stays null if
		/// the dialog closes any other way.
		/// </summary>
		public ClientCaseForSearch Result { get; private set; }

		public ModelCommand SearchCommand { get; private set; } = new();
		public NamedModelCommand SelectCommand { get; private set; } = new() {Name = "Select"};

		public SearchPatientsDialog()
		{
			InitializeComponent();

			SearchCommand.Executed += SearchCommand_Executed;
			SelectCommand.Executed += SelectCommand_Executed;
			// Null search text means no name filter, so the first load lists every case that
			// passes the two flags.
			Refresh(null);
		}

		/// <summary>
		/// Third-party Type values that count as eClaims insurers when matching a case's coverage.
		/// </summary>
		protected readonly List<string> InsuranceTypes = new List<string> {"EHC", "EHC/MVA"};

		/// <summary>
		/// Case types that never appear in the results, whatever the search text.
		/// </summary>
		protected readonly List<string> ExcludedTypes = new List<string> {"Private", "OHIP"};

		/// <summary>
		/// Called when [refresh].
		/// </summary>
		/// <param name="search">The search.</param>
		protected override async System.Threading.Tasks.Task<Exception> OnRefresh(object search)
		{
			Exception exception = null;
			// A null or non-string argument becomes an empty string, which selects the unfiltered
			// query below.
			string searchText = (search as string ?? string.Empty).TrimStart().TrimEnd();
			// Both flags are read here on the UI thread, because the task body cannot read
			// dependency properties from its own thread.
			bool isUbilledCharges = IsSearchByUnbilledCharges;
			bool isEhcReg = IsSearchOnlyEhcPatients;

			var t = new System.Threading.Tasks.Task(() =>
			{
				UniversalCPRContext localDbContext = DbContext;
				var providers = new List<ClientCaseForSearch>();
				try
				{
					// These Disposing checks end the task early with exception left null and
					// ClientCases unchanged.
					if (localDbContext.Disposing) return;
					// ToList loads the insurer list into memory, so the per-case lookups in the
					// loop do not query the database again.
					var insurancesQuery = DbContext.Third_Party.Where(item =>
						item.eClaimsIsAvailable && InsuranceTypes.Contains(item.Type) && !string.IsNullOrEmpty(item.eClaimsOidRoot))
						.Select(item => new RegInsurance
						{
							ThirdPartyID = item.ThirdPartyID,
							eClaimsDisplayCompanyName = item.eClaimsDisplayCompanyName
						})
						.ToList();

					if (localDbContext.Disposing) return;
					// Only active (Status 1) coverage rows marked EHC1 are loaded, keeping each
					// case's ID and insurer ID.
					var policyItemsQuery = DbContext.ClientCaseEHCCoverages.Where(insurance =>
						insurance.Status == 1 && insurance.WhichEHC == "EHC1")
						.Select(insurance => new PolicyItem
						{
							CaseID = insurance.CaseID,
							EHCTPID = insurance.EHCTPID
						})
						.ToList();

					if (localDbContext.Disposing) return;
					// Distinct IDs of cases with unbilled EHC charges, used only for the
					// unbilled-charges flag.
					var chargesQuery = DbContext.ClientCaseCharges.Where(charge => charge.CaseType == "EHC" &&
							charge.BilledToStatus == 0)                 // UNBILLED = 0
						.Select(charge => charge.CaseID)
						.Distinct()
						.ToList();

					if (localDbContext.Disposing) return;

					List<CaseItem> caseItems;
					// Both branches share the same ordering and projection; with text present, a
					// case matches if the first or last name contains it.
					if (!string.IsNullOrEmpty(searchText))
					{
						caseItems = localDbContext.Client_Case
							.Where(item => !ExcludedTypes.Contains(item.CaseType) && item.Client.active_client == 1 && item.CaseStatus == 1 &&
							               (item.Client.last_name.Contains(searchText)                                   ||
							                item.Client.first_name.Contains(searchText)))
							.OrderBy(caseItem => caseItem.Client.last_name)
							.ThenBy(caseName => caseName.Client.first_name)
							.Select(caseItem => new CaseItem
							{
								client_id = caseItem.client_id,
								first_name = caseItem.Client.first_name,
								last_name = caseItem.Client.last_name,
								gender = caseItem.Client.gender,
								DOB = caseItem.Client.DOB,
								CaseID = caseItem.CaseID,
								CaseType = caseItem.CaseType,
								CaseStatus = caseItem.CaseStatus,
								DOL = caseItem.DOL
							})
							.ToList();
					}
					else
					{
						caseItems = localDbContext.Client_Case
							.Where(item =>
								!ExcludedTypes.Contains(item.CaseType) && item.Client.active_client == 1 && item.CaseStatus == 1)
							.OrderBy(caseItem => caseItem.Client.last_name)
							.ThenBy(caseName => caseName.Client.first_name)
							.Select(caseItem => new CaseItem
							{
								client_id = caseItem.client_id,
								first_name = caseItem.Client.first_name,
								last_name = caseItem.Client.last_name,
								gender = caseItem.Client.gender,
								DOB = caseItem.Client.DOB,
								CaseID = caseItem.CaseID,
								CaseType = caseItem.CaseType,
								CaseStatus = caseItem.CaseStatus,
								DOL = caseItem.DOL
							})
							.ToList();
					}

					foreach (var caseItem in caseItems)
					{
						if (localDbContext.Disposing) return;

						// If a case has several EHC1 rows, only the first one decides its insurer.
						var caseIns = policyItemsQuery.FirstOrDefault(item => item.CaseID == caseItem.CaseID);
						var isInsuranceRegistered = caseIns != null && insurancesQuery.Any(item => item.ThirdPartyID == caseIns.EHCTPID);
						var registeredInsurance = caseIns != null ? insurancesQuery.FirstOrDefault(item => item.ThirdPartyID == caseIns.EHCTPID) : null;
						var insuranceCompanyName = registeredInsurance != null ? registeredInsurance.eClaimsDisplayCompanyName : string.Empty;
						var isDateOfBirthMissing = !caseItem.DOB.HasValue;
						var hasUnbilledCharges = chargesQuery.Any(caseId => caseId == caseItem.CaseID);

						// With both flags off every case passes; each flag that is on requires its
						// property to be true. For example, with isEhcReg true and
						// isUbilledCharges false, a case needs a registered insurer and its
						// charges are ignored.
						var isMatch = (!isEhcReg && !isUbilledCharges) || 
						         (isEhcReg && isUbilledCharges && isEhcReg == isInsuranceRegistered && isUbilledCharges == hasUnbilledCharges) ||
						         (isEhcReg && !isUbilledCharges && isEhcReg == isInsuranceRegistered) || 
						         (!isEhcReg && isUbilledCharges && isUbilledCharges == hasUnbilledCharges);

						if (isMatch)
						{
							providers.Add(new ClientCaseForSearch
							{
								client_id = caseItem.client_id,
								first_name = caseItem.first_name,
								last_name = caseItem.last_name,
								gender = caseItem.gender,
								DOB = caseItem.DOB,
								CaseID = caseItem.CaseID,
								CaseType = caseItem.CaseType,
								CaseStatus = caseItem.CaseStatus,
								DOL = caseItem.DOL,
								IsInsuranceRegistered = isInsuranceRegistered,
								IsDateOfBirthMissing = isDateOfBirthMissing,
								InsuranceCompanyName = isInsuranceRegistered ? insuranceCompanyName : string.Empty
							});
						}
					}

					if (localDbContext.Disposing) return;

					// BeginInvoke queues the assignment on the UI thread, so ClientCases may
					// change after OnRefresh has already returned.
					Dispatcher.BeginInvoke(new Action<IEnumerable<ClientCaseForSearch>>(
							(items) => ClientCases = new List<ClientCaseForSearch>(items)), providers);
				}
				catch (Exception ex)
				{
					// Errors from a disposed context are dropped; any other error is handed back
					// to the caller of OnRefresh, since the catch block writes the captured
					// variable that is returned after the await.
					if (!ex.Message.Contains("DbContext has been disposed")) 
						exception = ex;
				}
			});
			t.Start();
			await t;

			return exception;
		}

		/// <summary>
		/// Called when [search command executed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
		private void SearchCommand_Executed(object sender, DoWorkEventArgs e)
		{
			// e.Argument carries the search text into OnRefresh.
			Refresh(e.Argument);
		}

		/// <summary>
		/// Called when [select command executed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
		private void SelectCommand_Executed(object sender, DoWorkEventArgs e)
		{
			var patient = e.Argument as ClientCaseForSearch;

			// A case with no date of birth cannot be selected; the dialog simply stays open.
			if (patient == null || patient.IsDateOfBirthMissing)
			{
				return;
			}

			Result = patient;

			// The context is reset before Close, after Result has been set.
			ResetDbContext();

			Close();
		}

		public IEnumerable<ClientCaseForSearch> ClientCases
		{
			get => (IEnumerable<ClientCaseForSearch>) GetValue(ClientCasesProperty);
			set => SetValue(ClientCasesProperty, value);
		}

		/// <summary>
		/// Registered without metadata, so it starts as null until the first refresh posts a list.
		/// </summary>
		public static readonly DependencyProperty ClientCasesProperty =
			DependencyProperty.Register(nameof(ClientCases), typeof(IEnumerable<ClientCaseForSearch>), typeof(SearchPatientsDialog), null);

		public ClientCaseForSearch SelectedClientCase
		{
			get => (ClientCaseForSearch) GetValue(SelectedClientCaseProperty);
			set => SetValue(SelectedClientCaseProperty, value);
		}

		public static readonly DependencyProperty SelectedClientCaseProperty =
			DependencyProperty.Register(nameof(SelectedClientCase), typeof(ClientCaseForSearch), typeof(SearchPatientsDialog),
				new PropertyMetadata((d, e) =>
				{
					// Clears IsSelected on the old item and sets it on the new one, so selecting
					// through this property leaves one flagged item.
					if (e.OldValue != null)
					{
						((ClientCaseForSearch) e.OldValue).IsSelected = false;
					}
					if (e.NewValue != null)
					 {
						 ((ClientCaseForSearch) e.NewValue).IsSelected = true;
					 }
				}));

		/// <summary>
		/// Gets or sets whether search by UBILLED CHARGES is enabled.
		/// </summary>
		public bool IsSearchByUnbilledCharges
		{
			get => (bool)GetValue(IsSearchByUnbilledChargesProperty);
			set => SetValue(IsSearchByUnbilledChargesProperty, value);
		}

		/// <summary>
		/// Gets or sets whether search only for patients with a registered EHC insurance is enabled.
		/// </summary>
		public bool IsSearchOnlyEhcPatients
		{
			// Both flags default to true, so the initial load shows only cases that have a
			// registered insurer and also unbilled charges.
			get => (bool)GetValue(IsSearchOnlyEhcPatientsProperty);
			set => SetValue(IsSearchOnlyEhcPatientsProperty, value);
		}

		/// <summary>
		/// Dependency item to register search by UBILLED CHARGES is enabled.
		/// </summary>
		public static readonly DependencyProperty IsSearchByUnbilledChargesProperty =
			DependencyProperty.Register(nameof(IsSearchByUnbilledCharges), typeof(bool), typeof(SearchPatientsDialog), 
				new PropertyMetadata(true));

		/// <summary>
		/// Dependency item to register <see cref="IsSearchOnlyEhcPatients"/> is enabled.
		/// </summary>
		public static readonly DependencyProperty IsSearchOnlyEhcPatientsProperty =
			DependencyProperty.Register(nameof(IsSearchOnlyEhcPatients), typeof(bool), typeof(SearchPatientsDialog), 
				new PropertyMetadata(true));
	}
}
