/*
 * Shows the details of one sent message in a separate window. The constructor copies the server
 * token, message id and subject from the chosen log item. It then sizes the window from the screen
 * work area, sets the email template and calls Refresh. OnRefresh fetches the message details
 * through SendClient.GetPostMarkMessageDetails on a worker task. It then sets the sender, subject,
 * HTML body and event list on the dispatcher, and any error is returned as an exception.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using CustomElements.Commands;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using MailerSmtp.Model;
using DaltaVel.Resources;

namespace DaltaVel.ViewModels
{
    public class PostMarkMailViewModel : SeparateWindowViewModel
    {
        #region Fields

        /// <summary>
        /// These are plain readonly copies, so the worker task in OnRefresh can read them, unlike
        /// dependency properties, which belong to the UI thread.
        /// </summary>
        private readonly string _serverToken;
        private readonly string _messageId;
        /// <summary>
        /// The displayed subject comes from this copy of the log item, not from the fetched
        /// details.
        /// </summary>
        private readonly string _subject;

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty SelectedLogItemProperty =
            DependencyProperty.Register("SelectedLogItem",
                                        typeof(MailLogItem),
                                        typeof(PostMarkMailViewModel));

        public static readonly DependencyProperty CurrentItemProperty =
        DependencyProperty.Register("CurrentItem",
                                    typeof(MessageDetails),
                                    typeof(PostMarkMailViewModel));

        public static readonly DependencyProperty SubjectProperty =
            DependencyProperty.Register("Subject",
                                        typeof(string),
                                        typeof(PostMarkMailViewModel));

        public static readonly DependencyProperty BodyHtmlProperty =
            DependencyProperty.Register("BodyHtml",
                                        typeof(string),
                                        typeof(PostMarkMailViewModel));

        public static readonly DependencyProperty MessageEventsProperty =
            DependencyProperty.Register("MessageEvents",
                                        typeof(ObservableCollection<MailMessageEvent>),
                                        typeof(PostMarkMailViewModel));

        #endregion

        #region Properties

        public MailLogItem SelectedLogItem
        {
            get { return (MailLogItem)GetValue(SelectedLogItemProperty); }
            set { SetValue(SelectedLogItemProperty, value); }
        }

        public MessageDetails CurrentItem
        {
            get { return (MessageDetails)GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public string Subject
        {
            get { return (string)GetValue(SubjectProperty); }
            set { SetValue(SubjectProperty, value); }
        }

        public string BodyHtml
        {
            get { return (string)GetValue(BodyHtmlProperty); }
            set { SetValue(BodyHtmlProperty, value); }
        }

        public ObservableCollection<MailMessageEvent> MessageEvents
        {
            get { return (ObservableCollection<MailMessageEvent>)GetValue(MessageEventsProperty); }
            set { SetValue(MessageEventsProperty, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// message must not be null, because its fields are read directly below. MessageEvents
        /// starts empty until the details arrive.
        /// </summary>
        public PostMarkMailViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, MailLogItem message)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "PostMarkLog/PostMarkMailView.xaml";
            ViewTemplate = "ItemViewTemplate";

            _serverToken = message.ServerToken;
            _messageId = message.MessageId;
            _subject = message.Subject;

            SelectedLogItem = message;
            MessageEvents = new ObservableCollection<MailMessageEvent>();

            WindowTitle = "Sent email";
            // Sets a minimum size of 800 by 600 on the window passed in.
            ownerWindow.MinHeight = 600;
            ownerWindow.MinWidth = 800;
            OwnerWindow.WindowState = WindowState.Normal;
            OwnerWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // The header panel keeps only the discard command.
            HeaderPanelCommands.Clear();
            HeaderPanelCommands.Add(DiscardCommand);

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "EMailItemViewTemplate");

            // Sizes the window to 70% by 80% of the work area; for example, a 1920 by 1040 work
            // area gives 1344 by 832.
            OwnerWindow.Width = SystemParameters.WorkArea.Width * 0.7;
            OwnerWindow.Height = SystemParameters.WorkArea.Height * 0.8;

            Refresh();
        }

        #endregion

        #region Overriden update data

        protected override async Task<Exception> OnRefresh(object search)
        {
            MainWindow.WaitBegin();

            Exception exception = null;
            Task task = new Task(() =>
            {
                try
                {
                    string errorMessage;
                    // Looks the message up by the server token together with the message id taken
                    // from the log item.
                    var messageDetails = SendClient.GetPostMarkMessageDetails(_serverToken, _messageId, out errorMessage);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        // Turns a reported error into an exception, which the catch stores and
                        // OnRefresh returns.
                        throw new Exception(errorMessage);
                    }

                    // Properties are set on the dispatcher thread. HeaderTitle falls back to an
                    // empty string when the sender is null, and the events replace the empty
                    // collection with a new one.
                    Dispatcher.BeginInvoke(new Action<MessageDetails>(email =>
                    {
                        CurrentItem = email;
                        HeaderTitle = CurrentItem.From ?? "";

                        Subject = _subject;
                        BodyHtml = CurrentItem.HtmlBody;
                        MessageEvents = new ObservableCollection<MailMessageEvent>(email.Events);
                    }), messageDetails);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            });
            task.Start();
            await task;
            MainWindow.WaitEnd();

            return exception;
        }

        #endregion
    }
}
