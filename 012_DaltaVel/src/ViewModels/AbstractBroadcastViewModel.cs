using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using BroadcastServiceLib.Model;
using Client.Base.ViewModels;
using CustomElements.Commands;
using UniversalCommunications.Notifications;
using Veldenia.Models;
using DaltaVel.Resources;
using DaltaVel.ViewModels.AbstractLayer;
using DaltaVel.Vm;

namespace DaltaVel.ViewModels
{
    /// <summary>
    /// Base of the broadcast editors: recipients, schedule, and the Save (draft) and Send commands,
    /// which hand the status to store to SaveBroadcast.
    /// </summary>
    public abstract class AbstractBroadcastViewModel : AbstractTemplateViewModel
    {
        public static readonly DependencyProperty RecipientsProperty = DependencyProperty.Register(nameof(Recipients), typeof(ObservableCollection<Recipient>), typeof(AbstractBroadcastViewModel));
        public static readonly DependencyProperty IsScheduleProperty = DependencyProperty.Register(nameof(IsSchedule), typeof(bool), typeof(AbstractBroadcastViewModel));
        public static readonly DependencyProperty ScheduleStartDateProperty = DependencyProperty.Register(nameof(ScheduleStartDate), typeof(DateTime), typeof(AbstractBroadcastViewModel), new PropertyMetadata(DateTime.Now));

        /// <summary>The read-only summary of a broadcast that is being or has been sent.</summary>
        protected const string CompletedBroadcastViewTemplate = "CompletedBroadcastViewTemplate";

        /// <summary>Tells the broadcast lists of this database that a broadcast changed.</summary>
        protected readonly NotificationCommand ModifyCommand;

        protected AbstractBroadcastViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, DeliveryType deliveryType)
            : base(ownerWindow, tableOfContentViewModelViewManager, deliveryType)
        {
            Recipients = new ObservableCollection<Recipient>();
            ModifyCommand = new NotificationCommand(Guid.NewGuid().ToString(),
                BroadcastsViewModel.NotificationObjectId ?? $"Broadcasts-{DbContext.GetDatabaseName()}",
                Environment.MachineName, CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);
        }

        public EM_Broadcast CurrentBroadcast { get; protected set; }

        public NamedModelCommand SelectRecipientsCommand { get; } = new NamedModelCommand { Name = "Select recipients" };

        public IconModelCommand SendCommand { get; } = new IconModelCommand
        {
            Name = "Send",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/eBroadcast;component/Resources/Images/Blue/send.png", UriKind.Relative))
        };

        public ObservableCollection<Recipient> Recipients
        {
            get => (ObservableCollection<Recipient>)GetValue(RecipientsProperty);
            set => SetValue(RecipientsProperty, value);
        }

        /// <summary>Send at ScheduleStartDate instead of now.</summary>
        public bool IsSchedule
        {
            get => (bool)GetValue(IsScheduleProperty);
            set => SetValue(IsScheduleProperty, value);
        }

        public DateTime ScheduleStartDate
        {
            get => (DateTime)GetValue(ScheduleStartDateProperty);
            set => SetValue(ScheduleStartDateProperty, value);
        }

        protected void SelectRecipientsCommand_Executed(object sender, DoWorkEventArgs e) => OnSelectRecipients(e.Argument);

        /// <summary>Queues the broadcast: at the chosen time when scheduled, else at once.</summary>
        protected void SendCommand_Executed(object sender, DoWorkEventArgs e) =>
            SaveBroadcast((byte)(IsSchedule ? BroadcastStatus.Pending : BroadcastStatus.Schedule));

        /// <summary>Save keeps the broadcast as a draft, unchecked.</summary>
        protected override void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                SaveBroadcast((byte)BroadcastStatus.Draft);
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, 5);
            }
        }

        /// <summary>Discard closes the window, which asks before unsaved changes are lost.</summary>
        protected override void OnDiscard(object commandParameter) => OwnerWindow?.Close();

        protected virtual void OnSelectRecipients(object commandParameter)
        {
        }

        /// <summary>Stores the broadcast with the given BroadcastStatus and closes the window.</summary>
        protected abstract void SaveBroadcast(byte status);
    }
}
