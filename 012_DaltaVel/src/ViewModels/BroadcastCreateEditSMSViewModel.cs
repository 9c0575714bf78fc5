/*
 * Backs a window that creates, edits or shows an SMS broadcast, built on a shared broadcast base
 * that supplies the commands, database context and validation state. The constructor picks an
 * editable template or a read-only completed summary from the broadcast status, wires the command
 * handlers, shows a loading template and triggers a refresh. OnRefresh then fills the body,
 * schedule date and recipient collections on the UI thread and swaps in the chosen template.
 * OnSelectRecipients replaces the recipient list from a dialog. SaveBroadcast writes status,
 * schedule, body and recipients back through DbContext and closes the window.
 */
using Client.Base.ViewModels;
using HTMLConverter;
using Veldenia.Models;
using BroadcastServiceLib.Model;
using DaltaVel.Dialogs;
using DaltaVel.Resources;
using DaltaVel.Vm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using CustomElements.Commands;
using CustomElements.Validation.Management;

namespace DaltaVel.ViewModels
{
    public class BroadcastCreateEditSMSViewModel : AbstractBroadcastViewModel
    {
        /// <summary>
        /// Resource key of the editable template; the completed case uses
        /// CompletedBroadcastViewTemplate instead.
        /// </summary>
        private const string BroadcastViewTemplate = "BroadcastCreateEditSMSViewTemplate";
        /// <summary>
        /// Set once in the constructor and read again by OnRefresh to decide whether the sent and
        /// failed lists are filled.
        /// </summary>
        private readonly bool _isCompleted;

        /// <summary>
        /// broadcast is null for a new SMS; otherwise its description, status and schedule set the
        /// initial state, and the base is always told the delivery type is SMS.
        /// </summary>
        public BroadcastCreateEditSMSViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, EM_Broadcast broadcast = null)
            : base(ownerWindow, tableOfContentViewModelViewManager, DeliveryType.SMS)
        {
            TemplatesResourceDictionary = "Broadcasts/BroadcastCreateEditSMSView.xaml";

            CurrentBroadcast = broadcast;

            // A new broadcast gets the default title, which SaveBroadcast later stores as its
            // Description.
            HeaderTitle = CurrentBroadcast?.Description ?? "Untitled SMS";
            WindowTitle = HeaderTitle;

            // The facility logo merge tag is removed from the body tags offered in this view.
            BodyMailMergeTagsData.Remove("Facility logo");

            // A null broadcast compares as false here, so a new broadcast is never treated as
            // completed; statuses at or above Pending open the read-only summary.
            _isCompleted = CurrentBroadcast?.Status >= (byte)BroadcastStatus.Pending;

            if (_isCompleted)
            {
                // The read-only summary opens in a normal, non-maximized 800 by 600 window.
                ownerWindow.WindowState = WindowState.Normal;
                ownerWindow.Width = 800;
                ownerWindow.Height = 600;

                // Starts in the same saved state that SaveBroadcast leaves after a save.
                IsSavedOrDiscard = true;

                ViewTemplate = CompletedBroadcastViewTemplate;
            }
            else
            {
                ViewTemplate = BroadcastViewTemplate;
                // Editing a broadcast that has stored schedule text turns the schedule option on.
                IsSchedule = CurrentBroadcast?.Schedule != null;

                // Recipient selection and sending are wired only in the editable branch; the
                // summary gets neither handler.
                SelectRecipientsCommand.Executed += SelectRecipientsCommand_Executed;

                // When the "Only view broadcasts" setting is enabled for the user, no send handler
                // or binding is added; OnRefresh makes the same check before putting SendCommand
                // in the header.
                if (!CommonData.UserIsEnabled("Only view broadcasts"))
                {
                    SendCommand.Executed += SendCommand_Executed;
                    // SendCommand's IsEnabled follows this view model's NoErrors, so sending is
                    // possible only while validation passes.
                    BindingOperations.SetBinding(SendCommand, ModelCommand.IsEnabledProperty, new Binding("NoErrors") { Source = this });
                }
            }

            // The loading template stays visible until OnRefresh swaps in ViewTemplate.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");

            // OnRefresh reads ViewTemplate, so Refresh is called only after the branch above has
            // set it.
            Refresh(null);
            InvolveModificationListener();
        }

