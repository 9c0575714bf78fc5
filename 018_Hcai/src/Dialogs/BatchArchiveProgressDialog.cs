/*
 * Runs an archive or unarchive operation for a set of documents as one batch sent to a server
 * process, showing live progress and then a result summary. StartBatchProgress resets the counters
 * and flags, builds one command per document and sends the batch from a thread-pool thread. Each
 * CommandReceived notification bumps a counter that is marshalled to the UI thread to update the
 * progress text. When the batch returns, the result is examined on the UI thread to build the
 * error text, enable Retry or View, switch the status template and clear _inProcess, which until
 * then blocks closing.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Commands;
using Hcai.Models;
using Hcai.Resources;
using UniversalInfrastructure.Communication.UoServerProcess;
using UniversalInfrastructure.AbstractLayer;
using BaseCommunications.TCP.AbstractLayer;
using Pelterel.HcaiPms.Client.Models;


namespace Hcai.Dialogs
{
    /// <summary>
    /// Interaction logic for BatchArchiveProgressDialog.xaml
    /// </summary>
    public partial class BatchArchiveProgressDialog : AbstractDialog
    {
        /// <summary>
        /// These dependency properties hold the dialog's bindable state: EnableRetry and EnableView
        /// gate the Retry and View actions, the three counts feed the summary, and Value over
        /// MaximumValue feeds the progress display.
        /// </summary>
        public static readonly DependencyProperty EnableRetryProperty =
            DependencyProperty.Register("EnableRetry", typeof(bool), typeof(BatchArchiveProgressDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty EnableViewProperty =
            DependencyProperty.Register("EnableView", typeof (bool), typeof (BatchArchiveProgressDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty AllCountProperty =
            DependencyProperty.Register("AllCount", typeof (int), typeof (BatchArchiveProgressDialog), new PropertyMetadata(0));
        public static readonly DependencyProperty SuccCountProperty =
            DependencyProperty.Register("SuccCount", typeof(int), typeof(BatchArchiveProgressDialog), new PropertyMetadata(0));
        public static readonly DependencyProperty BadCountProperty =
            DependencyProperty.Register("BadCount", typeof(int), typeof(BatchArchiveProgressDialog), new PropertyMetadata(0));
        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register("MaximumValue", typeof(int), typeof(BatchArchiveProgressDialog), new PropertyMetadata(0));
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof (BatchArchiveProgressDialog), new PropertyMetadata(0));
        public static readonly DependencyProperty ProgressInfoProperty =
            DependencyProperty.Register("ProgressInfo", typeof(string), typeof(BatchArchiveProgressDialog));
        public static readonly DependencyProperty StatusTemplateProperty=
            DependencyProperty.Register("StatusTemplate", typeof(DataTemplate), typeof(BatchArchiveProgressDialog));
        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(BatchArchiveProgressDialog));

        /// <summary>
        /// The commands exist on every instance, but their Executed handlers are attached only in
        /// the constructor that takes documents.
        /// </summary>
        public NamedModelCommand PreviewSummaryCommand { get; } = new NamedModelCommand { Name = "Preview Summary" };
        public NamedModelCommand RetryCommand { get; } = new NamedModelCommand { Name = "Retry" };
        public NamedModelCommand ViewCommand { get; } = new NamedModelCommand { Name = "View failed documents" };

        /// <summary>
        /// This is the progress template captured at construction; CalculateProgressInfo compares
        /// the current template against it by reference to decide whether to switch back.
        /// </summary>
        private readonly DataTemplate _defaultStatusTemplate;
        private readonly OcfDocInfo[] _docs;
        /// <summary>
        /// Set when the batch failed as a whole, either through a channel error or a batch-level
        /// exception, rather than per document; it enables Retry and selects the connection-error
        /// template.
        /// </summary>
        private bool _isChannelError;
        /// <summary>
        /// True from the start of StartBatchProgress until the result handler runs on the UI
        /// thread; while true, closing is cancelled and progress updates are accepted.
        /// </summary>
        private bool _inProcess;
        private readonly bool _isArchive;
        private readonly string _action;

        public BatchArchiveProgressDialog()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// The documents array is kept for every retry; isArchive picks the direction and the word
        /// used in titles, so false gives the title "Unarchive Progress...".
        /// </summary>
        public BatchArchiveProgressDialog(OcfDocInfo[] docs, bool isArchive)
        {
            InitializeComponent();
            _isArchive = isArchive;
            _action = _isArchive ? "Archive" : "Unarchive";
            _docs = docs;
            _defaultStatusTemplate = (DataTemplate)Resources["ProgressTemplate"];
            DiscardCommand.Name = "Close";
            StatusTemplate = _defaultStatusTemplate;
            Title = _action + " Progress...";

            PreviewSummaryCommand.Executed += PreviewSummaryCommnd_Executed;
            RetryCommand.Executed += RetryCommandOnExecuted;
            ViewCommand.Executed += ViewCommandOnExecuted;
        }

        #region Properties

        public bool EnableRetry
        {
            get { return (bool)GetValue(EnableRetryProperty); }
            set { SetValue(EnableRetryProperty, value); }
        }
        public bool EnableView
        {
            get { return (bool)GetValue(EnableViewProperty); }
            set { SetValue(EnableViewProperty, value); }
        }
        public int AllCount
        {
            get { return (int)GetValue(AllCountProperty); }
            set { SetValue(AllCountProperty, value); }
        }
        public int SuccCount
        {
            get { return (int)GetValue(SuccCountProperty); }
            set { SetValue(SuccCountProperty, value); }
        }
        public int BadCount
        {
            get { return (int)GetValue(BadCountProperty); }
            set { SetValue(BadCountProperty, value); }
        }
        public int MaximumValue
        {
            get { return (int)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public string ProgressInfo
        {
            get { return (string)GetValue(ProgressInfoProperty); }
            set { SetValue(ProgressInfoProperty, value); }
        }
        public DataTemplate StatusTemplate
        {
            get { return (DataTemplate)GetValue(StatusTemplateProperty); }
            set { SetValue(StatusTemplateProperty, value); }
        }
        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        #endregion

        #region Commands

        
        /// <summary>
        /// Starting on load means the dialog is already busy when it first appears.
        /// </summary>
        private void DialogOnLoaded(object sender, RoutedEventArgs e)
        {
            StartBatchProgress();
        }
        /// <summary>
        /// While a batch is running, every close attempt is cancelled, including the Close calls
        /// made by OnDiscard and ViewCommandOnExecuted.
        /// </summary>
        private void DialogOnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = _inProcess;
        }
        /// <summary>
        /// Closes with DialogResult true, so the caller can tell the View action apart from a plain
        /// Close.
        /// </summary>
        private void ViewCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            DialogResult = true;
            Close();
        }
        /// <summary>
        /// Only the template and title need restoring here, because StartBatchProgress resets the
        /// counters, flags and error text itself.
        /// </summary>
        private void RetryCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            StatusTemplate = _defaultStatusTemplate;
            Title = _action + " Progress...";
            StartBatchProgress();
        }
        /// <summary>
        /// Updates that arrive after _inProcess is cleared are ignored, so a late queued
        /// BeginInvoke cannot overwrite the finished summary; with value 3 and MaximumValue 10 the
        /// text reads "3 of 10 being processed...".
        /// </summary>
        private void CalculateProgressInfo(int value)
        {
            if (!_inProcess) return;
            if (StatusTemplate != _defaultStatusTemplate)
            {
                StatusTemplate = _defaultStatusTemplate;
            }
            Value = value;
            ProgressInfo = string.Format("{0} of {1} being processed...", Value, MaximumValue);
        }
        /// <summary>
        /// A channel error takes precedence over the completed template, even when some documents
        /// succeeded.
        /// </summary>
        private void CalculateProgressInfo(int success, int failed)
        {
            SuccCount = success;
            BadCount = failed;
            ProgressInfo = string.Empty;
            if (_isChannelError)
            {
                StatusTemplate = (DataTemplate)Resources["ConnectErrorTemplate"];
                Title = "Connection error";
                return;
            }

            StatusTemplate = (DataTemplate)Resources["CompletedTemplate"];
            Title = _action + " results";            
        }
        private void StartBatchProgress()
        {
       
            _inProcess = true;
            _isChannelError = false;

            // An empty document array gives 0 for both counts and the progress text "0 of 0 being
            // processed...".
            AllCount = _docs.Length;
            MaximumValue = _docs.Length;
            SuccCount = 0;
            BadCount = 0;
            EnableRetry = false;
            EnableView = false;
            CalculateProgressInfo(0);
            ErrorMessage = string.Empty;

            // The lambda captures receiveCounter as a variable, and BeginInvoke reads it only when
            // it runs, so a queued update can show a later count than the one at the time it was
            // queued.
            int receiveCounter = 0;
            DoWorkEventHandler receiveProgress = (s, arg) =>
            {
                receiveCounter++;
                // in dispather or main thread
                Dispatcher.BeginInvoke((Action)(() => CalculateProgressInfo(receiveCounter)));
            };
            // A fresh Communicator per run keeps a previous run's progress handler from firing for
            // this batch.
            var communicator = new Communicator();
            communicator.CommandReceived += receiveProgress;
            // convert to UoServer commands
           
            var commands = _docs.Select(doc =>
                    new HcaiArchiveDocumentCommand
                        (doc.Id, doc.OcfType, _isArchive, Environment.MachineName, CommonData.User.UserName,
                        CommonData.SelectedDbDescription.SqlConnectionString, AbstractUoServerCommand.Actions.none))
                .ToArray();
            // Sending on a pool thread keeps the dialog responsive; every property write from here
            // is routed back through Dispatcher.Invoke, because dependency properties belong to
            // the UI thread.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                try
                {
                    // in thread pool
                    var batch = new BatchCommand<HcaiArchiveDocumentCommand>(commands, CommonData.User.UserName,
                        CommonData.SelectedDbDescription.SqlConnectionString,
                        AbstractUoServerCommand.Actions.none);

                    // This call blocks the pool thread until the batch returns, and the returned
                    // batch replaces the sent one so that its Commands carry the per-document
                    // results.
                    batch = communicator.SendBatchToUniversalTransport(batch,
                        CommonData.SelectedDbDescription.ServerMachineName,
                        AbstractProcessCommunicator.UniversalTransportHostPort, 1000 * 120);
                    // set result
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var cmds = batch.Commands;
                        var m = new StringBuilder();
                        // Any failure enters this block, and the branches pick one source of text:
                        // the channel error message first, then the batch exception, and only
                        // otherwise the per-document errors.
                        if (batch.ChannelError != null || !string.IsNullOrEmpty(batch.ExceptionMessage) || cmds.Any(c => !c.IsSuccess) || cmds.Any(c => !string.IsNullOrEmpty(c.ExceptionMessage)))
                        {
                            // channel error or exception something wrong with service not document!
                            if (!string.IsNullOrEmpty(batch.ChannelError?.Message))
                            {
                                // Both whole-batch branches set _isChannelError, so Retry is
                                // offered only for these two cases and not for individual document
                                // failures.
                                m.AppendLine("UoServer service might stop. " + batch.ChannelError?.Message);
                                _isChannelError = true;
                            }
                            else if (!string.IsNullOrEmpty(batch.ExceptionMessage))
                            {
                                m.AppendLine(batch.ExceptionMessage);
                                _isChannelError = true;
                            }
                            else
                            {
                                // loop in commands
                                foreach (var item in cmds)
                                {
                                    if (!string.IsNullOrEmpty(item.ExceptionMessage))
                                    {
                                        // Each line is formatted as "<type> No <id>: <message>";
                                        // continue stops an item with an exception from also being
                                        // checked for a response error.
                                        m.AppendLine(string.Format("{0} No {1}: {2}", item.OcfType, item.OcfId, item.ExceptionMessage));
                                        continue;
                                    }
                                    if (item.IsSuccess) continue;
                                    // A failed item without an exception has its result
                                    // deserialized; if that is not a SubmitResponseOCF or carries
                                    // no Error, the item still counts as failed but adds no line.
                                    var errorMessage = AbstractCommunicator.ObjectFromByteArray(item.Result) as SubmitResponseOCF;
                                    if (errorMessage?.Error != null)
                                        m.AppendLine(string.Format("{0} No {1}: {2}", item.OcfType, item.OcfId, errorMessage.Error));
                                }
                            }
                        }
                        // Trim drops the trailing newline left by AppendLine, and View is enabled
                        // only when some error text was collected.
                        ErrorMessage = m.ToString().Trim();
                        EnableRetry = _isChannelError;
                        EnableView = !string.IsNullOrEmpty(ErrorMessage);
                        // A command counts as successful only with IsSuccess set and no exception
                        // message; for example, 10 commands with 7 clean successes give 7
                        // succeeded and 3 failed.
                        var success = cmds.Count(item => item.IsSuccess && string.IsNullOrEmpty(item.ExceptionMessage));
                        CalculateProgressInfo(success, cmds.Length - success);
                        // Clearing the flag last, inside the same Invoke, keeps the dialog from
                        // closing until the summary is in place.
                        _inProcess = false;
                    });
                }
                catch (Exception exc)
                {
                    // Do not remove this catch. Otherwise Hcai could terminate immediately. 
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // On an exception every command is reported as failed, and the template
                        // still follows whatever _isChannelError holds at that point.
                        CalculateProgressInfo(0, commands.Count());
                        _inProcess = false;
                    });
                    // The error is reported from the pool thread only after the dialog's state has
                    // been updated.
                    CommonData.ErrorMessage(exc);
                }
            });
        }

        /// <summary>
        /// Discard goes through DialogOnClosing, so it has no effect while a batch is running.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            Close();
        }

        /// <summary>
        /// Shows the collected error text in a message whose caption is built from the action word,
        /// such as "Archive".
        /// </summary>
        private void PreviewSummaryCommnd_Executed(object sender, DoWorkEventArgs e)
        {
            CommonData.ErrorMessage(ErrorMessage, _action + " errors and wornings");
        }

        #endregion
    }
}
