/*
 * Lets an operator pick unbilled charges of one case and returns them, keyed by a provider
 * registration Id, to the caller. The constructor reads a configured item limit, subtracts the
 * count already used, and triggers a refresh. OnRefresh loads the case's unbilled charges on a
 * worker task, tags each with its matching provider registration, drops the ids passed in, and
 * publishes the list through the dispatcher. Selection changes recompute the summary text, and the
 * provider command rewrites one charge's provider fields. OnSave checks the count, provider
 * consistency, registration, availability and live billed status, then sets Result and closes.
 */
using Client.Base.Models;
using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Commands;
using eClaim.Resources;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Veldenia.Models;

namespace eClaim.Dialogs;

/// <summary>
/// Interaction logic for UnbilledChargesDialog.xaml
/// </summary>
public partial class UnbilledChargesDialog : AbstractDialog
{
	#region VM objects

	/// <summary>
	/// Charge ids that OnRefresh removes from the loaded list; null is treated as an empty list.
	/// </summary>
	public List<decimal> ExistingChargesID { get; set; }

	/// <summary>
	/// When set, OnSave requires every selected charge to match this registration and uses its Id
	/// as the result key; when null, the key is looked up from the selected charges.
	/// </summary>
	public eClaimsProviderRegistration CertainProvider { get; private set; }

	/// <summary>
	/// Key is the provider registration Id and value the selected charges; it stays at its default
	/// (null Value) unless OnSave passes every check.
	/// </summary>
	public KeyValuePair<int, IEnumerable<ClientCaseCharge>> Result { get; private set; }

	private readonly ProviderForSearch _headerProvider = new() { Id = -1 };

	/// <summary>
	/// Bound to a select-all check box; its handler copies the box state to every charge.
	/// </summary>
	public ModelCommand SelectionCommand { get; } = new ModelCommand();

	public ModelCommand ChangeProviderCommand { get; } = new ModelCommand();

	#endregion
	#region Dependency properties

	/// <summary>
	/// Client case charges dependency property definition
	/// </summary>
	public static readonly DependencyProperty ClientCaseChargesProperty = DependencyProperty.Register("ClientCaseCharges", typeof(ObservableCollection<ClientCaseCharge>), typeof(UnbilledChargesDialog));

	/// <summary>
	/// Unbilled charges of the case.
	/// </summary>
	public ObservableCollection<ClientCaseCharge> ClientCaseCharges
	{
		get => (ObservableCollection<ClientCaseCharge>)GetValue(ClientCaseChargesProperty);
		set => SetValue(ClientCaseChargesProperty, value);
	}

	/// <summary>
	/// Selection summary dependency property definition
	/// </summary>
	public static readonly DependencyProperty SummaryProperty = DependencyProperty.Register("Summary", typeof(string), typeof(UnbilledChargesDialog));

	/// <summary>
	/// Selection summary text.
	/// </summary>
	public string Summary
	{
		get => (string)GetValue(SummaryProperty);
		set => SetValue(SummaryProperty, value);
	}

	/// <summary>
	/// Information tip dependency property definition
	/// </summary>
	public static readonly DependencyProperty InformationTipProperty = DependencyProperty.Register("InformationTip", typeof(string), typeof(UnbilledChargesDialog));

	/// <summary>
	/// Information tip text.
	/// </summary>
	public string InformationTip
	{
		get => (string)GetValue(InformationTipProperty);
		set => SetValue(InformationTipProperty, value);
	}
	#endregion
	/// <summary>
	/// Filled by CalculateSummary with the selected count and the total count, e.g. "3/10 items
	/// selected".
	/// </summary>
	private const string SummaryFormat = "{0}/{1} items selected";
	private const string InformationTipFormat = "You may transfer\r\nup to {0} items.";

	private readonly string _caseId;
	private readonly string _caseType;

	/// <summary>
	/// Max items allowed by ClaimsMAN
	/// </summary>
	private readonly int _maxItems;

	/// <summary>
	/// Default dialog constructor.
	/// </summary>
	[SuppressMessage("ReSharper", "UnknownTargetPlatform")]
	public UnbilledChargesDialog()
	{
		InitializeComponent();
	}

