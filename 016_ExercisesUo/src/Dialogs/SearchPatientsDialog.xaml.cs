/*
 * Lets the user search active, open client cases by name and choose one. The constructor calls
 * Refresh with null, and the search command calls Refresh with its argument. OnRefresh queries
 * DbContext on a background task and copies matching rows into ClientCaseForSearch items. It then
 * posts the list to the UI thread, which replaces ClientCases and hides the wait control. The
 * select command stores the chosen item in Result and closes, but ignores items with no date of
 * birth.
 */
using System;
using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Commands;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.Models;
using Veldenia.Models;

namespace Exercises.Uo.Dialogs
{
	/// <summary>
	/// Interaction logic for SearchPatientsDialog.xaml
	/// </summary>
	public partial class SearchPatientsDialog
	{
		public static readonly DependencyProperty ClientCasesProperty =
			DependencyProperty.Register("ClientCases", typeof(IEnumerable<ClientCaseForSearch>), typeof(SearchPatientsDialog));

		/// <summary>
		/// The change callback clears IsSelected on the previous item and sets it on the new one,
		/// so the items' flags follow SelectedClientCase.
		/// </summary>
		public static readonly DependencyProperty SelectedClientCaseProperty = DependencyProperty.Register(
			"SelectedClientCase", typeof(ClientCaseForSearch), typeof(SearchPatientsDialog), new PropertyMetadata(
			(d, e) =>
			{
				if (e.OldValue != null)
				{
					((ClientCaseForSearch)e.OldValue).IsSelected = false;
				}

				if (e.NewValue != null)
				{
					((ClientCaseForSearch)e.NewValue).IsSelected = true;
				}
			}));

		/// <summary>
		/// Stays null unless SelectCommand accepts an item.
		/// </summary>
		public ClientCaseForSearch Result { get; private set; }

		public ModelCommand SearchCommand { get; private set; } = new ModelCommand();
		public NamedModelCommand SelectCommand { get; private set; } = new NamedModelCommand() { Name = "Select" };

		public SearchPatientsDialog()
		{
			InitializeComponent();

			SearchCommand.Executed += SearchCommand_Executed;
			SelectCommand.Executed += SelectCommand_Executed;

			Refresh(null);
		}

		protected override async Task<Exception> OnRefresh(object search)
		{
			Exception exc = null;
			// A null or non-string argument becomes empty, and surrounding spaces are trimmed: "
			// Smith " becomes "Smith", and "   " acts as no search.
			string searchText = (search as string ?? string.Empty).Trim();

			DlgWaitUserControl.ShowText = string.Empty;
			DlgWaitUserControl.Visibility = Visibility.Visible;

			var search_task = new Task(() =>
			{
				var runningContext = DbContext;

				IList<ClientCaseForSearch> cases = new List<ClientCaseForSearch>();

				try
				{
					// With no search text, rows are loaded only when at most 1000 cases have
					// active_client 1 and CaseStatus 1. At 1001 such cases, no query runs and an
					// empty list is published. Any text skips the count and always queries.
					if (!string.IsNullOrEmpty(searchText) || (runningContext.Client_Case.Count(item => item.Client.active_client == 1 && item.CaseStatus == 1)) <= 1000)
					{
						// Disposing is checked before building the query, before enumerating it
						// and on each row. The two early returns hide the wait control and leave
						// ClientCases unchanged.
						if (runningContext.Disposing)
						{
							Application.Current.Dispatcher?.BeginInvoke(new System.Action(() =>
							{
								DlgWaitUserControl.Visibility = Visibility.Collapsed;
							}));
							return;
						}

						// Both branches filter active, open cases, and a non-empty search also
						// matches a substring of the first or last name. Results are ordered by
						// last name, then first name.
						var res = string.IsNullOrEmpty(searchText) ?
							runningContext.Client_Case.Where(item => item.Client.active_client == 1 && item.CaseStatus == 1).OrderBy(c => c.Client.last_name).ThenBy(n => n.Client.first_name) :
							runningContext.Client_Case.Where(item => item.Client.active_client == 1 && item.CaseStatus == 1 && (item.Client.last_name.Contains(searchText) || item.Client.first_name.Contains(searchText))).OrderBy(c => c.Client.last_name).ThenBy(n => n.Client.first_name);

						if (runningContext.Disposing)
						{
							Application.Current.Dispatcher?.BeginInvoke(new System.Action(() =>
							{
								DlgWaitUserControl.Visibility = Visibility.Collapsed;
							}));

							return;
						}

						// Enumerating here runs the query. A break on disposing keeps the rows
						// gathered so far, and that partial list is still published below.
						foreach (var item in res)
						{
							if (runningContext.Disposing)
							{
								break;
							}
							// Kept on each item so SelectCommand can refuse cases without a date
							// of birth.
							var isDateOfBirthMissing = item.Client.DOB == null;
							cases.Add(
								new ClientCaseForSearch() {
									client_id = item.client_id,
									first_name = item.Client.first_name,
									last_name = item.Client.last_name,
									gender = item.Client.gender,
									DOB = item.Client.DOB,
									CaseID = item.CaseID,
									CaseType = item.CaseType,
									CaseStatus = item.CaseStatus,
									DOL = item.DOL,
									IsDateOfBirthMissing = isDateOfBirthMissing
								});
						}
					}

					// The dependency property and the wait control belong to the UI thread, so the
					// list is handed over through the Dispatcher and copied into a new List there.
					Dispatcher?.BeginInvoke((System.Action<IEnumerable<ClientCaseForSearch>>)((caseList) =>
					{
						DlgWaitUserControl.Visibility = Visibility.Collapsed;
						ClientCases = new List<ClientCaseForSearch>(caseList);
					}), cases);

				}
				catch (System.Exception exc_search)
				{
					// The exception is kept and returned to the caller after the await instead of
					// being thrown.
					exc = exc_search;
				}
			});

			// The task was created without being started, and awaiting an unstarted task would
			// never finish, so Start must come first.
			search_task.Start();
			await search_task;
			return exc;
		}

		private void SearchCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			Refresh(e.Argument);
		}

		private void SelectCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			var item = e.Argument as ClientCaseForSearch;
			// A null argument, one that is not a ClientCaseForSearch, or one without a date of
			// birth returns without closing or setting Result.
			if (item?.IsDateOfBirthMissing ?? true)
			{
				return;
			}

			Result = item;
			Close();
		}

		public IEnumerable<ClientCaseForSearch> ClientCases
		{
			get => (IEnumerable<ClientCaseForSearch>)GetValue(ClientCasesProperty);
			set => SetValue(ClientCasesProperty, value);
		}

		public ClientCaseForSearch SelectedClientCase
		{
			get => (ClientCaseForSearch)GetValue(SelectedClientCaseProperty);
			set => SetValue(SelectedClientCaseProperty, value);
		}
	}
}
