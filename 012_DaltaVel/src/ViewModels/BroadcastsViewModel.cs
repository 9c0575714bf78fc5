/*
 * Lists broadcasts for one view state (Draft, Scheduled, Completed or Processing), which is fixed
 * at construction. The constructor uses that state to pick the view template and the edit-command
 * label, shows a loading template, starts a first refresh and then starts a modification listener
 * keyed by a shared notification id. OnRefresh filters broadcasts on a background task and hands
 * the result to the UI thread, restoring the previous selection by ID. Editing opens an email or
 * SMS editor window; editable states lock the broadcast first, while Completed and Processing open
 * a modal window without a lock.
 */
using BroadcastServiceLib.POCO;
using Client.Base.Extensions;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.ViewModels.Interfaces;
using Client.Base.Windows;
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using UniversalCommunications.Locking;
using DaltaVel.Models;
using DaltaVel.Resources;
using Veldenia.Models;

namespace DaltaVel.ViewModels
{
	public class BroadcastsViewModel : AbstractLayer.AbstractTableOfContentsViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager, IRefreshable
	{
		/// <summary>
		/// Resource keys that GetViewModelTemplate looks up in TemplatesResourceDictionary; the
		/// Processing state uses UnCompletedViewTemplate.
		/// </summary>
		private const string DraftViewTemplate = "DraftViewTemplate";
		private const string ScheduledViewTemplate = "ScheduledViewTemplate";
		private const string CompletedViewTemplate = "CompletedViewTemplate";
		private const string UnCompletedViewTemplate = "UnCompletedViewTemplate";

		/// <summary>
		/// Dependency properties, so bindings see each refresh, which replaces the whole collection
		/// rather than editing it.
		/// </summary>
		public static readonly DependencyProperty EmailsProperty = DependencyProperty.Register("Emails", typeof(ObservableCollection<EM_Broadcast>), typeof(BroadcastsViewModel), null);

		public static readonly DependencyProperty SelectedEmailProperty = DependencyProperty.Register("SelectedEmail", typeof(EM_Broadcast), typeof(BroadcastsViewModel), null);

		private readonly BroadcastViewState _broadcastStatus;

		public ObservableCollection<EM_Broadcast> Emails
		{
			get => (ObservableCollection<EM_Broadcast>)GetValue(EmailsProperty);
			set => SetValue(EmailsProperty, value);
		}

		public EM_Broadcast SelectedEmail
		{
			get => (EM_Broadcast)GetValue(SelectedEmailProperty);
			set => SetValue(SelectedEmailProperty, value);
		}

		public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

		/// <summary>
		/// Static and shared by every instance: the first constructed instance fills it from the
		/// database name, and later instances reuse that id for their listeners.
		/// </summary>
		public static string NotificationObjectId { get; set; }

		/// <summary>
		/// Generated once per process and passed to StartModificationListener by every instance.
		/// </summary>
		public static string ModifierId { get; } = Guid.NewGuid().ToString();


		public ModelCommand ExternalRefreshCommand { get; } = new ModelCommand();

		public BroadcastsViewModel(Window ownerWindow, BroadcastViewState status, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
			: base(ownerWindow, tableOfContentViewModelViewManager)
		{
			_broadcastStatus = status;
			ConfirmationItemName = "broadcast";
			TemplatesResourceDictionary = "Broadcasts/BroadcastsView.xaml";

			// Appends to the base label, so for a base name of "Add" the command reads "Add
			// Broadcast".
			AddCommand.Name += " Broadcast";
			(RemoveCommand as NamedModelCommand).Name = "Delete";

			// Add is enabled only while the State property converts to true for the "idle"
			// parameter.
			BindingOperations.SetBinding(AddCommand, ModelCommand.IsEnabledProperty, new System.Windows.Data.Binding("State")
			{
				Source = this,
				Converter = new Client.Base.Converters.TableOfContentsModelStateToBooleanConverter(),
				ConverterParameter = "idle"
			});

			// This switch has no default branch, so any other state leaves ViewTemplate as the
			// base class set it.
			switch (status)
			{
				case BroadcastViewState.Draft: ViewTemplate = DraftViewTemplate; break;
				case BroadcastViewState.Scheduled: ViewTemplate = ScheduledViewTemplate; break;
				case BroadcastViewState.Completed:
					EditCommand.Name = "Details";
					ViewTemplate = CompletedViewTemplate;
					break;
				case BroadcastViewState.Processing:
					EditCommand.Name = "Details";
					ViewTemplate = UnCompletedViewTemplate;
					break;
			}

			ExternalRefreshCommand.Executed += ExternalRefreshCommand_Executed;

			if (string.IsNullOrEmpty(NotificationObjectId))
			{
				var databaseName = DbContext.GetDatabaseName();
				NotificationObjectId = $"Broadcasts-{databaseName}";
			}

			// The loading template stays visible until OnRefresh's UI-thread callback swaps in
			// ViewTemplate.
			ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
			Refresh(null);
			InvolveModificationListener();
			StartModificationListener(ModifierId, NotificationObjectId);
		}

		private void ExternalRefreshCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			Refresh(null);
		}