	/// <summary>
	/// addedAndExistingChargesNumber is subtracted from the configured limit, so _maxItems holds
	/// the remaining room; e.g. a limit of 31 with 28 already used leaves 3. Handlers are attached
	/// before Refresh so the loaded list can be used at once.
	/// </summary>
	public UnbilledChargesDialog(string caseIdArg, string caseTypeArg, eClaimsProviderRegistration provider, int addedAndExistingChargesNumber, List<decimal> existingChargesId = null)
	{
		InitializeComponent();
		CertainProvider = provider;
		_caseId = caseIdArg;
		_caseType = caseTypeArg;
		SaveCommand.Name = "Apply";
		DiscardCommand.Name = "Close";
		ExistingChargesID = existingChargesId;
		SelectionCommand.Executed += SelectionCommand_Executed;
		ChangeProviderCommand.Executed += ChangeProviderCommand_Executed;
		try
		{
			// A missing constant or a non-numeric value throws and is reported, which leaves
			// _maxItems at zero before the subtraction below.
			_maxItems = int.Parse(CommonData.DbConstants.First(item => item.Name == "MaxItemsInEclaimInvoice")
					.Value);
		}
		catch (Exception e)
		{
			CommonData.ErrorMessage(e, 5);
		}

		_maxItems = _maxItems - addedAndExistingChargesNumber;
		Refresh();
	}

	/// <summary>
	/// Calculates current selection summary and text that should be displayed to the operator.
	/// </summary>
	private void CalculateSummary()
	{
		// Requires ClientCaseCharges to be non-null, so it can run only after OnRefresh has
		// assigned the collection.
		var result = ClientCaseCharges.Where(item => item.IsSelected).Count();
		Summary = string.Format(SummaryFormat, result, ClientCaseCharges.Count);
		InformationTip = string.Format(InformationTipFormat, _maxItems);
	}

	/// <summary>
	/// Loads data.
	/// </summary>
	/// <param name="search">
	/// The search.
	/// </param>
	/// <returns>
	/// The <see cref="Task"/>.
	/// </returns>
	protected override async Task<Exception> OnRefresh(object search)
	{
		Exception exception = null;
		// The query runs on a worker task so the UI thread is not blocked; any exception is stored
		// in the local and returned instead of thrown.
		var localTask = new Task(() =>
		{
			try
			{
				// Keeps this case's charges with status zero and pairs each with the first
				// registration matching its provider id and either its MVA or EHC code; ToList
				// runs the database query before the in-memory projection.
				IEnumerable<ClientCaseCharge> query = DbContext.ClientCaseCharges.Where(clientCaseCharge => clientCaseCharge.CaseID == _caseId && clientCaseCharge.CaseType == _caseType && clientCaseCharge.BilledToStatus == 0)
						.Select(clientCaseCharge => new
						{
							ClientCaseCharge = clientCaseCharge,
							ItemProvider = DbContext.eClaimsProviderRegistrations.FirstOrDefault(
								item => item.resource_id == clientCaseCharge.ItemProviderID &&
										(item.StaffType.MVACode == clientCaseCharge.ItemProviderCode ||
										 item.StaffType.EHCCode == clientCaseCharge.ItemProviderEHCCode))
						}).ToList().Select(item =>
						{
							// These flags are what OnSave checks later; a charge with no matching
							// registration gets false for both.
							item.ClientCaseCharge.IsRegistered = item.ItemProvider != null;
							item.ClientCaseCharge.IsProviderAvailable = item.ItemProvider?.IsAvailable ?? false;
							item.ClientCaseCharge.NotifyItemProviderName = item.ItemProvider?.ProviderNameWithCodeValue;
							return item.ClientCaseCharge;
						}).OrderByDescending(charge => charge.ChargeDate);
				var addedCharges = new List<ClientCaseCharge>();
				foreach (var id in ExistingChargesID ?? new List<decimal>())
				{
					// Remove below can match these items because each enumeration of query re-runs
					// the projection over the list materialized above and yields the same charge
					// instances.
					var tmp = query.Where(p => p.ChargeID == id).ToList();
					if (tmp.Any())
					{
						addedCharges.AddRange(tmp);
					}
				}

				var newClientCaseCharges = query.ToList();
				foreach (var added in addedCharges)
				{
					newClientCaseCharges.Remove(added);
				}

				query = newClientCaseCharges;

				// The bound properties are dependency properties owned by the UI thread, so they
				// are assigned through the dispatcher; BeginInvoke does not wait, so the task can
				// finish before they are set.
				Dispatcher.BeginInvoke((Action<IEnumerable<ClientCaseCharge>>)(clientCaseChargesArg =>
						{
							ClientCaseCharges = new ObservableCollection<ClientCaseCharge>(clientCaseChargesArg);
							CalculateSummary();
						}),
						query);
			}
			catch (Exception e)
			{
				exception = e;
			}
		});
		localTask.Start();
		await localTask;
		return exception;
	}