        /// <summary>
        /// Load after window loaded
        /// </summary>
        /// <param name="search">Which is not used in this implementation</param>
        protected override async System.Threading.Tasks.Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            // The task is created cold and started below; its body only dispatches to the UI
            // thread, so awaiting it does not block that thread.
            var task = new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    // The work is marshalled back onto the UI thread with Invoke, which waits for
                    // it to run, so an exception thrown inside the delegate is caught here and
                    // returned.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // The stored HTML body is converted to XAML for the editor; a new
                        // broadcast starts with an empty body.
                        BodyXaml = CurrentBroadcast != null ? HtmlToXamlConverter.ConvertHtmlToXaml(CurrentBroadcast.EmailBodyHtml, true) : string.Empty;

                        // With no stored schedule the start date defaults to now; otherwise it is
                        // parsed from the schedule text.
                        ScheduleStartDate = string.IsNullOrEmpty(CurrentBroadcast?.Schedule) ? DateTime.Now : Schedule.CreateFromText(CurrentBroadcast.Schedule).StartDateTime;

                        // Each stored recipient maps to a selected Recipient: IsSuccess null gives
                        // "Pending", true gives "Sent" and false gives "Failed", and a missing
                        // PatientID becomes 0. A null broadcast yields an empty list.
                        var recipients = CurrentBroadcast?.EM_BroadcastRecipients.Select(x => new Recipient
                        {
                            SendTo = x.SendTo,
                            FirstName = x.RecepientName,
                            IsSelected = true,
                            Id = x.ID,
                            PatientId = x.PatientID ?? 0,
                            Status = !x.IsSuccess.HasValue ? "Pending" : x.IsSuccess.Value ? "Sent" : "Failed"
                        }) ?? new List<Recipient>();

                        Recipients = new System.Collections.ObjectModel.ObservableCollection<Recipient>(recipients);

                        // Only completed broadcasts get the sent and failed lists for the summary;
                        // recipients still "Pending" appear in neither.
                        if (CurrentBroadcast != null && _isCompleted)
                        {
                            SentRecipients = new System.Collections.ObjectModel.ObservableCollection<Recipient>(Recipients.Where(r => r.Status == "Sent").ToArray());
                            FailedRecipients = new System.Collections.ObjectModel.ObservableCollection<Recipient>(Recipients.Where(r => r.Status == "Failed").ToArray());
                        }

                        // Both header lists are cleared first so a repeated refresh does not add
                        // the commands twice; they are then added in this fixed order.
                        HeaderPanelCommands.Clear();
                        SecondaryHeaderPanelCommands.Clear();

                        HeaderPanelCommands.Add(ApplyTemplateCommand);
                        HeaderPanelCommands.Add(DiscardCommand);

                        if (!CommonData.UserIsEnabled("Only view broadcasts"))
                        {
                            HeaderPanelCommands.Add(SendCommand);
                        }