		protected override async System.Threading.Tasks.Task<Exception> OnRefresh(object search)
		{
			// The ID is captured here because a dependency property can only be read on the UI
			// thread, not inside the background task.
			var idSelected = SelectedEmail?.ID;
			Exception exception = null;
			// The task catches its own exceptions and stores them in exception, so awaiting it
			// never throws and the caller receives the error as the return value.
			var tsk = new System.Threading.Tasks.Task(() =>
			{
				var db = DbContext;
				try
				{
					List<EM_Broadcast> models = new List<EM_Broadcast>();
					// Each Disposing check returns early, leaving Emails unchanged and returning
					// null.
					if (db.Disposing) return;
					switch (_broadcastStatus)
					{
						case BroadcastViewState.Draft:
							// ToList loads every broadcast and filters in memory. Drafts are
							// unscheduled, have Draft status and are ordered by newest
							// LastRunDate.
							models.AddRange(DbContext.EM_Broadcast.ToList().Where(x => x.InvoiceID == 0 && x.ReportId == null && x.Schedule == null && x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Draft).OrderByDescending(i => i.LastRunDate));
							if (db.Disposing) return;
							break;
						case BroadcastViewState.Scheduled:
							models.AddRange(DbContext.EM_Broadcast.ToList().Where(x => x.InvoiceID == 0 && x.ReportId == null && x.Schedule != null && x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Schedule));
							if (db.Disposing) return;
							// Scheduled broadcasts are ordered by ScheduledComparer instead of by
							// LastRunDate.
							models.Sort(new ScheduledComparer());
							break;
						case BroadcastViewState.Completed:
							models.AddRange(DbContext.EM_Broadcast.ToList().Where(x => x.InvoiceID == 0 && x.ReportId == null && x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Done).OrderByDescending(item => item.LastRunDate));
							if (db.Disposing) return;
							foreach (var broadcast in models)
							{
								if (db.Disposing) return;
								// A broadcast is marked bad when any recipient has IsSuccess equal
								// to false.
								broadcast.IsBad = broadcast.EM_BroadcastRecipients.Any(r => r.IsSuccess == false);
								if (broadcast.IsBad)
								{
									if (db.Disposing) return;
									// For each failed recipient, this takes the ProcessingError of
									// the first email-queue entry matching the broadcast ID, the
									// recipient's PatientID and RefObject "Broadcast". Empty
									// errors are dropped and the rest are joined with newlines.
									// For example, "A", null and "B" give "A" + NewLine + "B", and
									// the seed check prevents a leading newline.
									broadcast.Errors = broadcast.EM_BroadcastRecipients.Where(r => r.IsSuccess == false).Select(r => DbContext.EM_EmailQueue.FirstOrDefault(m => m.RefID == broadcast.ID && m.ClientID == r.PatientID && m.RefObject == "Broadcast")?.ProcessingError).Where(s => !string.IsNullOrEmpty(s)).ToArray().Aggregate("",
										(current, elem) => current + ((current == "") ? "" : Environment.NewLine) + elem);
								}
							}
							break;
						case BroadcastViewState.Processing:
							// Same error gathering as Completed, but for broadcasts with Pending
							// or Processing status.
							models.AddRange(DbContext.EM_Broadcast.ToList().Where(x => x.InvoiceID == 0 && x.ReportId == null && (x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Pending || x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Processing)).OrderByDescending(item => item.LastRunDate));
							if (db.Disposing) return;
							foreach (var broadcast in models)
							{
								if (db.Disposing) return;
								broadcast.IsBad = broadcast.EM_BroadcastRecipients.Any(r => r.IsSuccess == false);
								if (broadcast.IsBad)
								{
									if (db.Disposing) return;
									broadcast.Errors = broadcast.EM_BroadcastRecipients.Where(r => r.IsSuccess == false).Select(r => DbContext.EM_EmailQueue.FirstOrDefault(m => m.RefID == broadcast.ID && m.ClientID == r.PatientID && m.RefObject == "Broadcast")?.ProcessingError).Where(s => !string.IsNullOrEmpty(s)).ToArray().Aggregate("",
										(current, elem) => current + ((current == "") ? "" : Environment.NewLine) + elem);
								}
							}
							break;
					}
					if (db.Disposing) return;
					// BeginInvoke is not awaited, so OnRefresh can return before Emails and the
					// template are updated.
					Dispatcher.BeginInvoke(new Action<IEnumerable<EM_Broadcast>>((argEmails) =>
					{
						Emails = new ObservableCollection<EM_Broadcast>(argEmails);
						// The selection is restored by ID; if that broadcast is no longer listed,
						// SelectedEmail becomes null.
						SelectedEmail = Emails.FirstOrDefault(m => m.ID == idSelected);
						ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
					}), models);
				}
				catch (Exception e)
				{
					exception = e;
				}
			});
			tsk.Start();
			await tsk;
			return exception;
		}