	/// <summary>
	/// Applies dialog and closes it.
	/// </summary>
	/// <param name="commandParameter">
	/// The command parameter.
	/// </param>
	/// <param name="currentState">
	/// The current State.
	/// </param>
	protected override void OnSave(object commandParameter, DialogState currentState)
	{
		var selectedCharges = ClientCaseCharges.Where(item => item.IsSelected).ToList();
		if (!selectedCharges.Any())
		{
			return;
		}
		// _maxItems is the remaining room from the constructor, so selecting exactly that many is
		// allowed.
		if (selectedCharges.Count > _maxItems)
		{
			CommonData.PromptMessage(
				"Too many items selected. The number of items that are already on the invoice and the number of items you’ve attempted to add exceeds allowed maximum of 31." +
				Environment.NewLine + "Unselect some items and include them in your next invoice.",
				"Exceeds allowed limit");
			return;
		}

		var selectedCharge = selectedCharges.First();
		if (CertainProvider == null)
		{
			// Without a fixed provider, every charge must share the first charge's provider id and
			// at least one of its two codes; e.g. the same id with a different MVA code but an
			// equal EHC code passes.
			if (selectedCharges.Any(item => item.ItemProviderID != selectedCharge.ItemProviderID ||
											(item.ItemProviderCode != selectedCharge.ItemProviderCode &&
											 item.ItemProviderEHCCode != selectedCharge.ItemProviderEHCCode)))
			{
				CommonData.PromptMessage(
					"The unbilled charges you have selected were delivered by different providers. You are allowed one provider per claim. Please make sure the same provider is select for all charges, then try again.",
					"Too many providers");
				return;
			}
		}
		else
		{
			// && binds tighter than ||, so a charge fails when its id differs or when both of its
			// codes differ from the registration's staff type.
			if (selectedCharges.Any(item => item.ItemProviderID != CertainProvider.resource_id ||
											item.ItemProviderCode != CertainProvider.StaffType.MVACode &&
											item.ItemProviderEHCCode != CertainProvider.StaffType.EHCCode))
			{
				CommonData.PromptMessage(
					"The provider(s) for selected charge(s) are different from provider selected for billing items. You may change provider per item, then apply these charges to the claim.",
					"Provider not matching");
				return;
			}
		}

		// IsRegistered and IsProviderAvailable come from OnRefresh or from a provider change on
		// that charge.
		if (selectedCharges.Any(item => !item.IsRegistered))
		{
			CommonData.PromptMessage(
				"The provider identified in selected unbilled charges is not registered with TELUS CPR. Please change provider, then try again.",
				"Provider not registered with TELUS CPR");
			return;
		}

		if (selectedCharges.Any(item => !item.IsProviderAvailable))
		{
			CommonData.PromptMessage(
				"The provider identified in selected unbilled charges is disabled for TELUS CPR. Please change provider, then try again.",
				"Provider disabled for TELUS CPR");
			return;
		}

		// Status is read again from the database, so charges billed after the list was loaded are
		// caught; the list is then reloaded to drop them.
		var billedCharges = GetListOfBilledCharges(selectedCharges);
		if (!string.IsNullOrEmpty(billedCharges))
		{
			CommonData.PromptMessage(billedCharges, "Prompt");
			Refresh();
			return;
		}

		// The key comes from CertainProvider when set; otherwise from the registration matching
		// the first selected charge with a non-empty MVA code, so a selection with only EHC codes
		// finds no key and is refused below.
		var provider = CertainProvider?.Id;
		var selectedChargeWithServiceCode = selectedCharges.FirstOrDefault(c => !string.IsNullOrEmpty(c.ItemProviderCode));
		if (!provider.HasValue)
		{
			if (!string.IsNullOrEmpty(selectedChargeWithServiceCode?.ItemProviderCode))
			{
				provider = DbContext.eClaimsProviderRegistrations
					.FirstOrDefault(item =>
						item.resource_id == selectedChargeWithServiceCode.ItemProviderID &&
						item.StaffType.MVACode == selectedChargeWithServiceCode.ItemProviderCode)?.Id;
			}
		}

		if (!provider.HasValue)
		{
			CommonData.PromptMessage("The provider eClaimsProviderRegistrations not found.", "Provider not registered with TELUS CPR");
			return;
		}

		Result = new KeyValuePair<int, IEnumerable<ClientCaseCharge>>(provider.Value, selectedCharges);
		Close();
	}