                        HeaderPanelCommands.Add(SaveCommand);

                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                    }));
                }
                catch (Exception e)
                {
                    // The exception is returned as the task result rather than rethrown.
                    exception = e;
                }
            });

            task.Start();

            await task;

            return exception;
        }

        protected override void OnSelectRecipients(object commandParameter)
        {
            // The dialog receives a copy of the current recipients and the broadcast ID, which is
            // null for a new broadcast; cancelling leaves the list unchanged.
            var dialog = new SelectRecipientsDialog(Recipients.ToArray(), CurrentBroadcast?.ID, false) { Owner = OwnerWindow };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            Recipients.Clear();
            Recipients = new System.Collections.ObjectModel.ObservableCollection<Recipient>(dialog.Result);

            // Validation is rerun over the owner window's group after the list changes;
            // OwnerWindow must implement IValidationGroupContainer or the cast throws.
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);
        }

        /// <summary>
        /// Takes the target status. For any status other than Draft it returns without saving when
        /// validation fails or no recipient is chosen.
        /// </summary>
        protected override void SaveBroadcast(byte status)
        {
            // Saving as Draft is the draft path, so it skips validation and the recipient
            // check; a draft can be stored with errors or with no recipients.
            if (status != (byte)BroadcastStatus.Draft)
            {
                ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);

                if (!NoErrors)
                {
                    return;
                }

                if (!Recipients.Any())
                {
                    CommonData.WarningMessage("Please select recipients first and try again.", "Warning");
                    return;
                }
            }

            EM_Broadcast broadcast = null;

            if (CurrentBroadcast != null)
            {
                // The broadcast is reloaded from DbContext by ID so edits apply to that context's
                // entity; if no row matches, a new one is created below.
                broadcast = DbContext.EM_Broadcast.FirstOrDefault(broadcast1 => broadcast1.ID == CurrentBroadcast.ID);
            }

            if (broadcast == null)
            {
                broadcast = new EM_Broadcast
                {
                    Created = DateTime.Now,
                    CreatedBy = CommonData.User.UserName,
                    Status = status,
                    Description = HeaderTitle,
                    EnumDeliveryType = DeliveryType.SMS
                };

                DbContext.EM_Broadcast.Add(broadcast);
                // The new row is saved at once, before CurrentBroadcast.ID is read below for the
                // recipient rows.
                DbContext.SaveChanges(ModificationListener, ModifyCommand);

                CurrentBroadcast = broadcast;
            }
            else
            {
                // An existing row gets only status and title here; schedule, body and recipients
                // follow below.
                broadcast.Status = status;
                broadcast.Description = HeaderTitle;
            }

            // Schedule runs once at the current time, while Pending runs once at
            // the chosen ScheduleStartDate.
            if (status == (byte)BroadcastStatus.Schedule)
            {
                var schedule = Schedule.CreateNew();
                schedule.Recurrence = Recurrence.ScheduleNowOnce;
                schedule.StartDateTime = DateTime.Now;
                broadcast.Schedule = schedule.ToString();
            }
            else if (status == (byte)BroadcastStatus.Pending)
            {
                var schedule = Schedule.CreateNew();
                schedule.Recurrence = Recurrence.ScheduleNowOnce;
                schedule.StartDateTime = ScheduleStartDate;
                broadcast.Schedule = schedule.ToString();
            }
            else if (status == (byte)BroadcastStatus.Draft)
            {
                // A draft keeps the chosen start date only while the schedule option is on;
                // otherwise any stored schedule is cleared. Statuses other than Schedule, Pending
                // and Draft leave Schedule as it was.
                if (IsSchedule)
                {
                    var schedule = Schedule.CreateNew();
                    schedule.Recurrence = Recurrence.ScheduleNowOnce;
                    schedule.StartDateTime = ScheduleStartDate;
                    broadcast.Schedule = schedule.ToString();
                }
                else
                {
                    broadcast.Schedule = null;
                }
            }

            // Subject and sender are cleared; the body is stored as HTML converted back from the
            // editor XAML, the reverse of the step in OnRefresh.
            broadcast.EmailSubjectPlainText = null;
            broadcast.EmailFrom = null;
            broadcast.EmailBodyHtml = HtmlFromXamlConverter.ConvertXamlToHtml(BodyXaml);

            broadcast.LastRunDate = DateTime.Now;

            //remove all previous recipients from the database

            foreach (var recipient in DbContext.EM_BroadcastRecipients.Where(dd => dd.BroadcastID == CurrentBroadcast.ID).ToList())
            {
                // Each existing recipient row is removed and saved in turn before the current list
                // is added back.
                DbContext.EM_BroadcastRecipients.Remove(recipient);

                DbContext.SaveChanges();
            }


            // Every recipient in the current list becomes a new row with the SMS delivery type,
            // and PatientId goes through Convert.ToInt64.
            foreach (var recipient in Recipients)
            {
                broadcast.EM_BroadcastRecipients.Add(new EM_BroadcastRecipients
                {
                    BroadcastID = CurrentBroadcast.ID,
                    ID = recipient.Id,
                    SendTo = recipient.SendTo,
                    RecepientName = recipient.Name,
                    PatientID = Convert.ToInt64(recipient.PatientId),
                    Type = DeliveryType.SMS.ToString()
                });
            }
            

            // This save commits status, schedule, body and the new recipient rows, passing
            // ModificationListener and ModifyCommand.
            DbContext.SaveChanges(ModificationListener, ModifyCommand);

            // Marked saved before the window closes; OwnerWindow may be null, and then nothing is
            // closed.
            IsSavedOrDiscard = true;

            OwnerWindow?.Close();
        }

        /// <summary>
        /// Filled by OnRefresh only for completed broadcasts, and null otherwise.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Recipient> SentRecipients
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<Recipient>)GetValue(SentRecipientsProperty); }
            set { SetValue(SentRecipientsProperty, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<Recipient> FailedRecipients
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<Recipient>)GetValue(FailedRecipientsProperty); }
            set { SetValue(FailedRecipientsProperty, value); }
        }

        /// <summary>
        /// Both properties are registered without metadata, so each list stays null until OnRefresh
        /// assigns it.
        /// </summary>
        public static readonly DependencyProperty SentRecipientsProperty = DependencyProperty.Register("SentRecipients", typeof(System.Collections.ObjectModel.ObservableCollection<Recipient>), typeof(BroadcastCreateEditSMSViewModel));
        public static readonly DependencyProperty FailedRecipientsProperty = DependencyProperty.Register("FailedRecipients", typeof(System.Collections.ObjectModel.ObservableCollection<Recipient>), typeof(BroadcastCreateEditSMSViewModel));
    }
}