		protected override void OnAdd(object commandParameter)
		{
			OwnerWindow.CreateSeparateWindow(window =>
			{
				var vm = new BroadcastCreateEditEmailViewModel(window, this);
				(vm.DiscardCommand as NamedModelCommand).Name = "Discard";
				return vm;
			})?.Show();
		}

		protected override void OnEdit(object commandParameter)
		{
			var selectedBroadcast = commandParameter as EM_Broadcast;
			// The broadcast is reloaded by ID so the editor gets the context's current entity. If
			// it no longer exists, the list is refreshed instead.
			selectedBroadcast = selectedBroadcast == null ? null : DbContext.EM_Broadcast.FirstOrDefault(item => item.ID == selectedBroadcast.ID);
			if (selectedBroadcast == null)
			{
				Refresh(null);
				return;
			}
			// Completed and Processing broadcasts are treated as read-only details.
			var isCompleted = _broadcastStatus == BroadcastViewState.Completed || _broadcastStatus == BroadcastViewState.Processing;
			if (!isCompleted)
			{
				// Email broadcasts need the email flag. SMS broadcasts are blocked only when both
				// the email and SMS flags are off.
				if (!CommonData.CreateAndManageEmailBroadcastsEnabled && selectedBroadcast.EnumDeliveryType == DeliveryType.Email)
				{
					return;
				}
				if (!CommonData.CreateAndManageEmailBroadcastsEnabled && !CommonData.CreateAndManageSmsBroadcastsEnabled && selectedBroadcast.EnumDeliveryType == DeliveryType.SMS)
				{
					return;
				}
			}
			// Only editable broadcasts are locked, on the "Broadcast" document id for this ID; a
			// non-null lock error stops the edit.
			var locker = isCompleted ? null : CreateLocker();
			if (!isCompleted)
			{
				var lockError = Lock(locker, CommonData.CreateDocumentId("Broadcast", selectedBroadcast.ID.ToString()), true);
				if (lockError != null) return;
			}
			SeparateWindow win = null;
			// Delivery types other than Email and SMS leave win null, so no window opens.
			switch (selectedBroadcast.EnumDeliveryType)
			{
				case DeliveryType.Email:
					win = OwnerWindow.CreateSeparateWindow(window =>
					{
						var vm = new BroadcastCreateEditEmailViewModel(window, this, selectedBroadcast)
						{
							Locker = locker
						};
						(vm.DiscardCommand as NamedModelCommand).Name = isCompleted ? "Close" : "Discard changes";
						return vm;
					});
					break;
				case DeliveryType.SMS:
					win = OwnerWindow.CreateSeparateWindow(window =>
					{
						var vm = new BroadcastCreateEditSMSViewModel(window, this, selectedBroadcast)
						{
							Locker = locker
						};
						(vm.DiscardCommand as NamedModelCommand).Name = isCompleted ? "Close" : "Discard changes";
						return vm;
					});
					break;
			}
			// Read-only details open modally; editors open modelessly and keep the lock through
			// their Locker.
			if (isCompleted)
			{
				win?.ShowDialog();
				return;
			}
			win?.Show();
		}

		/// <summary>
		/// Deletion requires the email-management flag whatever the broadcast's delivery type.
		/// SaveChanges receives the ModificationListener, and this method does not refresh the list
		/// itself.
		/// </summary>
		protected override void OnRemove(object commandParameter)
		{
			if (!CommonData.CreateAndManageEmailBroadcastsEnabled)
				return;
			if (!(commandParameter is EM_Broadcast selectedBroadcast))
				return;
			DbContext.EM_Broadcast.Remove(selectedBroadcast);
			DbContext.SaveChanges(ModificationListener);
		}

		public void RefreshLists()
		{
			Refresh(null);
		}

		public void RefreshDocumentCounter()
		{
		}

		/// <summary>
		/// Explicit implementation that exposes this object's WPF Dispatcher to the hyperlink-menu
		/// interface.
		/// </summary>
		System.Windows.Threading.Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;
	}
}