	/// <summary>
	/// Closes dialog.
	/// </summary>
	/// <param name="commandParameter">
	/// The command parameter.
	/// </param>
	protected override void OnDiscard(object commandParameter) => Close();

	private void SelectionCommand_Executed(object sender, DoWorkEventArgs e)
	{
		// Only a check box with a definite state is applied to all charges; the summary is
		// recomputed in every case, which also covers single-row toggles.
		if (e.Argument is CheckBox { IsChecked: not null } checkBox)
		{
			foreach (var clientCaseCharge in ClientCaseCharges)
			{
				clientCaseCharge.IsSelected = checkBox.IsChecked.Value;
			}
		}

		CalculateSummary();
	}

	private void ChangeProviderCommand_Executed(object sender, DoWorkEventArgs e)
	{
		if (e.Argument is not ClientCaseCharge currentClientCaseCharge)
		{
			return;
		}

		// The live status is checked first so an already billed charge is not edited; in that case
		// the list is reloaded instead.
		if (!IsChargeStatusUnbilled(currentClientCaseCharge.ChargeID))
		{
			CommonData.PromptMessage("Charge already billed. Provider cannot be modified", "Prompt");
			Refresh();
			return;
		}

		// The change dialog starts from the charge's current resource and shares this dialog's
		// owner; with no Result the charge is left unchanged.
		var dialog = new ChangeProviderDialog(DbContext.Resources.FirstOrDefault(item => item.resource_id == currentClientCaseCharge.ItemProviderID))
		{
			Owner = Owner
		};
		dialog.ShowDialog();
		if (dialog.Result == null)
		{
			return;
		}

		// IsRegistered is set to true outright, while availability is copied from the chosen
		// result so OnSave can still refuse a disabled provider.
		currentClientCaseCharge.ItemProviderID = dialog.Result.resource_id;
		currentClientCaseCharge.ItemProviderCode = dialog.Result.StaffType?.MVACode;
		currentClientCaseCharge.ItemProviderEHCCode = dialog.Result.StaffType?.EHCCode;
		currentClientCaseCharge.NotifyItemProviderName = dialog.Result.ProviderNameWithCodeValue;
		currentClientCaseCharge.IsRegistered = true;
		currentClientCaseCharge.IsProviderAvailable = dialog.Result.IsAvailable;
	}

	/// <summary>
	/// Uses its own short-lived context so the status comes from the database rather than from
	/// entities loaded into DbContext; a charge that is not found counts as not unbilled.
	/// </summary>
	private static bool IsChargeStatusUnbilled(decimal chargeId)
	{
		using (var context = new UniversalCPRContext())
		{
			var currentCharge = context.ClientCaseCharges.Find(chargeId);
			if (currentCharge != null && currentCharge.BilledToStatus == 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns an empty string when none of the charges is billed; otherwise a header such as "2
	/// out 5 charge(s) already billed" followed by one line per billed charge with its date, item
	/// and invoice id.
	/// </summary>
	private static string GetListOfBilledCharges(IEnumerable<ClientCaseCharge> list)
	{
		using (var context = new UniversalCPRContext())
		{
			var ids = list.Select(item => item.ChargeID).ToList();
			var billedCharges = context.ClientCaseCharges
				.Where(item => ids.Contains(item.ChargeID) && item.BilledToStatus != 0).ToList();
			if (!billedCharges.Any())
			{
				return string.Empty;
			}

			var billedList = new StringBuilder();
			billedList.AppendLine($"{billedCharges.Count} out {ids.Count} charge(s) already billed");
			foreach (var charge in billedCharges)
			{
				billedList.AppendLine(
					$"{charge.ChargeDate:d} {charge.ItemID} - Claim N {charge.InvoiceID}");
			}

			return billedList.ToString();
		}
	}

}
